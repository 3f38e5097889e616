// Заглушка COM-библиотек ADODB и ADOX (ResultDB: создание базы, список, добавление и удаление
// таблиц и столбцов) для сборки вне Windows: те же действия над файлом SQLite через
// заглушку System.Data.OleDb. На Windows используются настоящие ADODB и ADOX.
using System.Collections.Generic;
using System.Data.OleDb;
using Mono.Data.Sqlite;

namespace ADODB
{
    internal interface _Connection
    {
        void Open(string ConnectionString, string UserID, string Password, int Options);
        void Close();
        int State { get; }
    }

    internal interface Connection : _Connection
    {
    }

    internal class ConnectionClass : Connection
    {
        internal OleDbConnection Inner;

        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            Inner = new OleDbConnection(ConnectionString);
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        /// <summary>
        /// 1 (adStateOpen) - соединение открыто, 0 (adStateClosed) - нет
        /// </summary>
        public int State
        {
            get { return Inner != null && Inner.Inner.State == System.Data.ConnectionState.Open ? 1 : 0; }
        }

        internal void Execute(string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, Inner.Inner))
                cmd.ExecuteNonQuery();
        }
    }
}

namespace ADOX
{
    using ADODB;

    internal enum DataTypeEnum
    {
        adSmallInt = 2,
        adWChar = 130
    }

    internal enum ColumnAttributesEnum
    {
        adColFixed = 1,
        adColNullable = 2
    }

    internal class Catalog
    {
        private readonly Tables tables;

        public Catalog()
        {
            tables = new Tables(this);
        }

        public object ActiveConnection { get; set; }

        public Tables Tables
        {
            get { return tables; }
        }

        /// <summary>
        /// Создать пустую базу (файл SQLite) и подключиться к ней
        /// </summary>
        public object Create(string ConnectionString)
        {
            ConnectionClass connection = new ConnectionClass();
            connection.Open(ConnectionString, null, null, 0);
            ActiveConnection = connection;
            return connection;
        }

        internal ConnectionClass Connection
        {
            get { return (ConnectionClass)ActiveConnection; }
        }
    }

    internal class Tables
    {
        private readonly Catalog catalog;

        internal Tables(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public int Count
        {
            get { return Names().Count; }
        }

        public Table this[object Item]
        {
            // In this stub only an ordinal works here, because a table name passed as Item fails
            // the (int) cast, whereas ADOX Tables also accepts a table name.
            get { return new Table { Name = Names()[(int)Item] }; }
        }

        /// <summary>
        /// Таблица (ResultDB добавляет её без столбцов) создаётся в базе с первым столбцом
        /// </summary>
        public void Append(object Item)
        {
            ((Table)Item).Appended = catalog;
        }

        public void Delete(object Item)
        {
            // Item is formatted straight into the table name in this stub, so only a name works,
            // whereas ADOX Tables.Delete also accepts an ordinal.
            catalog.Connection.Execute(string.Format("DROP TABLE [{0}]", Item));
        }

        private List<string> Names()
        {
            List<string> names = new List<string>();
            using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY rowid", catalog.Connection.Inner.Inner))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    names.Add(reader.GetString(0));
            }
            return names;
        }
    }

    internal class Table
    {
        private readonly Columns columns;

        public Table()
        {
            columns = new Columns(this);
        }

        public string Name { get; set; }

        public Catalog ParentCatalog { get; set; }

        public Columns Columns
        {
            get { return columns; }
        }

        internal Catalog Appended;
    }

    internal class Columns
    {
        private readonly Table table;
        private readonly List<Column> items = new List<Column>();

        internal Columns(Table table)
        {
            this.table = table;
        }

        /// <summary>
        /// У таблицы в каталоге столбец сразу появляется в базе
        /// </summary>
        public void Append(object Item, DataTypeEnum Type, int DefinedSize)
        {
            Column column = (Column)Item;
            column.Type = Type;
            column.DefinedSize = DefinedSize;
            items.Add(column);
            if (table.Appended == null)
                return;
            // In this stub only adWChar becomes TEXT and every other type becomes SMALLINT, and
            // neither DefinedSize nor Attributes reaches the SQL; ADOX creates the column with the
            // type, size and attributes it was given.
            string definition = string.Format("[{0}] {1}", column.Name, Type == DataTypeEnum.adWChar ? "TEXT" : "SMALLINT");
            table.Appended.Connection.Execute(items.Count == 1
                ? string.Format("CREATE TABLE [{0}] ({1})", table.Name, definition)
                : string.Format("ALTER TABLE [{0}] ADD COLUMN {1}", table.Name, definition));
        }
    }

    internal class Column
    {
        public Catalog ParentCatalog { get; set; }

        public string Name { get; set; }

        public int DefinedSize { get; set; }

        public DataTypeEnum Type { get; set; }

        public ColumnAttributesEnum Attributes { get; set; }
    }
}
