// Stand-in for System.Data.OleDb with the Microsoft Jet (Access) provider, which does not exist here
// (Mono's own System.Data.OleDb throws NotImplementedException). It holds only what dbhelper calls and
// hands every call on to SQLite through Mono.Data.Sqlite: it opens the file named by "Data Source=" in
// the connection string and rewrites the two Access forms the project sends into SQLite's:
// "select top N ..." (also nested in parentheses) becomes "select ... limit N", and a #date# literal
// becomes a 'yyyy-MM-dd HH:mm:ss' string.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDbConnection
    {
        internal readonly SqliteConnection m_conn;

        public OleDbConnection(string strConnect)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = strConnect;
            // Only the Data Source value is kept and opened as a SQLite file; Provider and every
            // other key are dropped, whereas OleDb loads the named provider.
            m_conn = new SqliteConnection("Data Source=" + builder["Data Source"]);
        }

        /// <summary>
        /// The getter returns the SQLite connection string built above, not the string passed in as
        /// OleDb does.
        /// </summary>
        public string ConnectionString { get => m_conn.ConnectionString; set => m_conn.ConnectionString = value; }
        public int ConnectionTimeout => m_conn.ConnectionTimeout;
        public string Database => m_conn.Database;
        public ConnectionState State => m_conn.State;
        public IDbTransaction BeginTransaction() => m_conn.BeginTransaction();
        public IDbTransaction BeginTransaction(IsolationLevel il) => m_conn.BeginTransaction(il);
        public void ChangeDatabase(string databaseName) => m_conn.ChangeDatabase(databaseName);
        public void Open() => m_conn.Open();
        public void Close() => m_conn.Close();
        public void Dispose() => m_conn.Dispose();

        public IDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }
    }

    public sealed class OleDbCommand : IDbCommand
    {
        private static readonly Regex s_regTop = new Regex(@"\G(?<!\w)select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
        internal readonly SqliteCommand m_cmd;
        private OleDbConnection m_conn;

        internal OleDbCommand(OleDbConnection conn)
        {
            m_conn = conn;
            m_cmd = conn.m_conn.CreateCommand();
        }

        /// <summary>
        /// Text is rewritten on set, so the getter returns SQLite text: "select top 3 a from
        /// (select top 1 b from t)" reads back as "select a from (select b from t limit 1) limit
        /// 3", while OleDb returns what was set.
        /// </summary>
        public string CommandText { get => m_cmd.CommandText; set => m_cmd.CommandText = ToSqlite(value); }
        public IDbConnection Connection { get => m_conn; set { m_conn = (OleDbConnection)value; m_cmd.Connection = m_conn.m_conn; } }
        public IDbTransaction Transaction { get => m_cmd.Transaction; set => m_cmd.Transaction = (SqliteTransaction)value; }
        public int CommandTimeout { get => m_cmd.CommandTimeout; set => m_cmd.CommandTimeout = value; }
        public CommandType CommandType { get => m_cmd.CommandType; set => m_cmd.CommandType = value; }
        public IDataParameterCollection Parameters => m_cmd.Parameters;
        public UpdateRowSource UpdatedRowSource { get => m_cmd.UpdatedRowSource; set => m_cmd.UpdatedRowSource = value; }
        public void Cancel() => m_cmd.Cancel();
        public IDbDataParameter CreateParameter() => m_cmd.CreateParameter();
        public int ExecuteNonQuery() => m_cmd.ExecuteNonQuery();
        public IDataReader ExecuteReader() => m_cmd.ExecuteReader();
        public IDataReader ExecuteReader(CommandBehavior behavior) => m_cmd.ExecuteReader(behavior);
        public object ExecuteScalar() => m_cmd.ExecuteScalar();
        public void Prepare() => m_cmd.Prepare();
        public void Dispose() => m_cmd.Dispose();

        /// <summary>
        /// Access SQL to SQLite SQL; quoted strings are copied as they are
        /// </summary>
        internal static string ToSqlite(string strSql)
        {
            StringBuilder sb = new StringBuilder();
            //the "limit N" owed by each open level: the statement itself, then each parenthesis
            List<string> limits = new List<string> { null };
            int i = 0;
            while (i < strSql.Length)
            {
                char ch = strSql[i];
                Match match = s_regTop.Match(strSql, i);
                if (match.Success)
                {
                    sb.Append("select ");
                    limits[limits.Count - 1] = " limit " + match.Groups[1].Value;
                    i += match.Length;
                    continue;
                }
                int nEnd = ch == '\'' || ch == '#' ? strSql.IndexOf(ch, i + 1) : -1;
                if (ch == '\'' && nEnd > 0)
                {
                    sb.Append(strSql, i, nEnd + 1 - i);
                    i = nEnd + 1;
                    continue;
                }
                if (ch == '#' && nEnd > 0)
                {
                    DateTime date = DateTime.Parse(strSql.Substring(i + 1, nEnd - i - 1));
                    sb.Append("'" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    i = nEnd + 1;
                    continue;
                }
                if (ch == '(')
                {
                    limits.Add(null);
                }
                else if (ch == ')' && limits.Count > 1)
                {
                    sb.Append(limits[limits.Count - 1]);
                    limits.RemoveAt(limits.Count - 1);
                }
                sb.Append(ch);
                i++;
            }
            sb.Append(limits[0]);
            return sb.ToString();
        }
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(SelectCommand.m_cmd))
            {
                return adapter.Fill(dataTable);
            }
        }

        public void Dispose()
        {
        }
    }
}
