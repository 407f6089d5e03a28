// 替身 (stand-in)：Mono 没有 Jet/ACE OLE DB 提供程序（"OleDb is not implemented"），
// 此文件在非 Windows 下代替 System.Data.OleDb 中 Database 用到的部分，把工作交给 SQLite
// (Mono.Data.Sqlite)。连接字符串的 Data Source 是数据库文件，与 Jet 一样必须已存在。
// 只做 Jet 对 Database 所发 SQL 做的事：COUNTER 自动编号，Memo 为文本，参数按位置绑定，
// Count(*)、ID 与 Int 列以 Int32 返回，DBTimeStamp 参数按日期存取与比较，SQL 出错抛 OleDbException。
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal enum OleDbType
    {
        Integer = 3,
        DBTimeStamp = 135,
        VarChar = 200
    }

    internal sealed class OleDbException : DbException
    {
        internal OleDbException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }

    internal sealed class OleDbConnection : IDisposable
    {
        internal SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            Sqlite = new SqliteConnection("Data Source=" + builder["Data Source"] + ";FailIfMissing=True");
        }

        public void Open()
        {
            try
            {
                Sqlite.Open();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(Sqlite.BeginTransaction());
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }

    internal sealed class OleDbTransaction
    {
        internal SqliteTransaction Sqlite;

        internal OleDbTransaction(SqliteTransaction sqlite)
        {
            Sqlite = sqlite;
        }

        public void Commit()
        {
            Sqlite.Commit();
        }

        public void Rollback()
        {
            Sqlite.Rollback();
        }
    }

    internal sealed class OleDbParameter
    {
        internal OleDbType OleDbType;

        public object Value { get; set; }
    }

    internal sealed class OleDbParameterCollection : List<OleDbParameter>
    {
        /// <summary>
        /// The parameter name is dropped in this stub, unlike System.Data.OleDb, which keeps it as
        /// ParameterName; binding here follows insertion order.
        /// </summary>
        public OleDbParameter Add(string parameterName, OleDbType oleDbType)
        {
            OleDbParameter prm = new OleDbParameter();
            prm.OleDbType = oleDbType;
            Add(prm);
            return prm;
        }

        /// <summary>
        /// Size is ignored in this stub, unlike System.Data.OleDb, which stores it on the
        /// parameter.
        /// </summary>
        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size)
        {
            return Add(parameterName, oleDbType);
        }
    }

    internal sealed class OleDbCommand : IDisposable
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        /// <summary>
        /// This defaults to 0 in this stub, unlike System.Data.OleDb, whose commands default to 30
        /// seconds.
        /// </summary>
        public int CommandTimeout { get; set; }
        public OleDbTransaction Transaction { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbCommand()
        {
            Parameters = new OleDbParameterCollection();
        }

        public OleDbCommand(string commandText, OleDbConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    throw new OleDbException(ex);
                }
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = ToSqlite())
            {
                try
                {
                    return ToJet(command.ExecuteScalar());
                }
                catch (SqliteException ex)
                {
                    throw new OleDbException(ex);
                }
            }
        }

        /// <summary>
        /// This does nothing in this stub, unlike System.Data.OleDb, which releases the command;
        /// here the SQLite command is made and disposed inside each Execute call instead.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Jet 的 SQL 译为 SQLite：COUNTER 为自增的 INTEGER 主键，Memo 为 Text，@名称 按位置绑定
        /// </summary>
        internal SqliteCommand ToSqlite()
        {
            string sql = Regex.Replace(CommandText, @"\bCOUNTER\b", "INTEGER", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bMemo\b", "Text", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@\w+", "?");
            SqliteCommand command = new SqliteCommand(sql, Connection.Sqlite);
            if (Transaction != null)
                command.Transaction = Transaction.Sqlite;
            command.CommandTimeout = CommandTimeout;
            foreach (OleDbParameter prm in Parameters)
            {
                SqliteParameter sqlitePrm = new SqliteParameter();
                sqlitePrm.Value = prm.OleDbType == OleDbType.DBTimeStamp ? ToDate(prm.Value) : prm.Value;
                command.Parameters.Add(sqlitePrm);
            }
            return command;
        }

        /// <summary>
        /// 日期存为可按文本比较与排序的格式；字符串按当前区域设置解析，与 Jet 相同
        /// </summary>
        private static string ToDate(object value)
        {
            DateTime date = value is DateTime ? (DateTime)value : DateTime.Parse(value.ToString());
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// SQLite 的整数是 Int64，Jet 的 Long 是 Int32
        /// </summary>
        internal static object ToJet(object value)
        {
            return value is long ? (object)Convert.ToInt32(value) : value;
        }
    }

    internal sealed class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            SqliteConnection connection = SelectCommand.Connection.Sqlite;
            bool open = connection.State == ConnectionState.Open;
            if (!open)
                SelectCommand.Connection.Open();
            try
            {
                using (SqliteCommand command = SelectCommand.ToSqlite())
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    // A DataSet that already holds a table named Table makes Add throw here,
                    // unlike System.Data.OleDb, which fills the existing table.
                    DataTable table = dataSet.Tables.Add("Table");
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        Type type = reader.GetFieldType(i);
                        table.Columns.Add(reader.GetName(i), type == typeof(long) ? typeof(int) : type);
                    }
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        for (int i = 0; i < values.Length; i++)
                            values[i] = OleDbCommand.ToJet(reader.GetValue(i));
                        table.Rows.Add(values);
                    }
                    return table.Rows.Count;
                }
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
            finally
            {
                if (!open)
                    connection.Close();
            }
        }
    }
}
