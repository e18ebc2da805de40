/*
 * Runs raw SQL text against either an Access database through OleDb or SQL Server through
 * SqlClient, chosen by a database type read once from settinghelper. Every call opens its own
 * connection from GetDbConnection and disposes it at the end of the using block, so no connection
 * or transaction is shared between calls. RunQuery fills a table, while RunInt and RunString read
 * only the first column of the first row.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace eldaria.web
{
    public class dbhelper
    {
        private static string m_strConnString;
        private static int m_nDbType;
        /// <summary>
        /// Runs once per application domain before the class is first used, so later changes to the
        /// settings are not picked up. An exception here makes every later use of the class throw
        /// TypeInitializationException.
        /// </summary>
        static dbhelper()
        {
            m_strConnString = settinghelper.GetConnectString();
            m_nDbType = settinghelper.GetDbType();
        }

        public static int RunNonQuery(string strSql)
        {
            int rst = 0;
            using (IDbConnection conn = GetDbConnection())
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;
              
                // Returns the affected row count as reported by the provider.
                rst = cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            return rst;
        }

        public static DataTable RunQuery(string strSql)
        {
            DataTable dt = null;
            using (IDbConnection conn = GetDbConnection())
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;
                dt = new DataTable();
                // The adapter must match the connection type, because the casts below only succeed
                // for a command created by an OleDbConnection or a SqlConnection respectively.
                if (m_nDbType == settinghelper.DB_TYPE_ACCESS)
                {
                    OleDbDataAdapter oda = new OleDbDataAdapter();
                    oda.SelectCommand = (OleDbCommand)cmd;
                    oda.Fill(dt);
                    oda.Dispose();
                }
                else
                {
                    SqlDataAdapter oda = new SqlDataAdapter();
                    oda.SelectCommand = (SqlCommand)cmd;
                    oda.Fill(dt);
                    oda.Dispose();
                }

                cmd.Dispose();
            }
            return dt;
        }

        public static int RunInt(string strSql)
        {
            int n = 0;
            using (IDbConnection conn = GetDbConnection())
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;
                IDataReader dr = cmd.ExecuteReader();
                // No row or a NULL first column leaves 0, so callers cannot tell those cases from
                // a real zero.
                if (dr.Read())
                {
                    if (!dr.IsDBNull(0))
                    {
                        // GetInt32 expects an Int32 column; a value of another type, such as
                        // Int64, throws instead of converting.
                        n = dr.GetInt32(0);
                    }
                }
                dr.Close();
                cmd.Dispose();
            }
            return n;
        }

        public static string RunString(string strSql)
        {
            string str = "";
            using (IDbConnection conn = GetDbConnection())
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;
                IDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    if (!dr.IsDBNull(0))
                    {
                        // The value is converted with ToString, so numbers and dates come back in
                        // the server's default format.
                        str =dr[0].ToString();
                    }
                }
                dr.Close();
                cmd.Dispose();
            }
            return str;
        }

        private static IDbConnection GetDbConnection()
        {
            IDbConnection conn;                    
            // Any type other than Access falls through to SQL Server.
            if (m_nDbType == settinghelper.DB_TYPE_ACCESS)
            {
                conn = new OleDbConnection(m_strConnString);
            }
            else
            {
                conn = new SqlConnection(m_strConnString);
            }
            return conn;
        }
    }
}
