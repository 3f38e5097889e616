// Заглушка System.Data.OleDb (Jet, движок Access) для сборки и тестов вне Windows:
// те же вызовы выполняются над SQLite через Mono.Data.Sqlite. На Windows используется
// настоящий System.Data.OleDb. Только те члены, которые вызывает проект.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        /// <summary>
        /// Data Source - путь к файлу ("\" заменяется на "/"), относительно текущей папки.
        /// Если файла нет, а рядом лежит одноимённый .sql, база сначала создаётся этим скриптом.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            string path = Path.GetFullPath(builder["Data Source"].ToString().Replace('\\', '/'));
            string script = Path.ChangeExtension(path, ".sql");
            bool create = !File.Exists(path) && File.Exists(script);
            // Provider and every other connection-string key are dropped here, and only Data
            // Source reaches SQLite, whereas System.Data.OleDb loads the provider the string
            // names.
            Inner = new SqliteConnection("Data Source=" + path);
            if (create)
            {
                Inner.Open();
                using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(script), Inner))
                    cmd.ExecuteNonQuery();
                Inner.Close();
            }
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    internal class OleDbParameter
    {
        public object Value { get; set; }
    }

    internal class OleDbParameterCollection
    {
        private readonly List<OleDbParameter> list = new List<OleDbParameter>();

        public OleDbParameter this[int index]
        {
            get { return list[index]; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            list.Add(value);
            return value;
        }

        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Параметры "?" связываются по порядку, как в Jet.
        /// </summary>
        internal SqliteCommand Bind(string commandText, OleDbConnection connection)
        {
            SqliteCommand cmd = new SqliteCommand(commandText, connection.Inner);
            foreach (OleDbParameter p in list)
                cmd.Parameters.Add(new SqliteParameter { Value = p.Value });
            return cmd;
        }
    }

    internal class OleDbCommand
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        /// <summary>
        /// This property is stored but never read in this stub, so every command runs as plain SQL
        /// text; in System.Data.OleDb a StoredProcedure or TableDirect value changes how
        /// CommandText is used.
        /// </summary>
        public CommandType CommandType { get; set; }

        public OleDbConnection Connection { get; set; }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        public OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new OleDbDataReader(parameters.Bind(CommandText, Connection).ExecuteReader(behavior),
                (behavior & CommandBehavior.CloseConnection) != 0);
        }

        /// <summary>
        /// COUNT(*) в Jet даёт int, SQLite - long.
        /// </summary>
        public object ExecuteScalar()
        {
            object value = parameters.Bind(CommandText, Connection).ExecuteScalar();
            // In this stub every long result, not only COUNT(*), is turned into an int, and a
            // value outside the int range makes Convert.ToInt32 throw OverflowException.
            return value is long ? (object)Convert.ToInt32(value) : value;
        }
    }

    internal class OleDbDataReader : IEnumerable
    {
        private readonly SqliteDataReader inner;
        private readonly bool closeConnection;

        internal OleDbDataReader(SqliteDataReader inner, bool closeConnection)
        {
            this.inner = inner;
            this.closeConnection = closeConnection;
        }

        public bool HasRows
        {
            get { return inner.HasRows; }
        }

        public void Close()
        {
            inner.Close();
        }

        /// <summary>
        /// Как в OleDbDataReader: с CloseConnection перебор до конца закрывает и соединение.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new DbEnumerator(inner, closeConnection);
        }
    }

    internal class OleDbDataAdapter : IDisposable
    {
        internal readonly SqliteDataAdapter Inner;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            Inner = new SqliteDataAdapter(selectCommandText, selectConnection.Inner);
        }

        public DataTable FillSchema(DataTable dataTable, SchemaType schemaType)
        {
            return Inner.FillSchema(dataTable, schemaType);
        }

        public int Fill(DataTable dataTable)
        {
            return Inner.Fill(dataTable);
        }

        public int Update(DataTable dataTable)
        {
            try
            {
                return Inner.Update(dataTable);
            }
            catch (SqliteException ex)
            {
                // Only the message is carried over in this stub, whereas the OleDbException of
                // System.Data.OleDb also lists the provider's errors in its Errors collection.
                throw new OleDbException(ex.Message);
            }
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    internal class OleDbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            new SqliteCommandBuilder(adapter.Inner);
        }
    }

    internal class OleDbException : Exception
    {
        public OleDbException(string message)
            : base(message)
        {
        }
    }
}
