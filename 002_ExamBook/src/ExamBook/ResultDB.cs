/*
 * Keeps answer results in an Access database file, Result.mdb, in a Data folder beside the
 * executable, and creates the file on construction if it is absent. Each SaveResult call gets a
 * new table named Test_ plus the next number from AddTable. It fills that table with one row per
 * task attribute and appends one summary row to a shared ResultsPDF table, which AddTable creates
 * along with the first result table. GetTableNames lists the numbered tables in numeric order,
 * GetHistory reloads one of them into a caller's list, and GetResultPDF reads every summary row
 * back. Schema work goes through ADOX and ADODB, row reads and writes through OLE DB adapters, and
 * each operation uses its own connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Text.RegularExpressions;

using ADODB;
using ADOX;

namespace ExamBook
{
    class ResultDB
    {
        /// <summary>
        /// Each read opens a new connection and scans the whole catalog again, so a loop over this
        /// property costs one database round trip per read.
        /// </summary>
        public List<string> TableNames 
        {
            get { return GetTableNames(); } 
        }


        /// <summary>
        /// File name joined to the Data folder path in the constructor.
        /// </summary>
        private string nameDB = "Result.mdb";
        /// <summary>
        /// Prefix of the numbered result tables; both AddTable and GetTableNames test for it with
        /// IndexOf, so it may appear anywhere in a name.
        /// </summary>
        private string firstName = "Test_";
        /// <summary>
        /// Summary table name used by the SQL queries; AddTable checks for the same name as a
        /// literal.
        /// </summary>
        private string tableNamePDF = "ResultsPDF";
        string path;
        string fileName;

        /// <summary>
        /// Builds the file path and makes sure the folder exists before CreateDB, because creating
        /// the catalog needs the folder in place.
        /// </summary>
        public ResultDB()
        {
            path = System.Windows.Forms.Application.StartupPath.ToString() + @"\Data";
            fileName = System.IO.Path.Combine(path, nameDB );
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            CreateDB();
        }
        
        /// <summary>
        /// Jet OLE DB connection string pointing at the file built in the constructor; every method
        /// here connects through it.
        /// </summary>
        private string ConnectionString()
        {
            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Engine Type=5;Data Source=";
            return connectionString + fileName;
        }


        /// <summary>
        /// Returns true at once when the file already exists, so constructing a ResultDB never
        /// replaces saved results. It returns false only when creation fails, after a warning
        /// telling the user to run the program as administrator.
        /// </summary>
        public bool CreateDB()
        {
            FileInfo fi = new FileInfo(fileName);
            if (fi.Exists) return true;
            object connection = null;
            Catalog catalog = new Catalog();
            try
            {
                catalog.Create(ConnectionString());
                connection = catalog.ActiveConnection;
            }
            catch (Exception ex)
            {
                string s = string.Format("Ошибка в создании БД\n{0}", ex.Message) +
                    "Попробуйте перезапустить программу\n" +
                    "с полномочиями администратора!\n" +
                    "Для этого щелкните правой кнопкой мыши по ярлыку\n" +
                    "программы ExamBook на рабочем столе и выполните\n" +
                    "команду меню \"Запуск от имени администратора\" или\n" +
                    "обратитесь за помощью к Администратору системы.\n" +
                    "После создания БД можно будет запускать обычно.";
                System.Windows.MessageBox.Show(s, "Ошибка при создании Result.mdb", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            finally
            {
                // Closes the connection that Catalog.Create leaves open, so the new file is not
                // held while other methods connect to it.
                if (catalog != null && connection != null)
                {
                    ((_Connection)connection).Close();
                    catalog = null;
                    connection = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Drops every numbered result table and then ResultsPDF. Any error, such as a missing
        /// ResultsPDF, is swallowed silently; tables already dropped before the error stay dropped.
        /// </summary>
        public void DeleteDB()
        {
            Connection connection = null;
            try
            {
                connection = new ConnectionClass();
                connection.Open(ConnectionString(), null, null, 0);
                ADOX.Catalog cat = new ADOX.Catalog();
                cat.ActiveConnection = connection;
                // TableNames opens its own second connection; foreach reads it once, so the list
                // is fixed before any drop.
                foreach (string tName in TableNames)
                {
                    cat.Tables.Delete(tName);
                }
                cat.Tables.Delete(tableNamePDF);
            }
            catch { }
            finally
            {
                // State 0 is the ADO closed state, so Close is called only on a connection that
                // actually opened.
                if (connection != null && connection.State != 0)
                    connection.Close();
            }
        }
        /// <summary>
        /// Добавляет новую таблицу в БД.
        /// </summary>
        /// <returns>Возвращает имя добавленной  таблицы.</returns>
        public string AddTable()
        { 
            // Opened outside the try, so a failed Open throws to the caller instead of showing the
            // message box; once opened, the finally closes it on every path.
            Connection connection = new ConnectionClass();
            connection.Open(ConnectionString(), null, null, 0);
            Catalog cat = new Catalog();
            cat.ActiveConnection = connection;
            int num = 0;
            MatchCollection matches;
            System.Text.RegularExpressions.Regex reg = new Regex(@"\d+");
            List<string> tableNames = new List<string>();

            
             // Collects every table name and tracks the largest number found in Test_ names,
             // reading the first run of digits in each.
             for (int i = 0; i < cat.Tables.Count; i++)
            {
                tableNames.Add(cat.Tables[i].Name);
                matches = reg.Matches(cat.Tables[i].Name);
                if (cat.Tables[i].Name.IndexOf(firstName) != -1 && matches.Count > 0)
                {
                    int tNum = int.Parse(matches[0].Value);
                    num = tNum > num ? tNum : num;
                }
            }
            // Next free name, one above the highest existing number. With Test_1, Test_3 and
            // ResultsPDF present, num ends at 3 and the new table is Test_4; in an empty database
            // it is Test_1. Gaps are never reused.
            string tableName = firstName + (num + 1).ToString();

            try
            {
                Table table = new Table();
                table.ParentCatalog = cat;
                table.Name = tableName;
                cat.Tables.Append(table);

                // Nine columns that line up by index with the sizes and types below; every one is
                // a small integer, matching the int fields SaveResult writes and GetHistory reads.
                string[] column = { "index_list", "card", "numbers_in_card", 
                    "user_answer", "right_answer", "font_weights", "num_sort", 
                    "id_category", "id_subject"};
                int[] columnSize = new int[9];
                ADOX.DataTypeEnum[] columnType = {ADOX.DataTypeEnum.adSmallInt, ADOX.DataTypeEnum.adSmallInt,
                                           ADOX.DataTypeEnum.adSmallInt, ADOX.DataTypeEnum.adSmallInt, 
                                           ADOX.DataTypeEnum.adSmallInt, ADOX.DataTypeEnum.adSmallInt, 
                                           ADOX.DataTypeEnum.adSmallInt, ADOX.DataTypeEnum.adSmallInt, 
                                           ADOX.DataTypeEnum.adSmallInt};
                // The loop count comes from the size array, so all three arrays must keep the same
                // length when a column is added.
                for (int i = 0; i < columnSize.Length; i++)
                {
                    ADOX.Column cl = new ADOX.Column();
                    cl.ParentCatalog = cat;
                    cl.Name = column[i];
                    cl.DefinedSize = columnSize[i];
                    cl.Type = columnType[i];
                    cl.Attributes = ADOX.ColumnAttributesEnum.adColNullable;
                    cl.Attributes = ADOX.ColumnAttributesEnum.adColFixed;
                    table.Columns.Append(cl, cl.Type, cl.DefinedSize);
                }

                // Если в базе еще нет ResultsPDF таблицы
                if (!tableNames.Contains("ResultsPDF"))
                {
                    table = new Table();
                    table.ParentCatalog = cat;
                    table.Name = "ResultsPDF";
                    cat.Tables.Append(table);

                    // themePDF is a wide-character text column; the three counters are small
                    // integers.
                    column = new string[] { "themePDF", "countPDF", "totalPDF", "rightPDF" };
                    columnSize = new int[4];
                    columnType = new ADOX.DataTypeEnum[] { ADOX.DataTypeEnum.adWChar, ADOX.DataTypeEnum.adSmallInt,
                                            ADOX.DataTypeEnum.adSmallInt, ADOX.DataTypeEnum.adSmallInt };
                    for (int i = 0; i < columnSize.Length; i++)
                    {
                        ADOX.Column cl = new ADOX.Column();
                        cl.ParentCatalog = cat;
                        cl.Name = column[i];
                        cl.DefinedSize = columnSize[i];
                        cl.Type = columnType[i];
                        cl.Attributes = ADOX.ColumnAttributesEnum.adColNullable;
                        cl.Attributes = ADOX.ColumnAttributesEnum.adColFixed;
                        table.Columns.Append(cl, cl.Type, cl.DefinedSize);
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure an empty name is returned, and SaveResult then saves nothing.
                System.Windows.Forms.MessageBox.Show(ex.Message.ToString());
                    return string.Empty;

            }
            finally
            {
                // Runs on both the success and the failure path, so the connection is released
                // even when the empty name is returned.
                connection.Close();
            }
            return tableName;

        }

        /// <summary>
        /// Возвращает список имен таблиц.
        /// </summary>
        /// <returns></returns>
        private List<string> GetTableNames()
        {
            // Keeps only names that contain the Test_ prefix and at least one digit, so ResultsPDF
            // and any other tables are left out.
            List<string> list = new List<string>();
            Connection connection = new ConnectionClass();
            connection.Open(ConnectionString(), null, null, 0);
            Catalog cat = new Catalog();
            cat.ActiveConnection = connection;

            System.Text.RegularExpressions.Regex reg = new Regex(@"\d+");
            MatchCollection matches;
            for (int i = 0; i < cat.Tables.Count; i++)
            {
                matches = reg.Matches(cat.Tables[i].Name);
                if (cat.Tables[i].Name.IndexOf(firstName) != -1 && matches.Count > 0)
                {
                    list.Add(cat.Tables[i].Name);

                }
            }
            list.Sort(new ComparerTableNames()); // Сортировка в порядке увеличения номера таблицы.
            // Closed only after a normal run; an exception while reading the catalog leaves this
            // connection to the runtime.
            connection.Close();
            return list;
        }


        /// <summary>
        /// Добавляет в БД результат ответов.
        /// </summary>
        /// <param name="listTaskAttribute">Лист с результатом ответов.</param>
        /// <returns>Имя созданной таблицы.</returns>
        public string SaveResult(List<MainWindow.TaskAttribute> listTaskAttribute, Hashtable hashtable)
        {
            // Every save creates a new numbered table, so each call keeps a separate history entry
            // rather than overwriting the last one.
            string tableName = AddTable();
            if (tableName == string.Empty)
                return tableName;
            string constr = ConnectionString();
            // The connection is never opened explicitly; the data adapter opens and closes it
            // around FillSchema and Update.
            OleDbConnection conn = new OleDbConnection(constr);
            string strsql = string.Format("SELECT * FROM {0}", tableName);
            OleDbDataAdapter adap = new OleDbDataAdapter(strsql, conn);
            // Creating the builder attaches it to the adapter, which lets Update generate the
            // INSERT statement; the variable itself is not read again.
            OleDbCommandBuilder builder = new OleDbCommandBuilder(adap);//自动生成sql语句.
            DataTable dt = new DataTable();
            // Loads only the column layout, no rows, so NewRow has the nine named columns to fill.
            adap.FillSchema(dt, SchemaType.Source);//获取表结构

            try
            {
                // Each task attribute becomes one new row, with its fields mapped one to one onto
                // the columns AddTable defined.
                foreach (MainWindow.TaskAttribute taskAttribute in listTaskAttribute)
                {
                    DataRow dr = dt.NewRow();
                    dr["index_list"] = taskAttribute.index;
                    dr["card"] = taskAttribute.card;
                    dr["numbers_in_card"] = taskAttribute.numbers_in_card;
                    dr["user_answer"] = taskAttribute.userAnswer;
                    dr["right_answer"] = taskAttribute.rightAnswer;
                    dr["font_weights"] = taskAttribute.font_weights;
                    dr["num_sort"] = taskAttribute.numSort;
                    dr["id_category"] = taskAttribute.id_category;
                    dr["id_subject"] = taskAttribute.id_subject;
                    dt.Rows.Add(dr);
                }
                // Inserts every row added above in one call.
                adap.Update(dt);

                // A second adapter and builder pair for the summary table; it reuses the same
                // connection, which is still closed after the first update.
                strsql = string.Format("SELECT * FROM {0}", tableNamePDF);
                adap = new OleDbDataAdapter(strsql, conn);
                builder = new OleDbCommandBuilder(adap);//自动生成sql语句.
                dt = new DataTable();
                adap.FillSchema(dt, SchemaType.Source);//获取表结构

                DataRow dr1 = dt.NewRow();
                // The hashtable keys theme, count, total and right are the same keys GetResultPDF
                // uses when it reads the row back.
                dr1["themePDF"] = hashtable["theme"];
                dr1["countPDF"] = hashtable["count"];
                dr1["totalPDF"] = hashtable["total"];
                dr1["rightPDF"] = hashtable["right"];
                dt.Rows.Add(dr1);
                adap.Update(dt);

            }
            catch (OleDbException ex)
            {
                // Only OLE DB errors are caught and shown; the numbered table already exists by
                // then, so its name is still returned even when the rows were not written.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", 
                    System.Windows.Forms.MessageBoxButtons.OK, 
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                conn.Close();
            }
            return tableName;
        }

        /// <summary>
        /// Reads every summary row in the order the database returns them, since the query has no
        /// ORDER BY, and turns each row into a hashtable keyed like the one SaveResult takes.
        /// </summary>
        public List<Hashtable> GetResultPDF()
        {
            string constr = ConnectionString();
            OleDbConnection conn = new OleDbConnection(constr);
            string strsql = string.Format("SELECT * FROM {0}", tableNamePDF);            
            DataTable dt = new DataTable();
            // Opened explicitly here; the finally closes it even if filling the table throws.
            conn.Open();
            try
            {
                using(OleDbDataAdapter adap = new OleDbDataAdapter(strsql, conn))
                {
                    adap.FillSchema(dt, SchemaType.Source);//获取表结构
                    adap.Fill(dt);
                }
            }
            finally
            {
                conn.Close();
            }
            List<Hashtable> listHashtable = new List<Hashtable>();
            Hashtable ht;
            foreach (DataRow dr in dt.Rows)
            {
                ht = new Hashtable();                
                ht.Add("theme", dr["themePDF"]);
                ht.Add("count", dr["countPDF"]);
                ht.Add("total", dr["totalPDF"]);
                ht.Add("right", dr["rightPDF"]);
                listHashtable.Add(ht);
            }
            return listHashtable;
        }

        /// <summary>
        /// Возвращает результат выполнения работы пользователя из указанной таблицы.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public void GetHistory(List<MainWindow.TaskAttribute> listTaskAttribute, string tableName)
        {
            // Allows only letters, digits and underscores before the name is put into the SQL
            // text, so names such as Test_4 pass and anything with spaces or brackets is rejected.
            if (tableName == null || !Regex.IsMatch(tableName, @"^\w+$"))
                throw new ArgumentException("Недопустимое имя таблицы.", "tableName");
            string constr = ConnectionString();
            OleDbConnection conn = new OleDbConnection(constr);
            // The brackets quote the table name for Jet SQL.
            string strsql = string.Format("SELECT * FROM [{0}]", tableName);

            DataTable dt = new DataTable();
            conn.Open();
            using (OleDbDataAdapter adap = new OleDbDataAdapter(strsql, conn))
            {
                adap.FillSchema(dt, SchemaType.Source);//获取表结构
                adap.Fill(dt);
            }
            conn.Close();
            // The caller's list is cleared and refilled in place; that list is the output, and it
            // ends empty if the table has no rows.
            listTaskAttribute.Clear();
            MainWindow.TaskAttribute taskAttribute;
            foreach (DataRow dr in dt.Rows)
            {
                taskAttribute = new MainWindow.TaskAttribute();
                // Each cell goes through ToString and int.Parse, so an empty cell (DBNull gives an
                // empty string) throws FormatException.
                taskAttribute.index = int.Parse(dr["index_list"].ToString());
                taskAttribute.card = int.Parse(dr["card"].ToString());
                taskAttribute.numbers_in_card = int.Parse(dr["numbers_in_card"].ToString());
                taskAttribute.userAnswer = int.Parse(dr["user_answer"].ToString());
                taskAttribute.rightAnswer = int.Parse(dr["right_answer"].ToString());
                taskAttribute.font_weights = int.Parse(dr["font_weights"].ToString());
                taskAttribute.numSort = int.Parse(dr["num_sort"].ToString());
                taskAttribute.id_category = int.Parse(dr["id_category"].ToString());
                taskAttribute.id_subject = int.Parse(dr["id_subject"].ToString());
                listTaskAttribute.Add(taskAttribute);
            }
            
        }



    }//class

    #region Сравнения
    /// <summary>
    /// Orders table names by the number in them instead of by text, so Test_2 comes before Test_10
    /// where a string sort would put Test_10 first. Each name must contain a digit, as
    /// GetTableNames already requires.
    /// </summary>
    class ComparerTableNames : IComparer<string>
    {
        public int Compare(string x1, string x2)
        {
            MatchCollection matches;
            Regex reg = new Regex(@"\d+");
            matches = reg.Matches(x1);
            // Only the first run of digits counts.
            int x = int.Parse(matches[0].Value);
            matches = reg.Matches(x2);
            int y = int.Parse(matches[0].Value);
            if (x < y) return -1;
            if (x > y) return 1;
            return 0;
        }
    }
    #endregion


}//namespace
