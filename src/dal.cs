/*
 * Data access for config, catalogs, feed sources and items; each method builds an SQL string and
 * passes it to dbhelper. Text values go through SafeSql, and numbers are concatenated as integers.
 * Catalog and source lists are kept in the ASP.NET cache for one day, and the single-row lookups
 * scan those cached tables. Every method that writes catalogs or sources removes the matching
 * cache key, so the next read reloads from the database. Items are never cached and are read from
 * the database on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace eldaria.web
{
    public class dal
    {
        #region cache control
        /// <summary>
        /// These cache keys are shared by the read methods and by the write methods that invalidate
        /// them.
        /// </summary>
        private const string CACHE_CATALOG = "eldaria_cache_catalog";
        private const string CACHE_SOURCE = "eldaria_cache_source";
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string SafeSql(string str)
        {
            // Doubling each single quote lets the value sit inside a '...' SQL literal, so O'Brien
            // becomes O''Brien. Null becomes an empty literal.
            if (str == null)
                return "";
            return str.Replace("'", "''");
        }

        #region configs
        /// <summary>
        /// 获取系统配置列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetConfigs()
        {
            // Returns every key and value row, unfiltered.
            string sql = "select cf_key, cf_value from eldaria_config";
            return dbhelper.RunQuery(sql);
        }

        /// <summary>
        /// 更新配置
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="strValue"></param>
        public static void UpdateConfig(string strKey, string strValue)
        {
            // Only an existing key is changed; a key with no row is not inserted.
            string sql = "update eldaria_config set cf_value='" + SafeSql(strValue) + "' where cf_key='" + SafeSql(strKey) + "'";
            dbhelper.RunNonQuery(sql);
        }
        #endregion

        #region catalog
        /// <summary>
        /// 获取分类列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCatalogList()
        {
            // A cache hit returns the same DataTable instance to every request, so callers must
            // not change its rows.
            if (HttpContext.Current.Cache[CACHE_CATALOG] != null)
                return (DataTable)HttpContext.Current.Cache[CACHE_CATALOG];

            // Rows are sorted by c_index ascending, with ties broken newest id first. For example,
            // indexes 1, 1, 2 with ids 3, 5, 4 come out as ids 5, 3, 4.
            string sql = "select * from eldaria_catalog order by c_index asc, c_id desc";
            DataTable dt = dbhelper.RunQuery(sql);
            // The entry expires one day from now, with no sliding expiry. Cache.Add leaves an
            // existing entry untouched if another request added it first.
            HttpContext.Current.Cache.Add(CACHE_CATALOG, dt, null,
                System.DateTime.Now.AddDays(1), System.TimeSpan.Zero,
                System.Web.Caching.CacheItemPriority.High, null);
            return dt;
        }

        /// <summary>
        /// 获取分类信息
        /// </summary>
        /// <param name="nId">分类id</param>
        /// <returns></returns>
        public static DataRow GetCataInfoById(int nId)
        {
            DataRow dr = null;

            // Ids are compared as strings against the cached list rather than by a query, so the
            // lookup needs no database call. It returns null when no catalog has that id.
            DataTable dt = GetCatalogList();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["c_id"].ToString() == nId.ToString())
                {
                    dr = dt.Rows[i];
                    break;
                }
            }

            return dr;
        }

        /// <summary>
        /// 获取分类信息
        /// </summary>
        /// <param name="strSlug">英文标识</param>
        /// <returns></returns>
        public static DataRow GetCataInfoBySlug(string strSlug)
        {
            DataRow dr = null;

            // Returns the first catalog whose slug equals strSlug exactly (the string comparison
            // is case-sensitive), or null if none does.
            DataTable dt = GetCatalogList();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["c_slug"].ToString() == strSlug)
                {
                    dr = dt.Rows[i];
                    break;
                }
            }

            return dr;
        }

        /// <summary>
        /// 更新分类
        /// </summary>
        /// <param name="nId"></param>
        /// <param name="strName"></param>
        /// <param name="strSlug"></param>
        /// <returns></returns>
        public static int UpdateCatalog(int nId, string strName, string strSlug, int nIndex, string strDesc)
        {
            // An empty slug is derived from the name with PinYin.GetChineseSpell.
            if (strSlug.Length == 0)
                strSlug = PinYin.GetChineseSpell(strName);

            string sql = "";
            if (nId == 0)//新增
            {
                sql = "select c_id from eldaria_catalog where c_name ='" + SafeSql(strName) + "'";
                // On the insert path, a non-zero result from the name lookup means the name is
                // taken, and 0 is returned without writing anything.
                int nCount = dbhelper.RunInt(sql);
                if (nCount != 0)
                    return 0;

                sql = "insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('" + SafeSql(strName) + "', '" + SafeSql(strSlug) + "', "
                    + nIndex + ", '" + SafeSql(strDesc) + "')";
            }
            else//更新
            {
                // The update path does not check names, so renaming a catalog to a name that
                // already exists is accepted.
                sql = "update eldaria_catalog set c_name='" + SafeSql(strName) + "', c_slug='" + SafeSql(strSlug) + "', c_index=" + nIndex
                    + ", c_desc='" + SafeSql(strDesc) + "' where c_id=" + nId;
            }
            dbhelper.RunNonQuery(sql);
            // Removing the cache entry makes the next GetCatalogList reload and include the
            // change.
            HttpContext.Current.Cache.Remove(CACHE_CATALOG);

            // A return of 1 means the insert or update statement was run.
            return 1;
        }

        /// <summary>
        /// 删除分类
        /// </summary>
        /// <param name="nId"></param>
        public static void DelCatalog(int nId)
        {
            //删除该分类下文章，来源关系
            string sql = "delete from eldaria_item where i_catalog_id=" + nId;
            // Items are deleted first, then sources, then the catalog, so no stored row is left
            // pointing at the removed catalog.
            dbhelper.RunNonQuery(sql);

            //删除该分类下所有来源
            sql = "delete from eldaria_source where s_catalog_id=" + nId;
            dbhelper.RunNonQuery(sql);

            sql = "delete from eldaria_catalog where c_id=" + nId;
            dbhelper.RunNonQuery(sql);

            HttpContext.Current.Cache.Remove(CACHE_CATALOG);
        }
        #endregion

        #region source
        /// <summary>
        /// 更新来源
        /// </summary>
        /// <param name="nId"></param>
        /// <param name="strName"></param>
        /// <param name="strUrl"></param>
        /// <param name="nCatalogId"></param>
        public static int UpdateSource(int nId, string strName, string strUrl, int nCatalogId)
        {
            string sql = "";
            // The slug is regenerated from the name on every insert and every update.
            string strSlug = PinYin.GetChineseSpell(strName);
            if (nId == 0)//新增
            {
                sql = "select s_id from eldaria_source where s_url='" + SafeSql(strUrl) + "'";
                // Sources must have unique URLs on insert; a duplicate URL returns 0 without
                // writing.
                int nCount = dbhelper.RunInt(sql);
                if (nCount != 0)
                    return 0;

                sql = "insert into eldaria_source (s_name, s_url, s_slug, s_catalog_id) values ('" + SafeSql(strName) + "','"
                    + SafeSql(strUrl) + "','" + SafeSql(strSlug) + "', " + nCatalogId + ")";
            }
            else//修改
            {
                sql = "update eldaria_source set s_name='" + SafeSql(strName) + "', s_url='" + SafeSql(strUrl) + "', s_slug='" + SafeSql(strSlug) + "', s_catalog_id=" + nCatalogId + " where s_id=" + nId;
            }
            dbhelper.RunNonQuery(sql);
            HttpContext.Current.Cache.Remove(CACHE_SOURCE);
            return 1;
        }

        /// <summary>
        /// 获取所有源
        /// </summary>
        /// <returns></returns>
        public static DataTable GetSource(HttpContext context)
        {
            // The context parameter lets code running outside a request, such as the spider, pass
            // a saved context. A null context falls back to HttpContext.Current.
            HttpContext ctx = context == null ? HttpContext.Current : context;
            if (ctx.Cache[CACHE_SOURCE] != null)
                return (DataTable)ctx.Cache[CACHE_SOURCE];

            string sql = "select * from eldaria_source ";
            DataTable dt = dbhelper.RunQuery(sql);
            ctx.Cache.Add(CACHE_SOURCE, dt, null,
                System.DateTime.Now.AddDays(1), System.TimeSpan.Zero,
                System.Web.Caching.CacheItemPriority.High, null);
            return dt;
        }

        /// <summary>
        /// 删除来源
        /// </summary>
        /// <param name="nId"></param>
        public static void DelSource(int nId)
        {
            string sql = "";

            sql = "update eldaria_item set i_source_id=0 where i_source_id=" + nId;
            // Items from the deleted source are kept but moved to source id 0, which GetSourceInfo
            // finds no row for.
            dbhelper.RunNonQuery(sql);

            sql = "delete from eldaria_source where s_id=" + nId;
            dbhelper.RunNonQuery(sql);

            HttpContext.Current.Cache.Remove(CACHE_SOURCE);
        }

        /// <summary>
        /// 获取信息源
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        public static DataRow GetSourceInfo(int nId)
        {
            // Scans the cached sources in order and returns null when no source has the id.
            DataTable dt = GetSource(HttpContext.Current);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["s_id"].ToString() == nId.ToString())
                        return dt.Rows[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 更新来源状态
        /// </summary>
        /// <param name="nId"></param>
        public static void UpdateSourceState(int nId, bool bSucc)
        {
            string sql = "";
            if (bSucc)
            {
                // The DB_TYPE_ACCESS database takes date literals between # signs, and the others
                // take them in quotes. The text in both cases is DateTime.Now formatted for the
                // current culture.
                if (settinghelper.GetDbType() == settinghelper.DB_TYPE_ACCESS)
                    sql = "update eldaria_source set s_last_update=#" + System.DateTime.Now.ToString() + "# where s_id=" + nId;
                else
                    sql = "update eldaria_source set s_last_update='" + System.DateTime.Now.ToString() + "' where s_id=" + nId;
            }
            else
            {
                // A failure records the time and adds one to s_err_count. A success only sets
                // s_last_update and leaves the count unchanged.
                if (settinghelper.GetDbType() == settinghelper.DB_TYPE_ACCESS)
                    sql = "update eldaria_source set s_last_get_error=#" + System.DateTime.Now.ToString() + "#, s_err_count=s_err_count+1 where s_id=" + nId;
                else
                    sql = "update eldaria_source set s_last_get_error='" + System.DateTime.Now.ToString() + "', s_err_count=s_err_count+1 where s_id=" + nId;
            }
            dbhelper.RunNonQuery(sql);
        }

        /// <summary>
        /// 判断一个源的某个URL是否已经获取
        /// 注意，本程序认为，一份XML中的所有ITEM，URL是一样的，所以这里只要查找某URL是否存在，则说明该XML已取过。
        /// </summary>
        /// <param name="nSourceId"></param>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        public static bool IsSourceUpdate(int nSourceId, string strUrl)
        {
            // Returns true when no item from this source has this URL; a non-zero id from the
            // query yields false.
            string sql = "select top 1 i_id from eldaria_item where i_url='" + SafeSql(strUrl) + "' and i_source_id=" + nSourceId + " order by i_id desc";
            int nId = dbhelper.RunInt(sql);
            if (nId == 0)
                return true;

            return false;
        }
        #endregion //信息源

        #region items
        /// <summary>
        /// 更新消息
        /// </summary>
        public static void UpdateItem(int nId, string strTitle, string strSummary, string strUrl, int nSourceId)
        {
            string sql = "";
            string strSlug = PinYin.GetChineseSpell(strTitle);
            //根据来源得到分类
            int nCataId = dbhelper.RunInt("select s_catalog_id from eldaria_source where s_id=" + nSourceId);
            if (nId == 0)//新增
            {
                //检查是否已经保存过改Item
                int nId2 = dbhelper.RunInt("select i_id from eldaria_item where i_url='" + SafeSql(strUrl) + "'");
                if (nId2 == 0)
                {
                    sql = "insert into eldaria_item (i_source_id, i_title, i_summary, i_slug, i_url, i_catalog_id) values ("
                        + nSourceId + ", '" + SafeSql(strTitle) + "', '" + SafeSql(strSummary) + "', '" + SafeSql(strSlug) + "', '" + SafeSql(strUrl) + "', "
                        + nCataId + ")";

                    dbhelper.RunNonQuery(sql);
                }
            }
            else//修改
            {
                sql = "update eldaria_item set i_source_id=" + nSourceId + ", i_title='" + SafeSql(strTitle) + "', i_summary='" + SafeSql(strSummary)
                    + "', i_slug='" + SafeSql(strSlug) + "', i_url='" + SafeSql(strUrl) + "', i_catalog_id=" + nCataId + " where i_id=" + nId;

                dbhelper.RunNonQuery(sql);
            }
        }

        /// <summary>
        /// 清空新闻列表
        /// </summary>
        /// <param name="nCataId"></param>
        public static void ClearItem(int nCataId)
        {
            string sql = "";
            // A catalog id of 0 deletes every item.
            if (nCataId == 0)
            {
                sql = "delete from eldaria_item";
            }
            else
            {
                sql = "delete from eldaria_item where i_catalog_id=" + nCataId;
            }
            dbhelper.RunNonQuery(sql);
        }

        /// <summary>
        /// 删除某个信息
        /// </summary>
        /// <param name="nId"></param>
        public static void DelItem(int nId)
        {
            string sql = "delete from eldaria_item where i_id=" + nId;
            dbhelper.RunNonQuery(sql);
        }

        /// <summary>
        /// 获取Item总数
        /// </summary>
        /// <param name="nCatalogId"></param>
        /// <returns></returns>
        public static int GetItemCount(int nCatalogId)
        {
            string sql = "select count(1) from eldaria_item ";
            // A catalog id of 0 counts items in all catalogs.
            if (nCatalogId != 0)
                sql += " where i_catalog_id=" + nCatalogId;
            return dbhelper.RunInt(sql);
        }

        /// <summary>
        /// Get Item
        /// </summary>
        /// <param name="nPage"></param>
        /// <param name="nPageSize"></param>
        /// <returns></returns>
        public static DataTable GetItemList(int nCatalogId, int nPage, int nPageSize)
        {
            string strCata = "";
            if (nCatalogId != 0)
                strCata = " and i_catalog_id=" + nCatalogId;

            // The (1=1) condition lets the optional catalog filter be appended with "and".
            string sql = "select top " + nPageSize + " * from eldaria_item where (1=1) " + strCata;

            if (nPage > 1)
            {
                // Paging skips the ids already shown. Page 3 with size 20 excludes the newest 40
                // ids under the same filter and takes the next 20. Page 1 or lower skips nothing.
                sql += " and i_id not in (select top " + (nPage - 1) * nPageSize
                + " i_id from eldaria_item where (1=1) " + strCata + " order by i_id desc) ";
            }
            sql += " order by i_id desc";

            return dbhelper.RunQuery(sql);
        }

        /// <summary>
        /// 获取热点消息
        /// </summary>
        /// <param name="nCatalogId"></param>
        /// <returns></returns>
        public static DataTable GetHotItems(int nCatalogId, int nCount)
        {
            // Most-viewed items first, with ties going to the newest; a catalog id of 0 covers all
            // catalogs.
            string sql = "select top " + nCount + " i_id, i_slug, i_title from eldaria_item ";
            if (nCatalogId != 0)
                sql += " where i_catalog_id=" + nCatalogId;

            sql += " order by i_view_count desc, i_id desc";

            return dbhelper.RunQuery(sql);
        }

        /// <summary>
        /// 获取热点消息
        /// </summary>
        /// <param name="nSourceId"></param>
        /// <returns></returns>
        public static DataTable GetHotSourceItems(int nSourceId, int nCount)
        {
            // Same ordering as GetHotItems, filtered by source instead of catalog; a source id of
            // 0 covers all sources.
            string sql = "select top " + nCount + " i_id, i_slug, i_title from eldaria_item ";
            if (nSourceId != 0)
                sql += " where i_source_id=" + nSourceId;

            sql += " order by i_view_count desc, i_id desc";

            return dbhelper.RunQuery(sql);
        }

        /// <summary>
        /// 获取某条消息信息
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        public static DataTable GetItemInfo(int nId)
        {
            // The table has one row for an existing id and none otherwise.
            string sql = "select * from eldaria_item where i_id=" + nId;
            return dbhelper.RunQuery(sql);
        }

        /// <summary>
        /// 更新点击数
        /// </summary>
        /// <param name="nId"></param>
        public static void UpdateItemViewCount(int nId)
        {
            // The increment happens in SQL, so each of several simultaneous views adds one.
            string sql = "update eldaria_item set i_view_count=i_view_count+1 where i_id=" + nId;
            dbhelper.RunNonQuery(sql);
        }
        #endregion //items

    }
}
