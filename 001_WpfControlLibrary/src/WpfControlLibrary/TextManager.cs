/*
 * Loads driving-exam questions and answers from the Jet database Data\Exam.mdb through OLE DB. The
 * constructor reads the sorted list of themes. ExamText and TicketText build "ticket_question" IDs
 * and pass them to FillQuestions, while ThemeText selects questions by theme. For category CD,
 * questions and answers from the CD tables replace the AB records that have the same QueryID. The
 * resulting listQuestions and listAnswers go to FieldsExecuted. GetDocument and ShowConsole then
 * read the public arrays up to count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using System.Windows.Documents;
using System.Windows;

namespace WpfControlLibrary
{
    public partial class TextManager
    {
        /// <summary>
        /// Each loading method rebuilds these lists. After a CD merge they hold the final mixed set
        /// of questions and answers.
        /// </summary>
        private List<DbDataRecord> listQuestions;
        private List<DbDataRecord> listAnswers;
        /// <summary>
        /// Hold only the CD-table records fetched before they are merged into the two lists above.
        /// </summary>
        private List<DbDataRecord> listQuestionsCD;
        private List<DbDataRecord> listAnswersCD;
        /// <summary>
        /// Sets the length of queryID in ExamText and TicketText, and also the batch size of
        /// ThemeText's answer queries.
        /// </summary>
        private int countQueryes = 20;   // Количество вопросов в билете
        /// <summary>
        /// Upper bound for the random exam ticket and for TicketText's range check.
        /// </summary>
        private int countTickets = 40;   // Количество билетов
        /// <summary>
        /// In an exam, each run of this many consecutive questions comes from the same randomly
        /// drawn ticket.
        /// </summary>
        private int countThemeableBlock = 5; // Блок тематических вопросов
        /// <summary>
        /// FillThemes replaces this default with the real number of distinct themes.
        /// </summary>
        private int countThemes = 28;    // Количество тем
        private Categor categor = Categor.AB; // Категория
        /// <summary>
        /// Each loading method resets this to 0 first, so when ThemeText returns early for an
        /// unknown theme, no questions are counted.
        /// </summary>
        private int count;               // Количество вопросов, предназначенных для вывода
        /// <summary>
        /// Format is ticket number, underscore, question number, for example "7_13".
        /// </summary>
        private string[] queryID;        // Идентификатор вопроса AA_00
        private string[] query;          // Вопросы
        private string[] correctAnswer;  // Правильный ответ
        private string[] comment;        // Коммендарии к ответу
        private string[] numberTheme;    // Номера тем
        /// <summary>
        /// One array of answer texts per question, indexed the same way as query.
        /// </summary>
        private string[][] answers;      // Ответы
        private string[] themes;         // Темы ПДД

        public Categor Categor
        {
            get { return categor; }
        }

        public int Count
        {
            get { return count; }
        }

        public string[] QueryID
        {
            get { return queryID; }
        }

        public string[] Query
        {
            get { return query; }
        }

        public string[] CorrectAnswer
        {
            get { return correctAnswer; }
        }

        public string[] Comment
        {
            get { return comment; }
        }

        public string[] NumberTheme
        {
            get { return numberTheme; }
        }

        public string[][] Answers
        {
            get { return answers; }
        }

        public string[] Themes
        {
            get { return themes; }
        }

        public TextManager()
        {
            // Reads the database during construction, so creating a TextManager needs the file to
            // be reachable.
            FillThemes(); // Заполнить темы 
        }

        /// <summary>
        /// Преобразовать результат запроса в схему документа
        /// </summary>
        /// <param name="index">Порядковый номер вопроса</param>
        /// <returns>Документ, описывающий вопрос</returns>
        public FlowDocument GetDocument(int index)
        {
            // index must be below count. Index 0 with QueryID 5_1 starts the info line with "1)
            // 5_1, ответ ".
            FlowDocument document = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            paragraph.TextAlignment = TextAlignment.Center;
            Run run = new Run(query[index]);
            Bold bold = new Bold(run);
            paragraph.Inlines.Add(bold);
            paragraph.Inlines.Add(new LineBreak());
            run = new Run();
            run.Text = (index + 1) + ")  " + queryID[index] + ", ответ " + correctAnswer[index] + ", тема " + numberTheme[index] + ", всего вопросов " + count;
            bold = new Bold(run);
            paragraph.Inlines.Add(bold);
            document.Blocks.Add(paragraph);
            // This List is System.Windows.Documents.List, a numbered block, not the generic
            // collection.
            List list = new List();
            list.MarkerStyle = TextMarkerStyle.Decimal;
            for (int i = 0; i < answers[index].Length; i++)
                list.ListItems.Add(new ListItem(new Paragraph(new Run(answers[index][i]))));
            document.Blocks.Add(list);

            return document;
        }

        /// <summary>
        /// Заполнить темы ПДД
        /// </summary>
        private void FillThemes()
        {
            OleDbCommand comm = new OleDbCommand();
            comm.CommandType = CommandType.Text;
            comm.Connection = new OleDbConnection(ConnectionString());
            // Themes are taken from the AB question table only.
            comm.CommandText = @"SELECT DISTINCT Theme FROM QuestionsAB";
            comm.Connection.Open();
            List<DbDataRecord> list = new List<DbDataRecord>();
            // CloseConnection ties the connection's life to the reader, so closing the reader also
            // closes the connection.
            OleDbDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
            foreach (DbDataRecord record in reader)
            {
                list.Add(record);
            }
            // Sorts numerically, so "9" comes before "10". A theme value that is not a number
            // makes int.Parse throw.
            list.Sort(new ComparerThemes());
            countThemes = list.Count;
            themes = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                // Stored trimmed, because ThemeText checks theme numbers by exact string match
                // against these values.
                themes[i] = list[i][0].ToString().Trim();
            }
        }

        /// <summary>
        /// Строка соединения с БД
        /// </summary>
        /// <returns>Строка соединения</returns>
        private string ConnectionString()
        {
            string conn = "Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Engine Type=5;Data Source=";
            // Built from the process working directory, so the Data folder must sit under it and
            // not necessarily next to the executable.
            string path = Environment.CurrentDirectory + "\\Data\\";
            return conn + path + "Exam.mdb";
        }

        /// <summary>
        /// Получить вопросы экзамена
        /// </summary>
        /// <param name="categor">Категория</param>
        public void ExamText(Categor categor)
        {
            count = 0;
            queryID = new string[countQueryes];
            Random rnd = new Random();
            int ticket = 0;
            for (int i = 0; i < queryID.Length; i++)
            {
                // At i = 0, 5, 10 and 15 a new ticket is drawn from 1 to countTickets, since Next
                // excludes its upper bound. Drawing tickets 7 and 3 gives 7_1 to 7_5, then 3_6 to
                // 3_10. Tickets may repeat.
                if (i % countThemeableBlock == 0)
                    ticket = rnd.Next(1, countTickets + 1);
                // The question number is the position i + 1, so each exam slot keeps its position
                // inside the drawn ticket.
                queryID[i] = ticket.ToString() + "_" + (i + 1).ToString();
            }
            this.categor = categor;
            FillQuestions(); // Заполнить вопросами
        }

        /// <summary>
        /// Получить вопросы билета
        /// </summary>
        /// <param name="ticket">Номер билета</param>
        /// <param name="categor">Категория</param>
        public void TicketText(int ticket, Categor categor)
        {
            count = 0;
            // A ticket out of range falls back to 1; for example, 0 or 41 becomes 1.
            ticket = ticket > 0 && ticket <= countTickets ? ticket : 1;
            queryID = new string[countQueryes];
            for (int i = 0; i < queryID.Length; i++)
            {
                queryID[i] = ticket.ToString() + "_" + (i + 1).ToString();
            }
            this.categor = categor;
            FillQuestions(); // Заполнить вопросами
        }

        /// <summary>
        /// Тренировочные вопросы по номеру темы
        /// </summary>
        /// <param name="theme">Номер темы</param>
        /// <param name="categor">Категория</param>
        public void ThemeText(int theme, Categor categor)
        {
            count = 0;

            // Валидация номера темы
            string res = Array.Find(themes, lst => lst == theme.ToString());
            // The theme must match one of the trimmed theme strings exactly. Otherwise the method
            // returns with count at 0.
            if (res == null) return;

            this.categor = categor;
            listQuestions = new List<DbDataRecord>();
            listAnswers = new List<DbDataRecord>();
            listQuestionsCD = new List<DbDataRecord>();
            listAnswersCD = new List<DbDataRecord>();
            OleDbCommand comm = new OleDbCommand();
            comm.CommandType = CommandType.Text;
            OleDbConnection conn = new OleDbConnection(ConnectionString());
            comm.Connection = conn;
            StringBuilder strBuild = new StringBuilder("SELECT * FROM QuestionsAB WHERE Theme = ?");
            comm.Parameters.Add(new OleDbParameter());
            // OLE DB binds parameters by position, so this value fills the single "?" placeholder.
            comm.Parameters[0].Value = theme.ToString();
            using (conn)
            {
                comm.CommandText = strBuild.ToString();
                conn.Open();
                OleDbDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                foreach (DbDataRecord record in reader)
                {
                    listQuestions.Add(record);  // Полученные вопросы
                }

                int rowsAffected = listQuestions.Count;
                int index = 0;
                // Answers are fetched in batches of at most countQueryes IDs per OR query. For 47
                // questions, tail is 20, then 20, then 7.
                for (; rowsAffected > 0; rowsAffected -= countQueryes)
                {
                    int tail = rowsAffected / countQueryes > 0 ? countQueryes : rowsAffected;
                    strBuild = new StringBuilder(@"SELECT * FROM AnswersAB WHERE ");
                    comm.Parameters.Clear();
                    for (int i = 0; i < tail; i++)
                    {
                        strBuild.Append("(QueryID = ?) OR ");
                        comm.Parameters.Add(new OleDbParameter());
                        comm.Parameters[i].Value = listQuestions[index++]["QueryID"];
                    }
                    // Removes only the last "OR" and leaves a trailing space, for example
                    // "(QueryID = ?) OR (QueryID = ?) ".
                    strBuild.Replace("OR", "", strBuild.ToString().LastIndexOf("OR"), "OR".Length);
                    comm.CommandText = strBuild.ToString();
                    // Reopened before each query because the previous reader was opened with
                    // CloseConnection, and closing that reader closes the connection.
                    conn.Open();
                    reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                    foreach (DbDataRecord record in reader)
                    {
                        listAnswers.Add(record); // Полученные ответы
                    }
                }

                if (categor == Categor.CD)
                {
                    strBuild = new StringBuilder("SELECT * FROM QuestionsCD WHERE Theme = ?");
                    comm.Parameters.Clear();
                    comm.Parameters.Add(new OleDbParameter());
                    comm.Parameters[0].Value = theme.ToString();
                    comm.CommandText = strBuild.ToString();
                    conn.Open();
                    reader = comm.ExecuteReader(CommandBehavior.CloseConnection);

                    // If the theme has no CD questions, the AB lists are left as they are.
                    if (reader.HasRows)
                    {
                        foreach (DbDataRecord record in reader)
                        {
                            listQuestionsCD.Add(record);  // Полученные вопросы
                        }

                        rowsAffected = listQuestionsCD.Count;
                        index = 0;
                        for (; rowsAffected > 0; rowsAffected -= countQueryes)
                        {
                            int tail = rowsAffected / countQueryes > 0 ? countQueryes : rowsAffected;
                            strBuild = new StringBuilder(@"SELECT * FROM AnswersCD WHERE ");
                            comm.Parameters.Clear();
                            for (int i = 0; i < tail; i++)
                            {
                                strBuild.Append("(QueryID = ?) OR ");
                                comm.Parameters.Add(new OleDbParameter());
                                comm.Parameters[i].Value = listQuestionsCD[index++]["QueryID"];
                            }
                            strBuild.Replace("OR", "", strBuild.ToString().LastIndexOf("OR"), "OR".Length);
                            comm.CommandText = strBuild.ToString();
                            conn.Open();
                            reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                            foreach (DbDataRecord record in reader)
                            {
                                listAnswersCD.Add(record); // Полученные ответы
                            }
                        }

                        // Each CD question takes the place of the AB question with the same
                        // trimmed QueryID and is appended at the end. Its CD answers replace that
                        // question's AB answers. When no AB record matches, Remove finds nothing
                        // and the CD question is still appended.
                        foreach (DbDataRecord rec in listQuestionsCD)
                        {
                            DbDataRecord q = listQuestions.Find(lst => lst["QueryID"].ToString().Trim() == rec["QueryID"].ToString().Trim());
                            listQuestions.Remove(q);
                            listQuestions.Add(rec);
                            listAnswers.RemoveAll(lst => lst["QueryID"].ToString().Trim() == rec["QueryID"].ToString().Trim());
                            List<DbDataRecord> querysCD = listAnswersCD.FindAll(lst => lst["QueryID"].ToString().Trim() == rec["QueryID"].ToString().Trim());
                            listAnswers.AddRange(querysCD);
                        }
                    }
                }
                // Called once listQuestions and listAnswers hold the final records for the chosen
                // category.
                FieldsExecuted(); // Сформировать результат после выполнения запроса
            }
        }

        /// <summary>
        /// Заполнить вопросами
        /// </summary>
        private void FillQuestions()
        {
            listQuestions = new List<DbDataRecord>();
            listAnswers = new List<DbDataRecord>();
            listQuestionsCD = new List<DbDataRecord>();
            listAnswersCD = new List<DbDataRecord>();
            OleDbCommand comm = new OleDbCommand();
            comm.CommandType = CommandType.Text;
            OleDbConnection conn = new OleDbConnection(ConnectionString());
            comm.Connection = conn;
            // Builds one OR query with one positional parameter per ID; 20 IDs give 20 "?"
            // placeholders.
            StringBuilder strBuild = new StringBuilder(@"SELECT * FROM QuestionsAB WHERE ");
            for (int i = 0; i < queryID.Length; i++)
            {
                strBuild.Append("(QueryID = ?) OR ");
                comm.Parameters.Add(new OleDbParameter());
                comm.Parameters[i].Value = queryID[i];
            }
            strBuild.Replace("OR", "", strBuild.ToString().LastIndexOf("OR"), "OR".Length);

            using (conn)
            {
                comm.CommandText = strBuild.ToString();
                conn.Open();
                OleDbDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                foreach (DbDataRecord record in reader)
                {
                    listQuestions.Add(record);  // Полученные вопросы
                }
                // The same WHERE clause and parameters are reused for each table, and only the
                // table name in FROM is swapped.
                strBuild.Replace("QuestionsAB", "AnswersAB");
                comm.CommandText = strBuild.ToString();
                conn.Open();
                reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                foreach (DbDataRecord record in reader)
                {
                    listAnswers.Add(record); // Полученные ответы
                }
                if (categor == Categor.CD)
                {
                    // Queries the CD questions with the same IDs. The AnswersAB name is swapped
                    // here because the previous Replace put it in place of QuestionsAB.
                    strBuild.Replace("AnswersAB", "QuestionsCD");
                    comm.CommandText = strBuild.ToString();
                    conn.Open();
                    reader = comm.ExecuteReader(CommandBehavior.CloseConnection);

                    if (reader.HasRows)
                    {
                        foreach (DbDataRecord record in reader)
                        {
                            listQuestionsCD.Add(record);  // Полученные вопросы
                        }
                        strBuild.Replace("QuestionsCD", "AnswersCD");
                        comm.CommandText = strBuild.ToString();
                        conn.Open();
                        reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                        foreach (DbDataRecord record in reader)
                        {
                            listAnswersCD.Add(record); // Полученные ответы
                        }

                        foreach (DbDataRecord rec in listQuestionsCD)
                        {
                            DbDataRecord q = listQuestions.Find(lst => lst["QueryID"].ToString().Trim() == rec["QueryID"].ToString().Trim());
                            // A CD record with no AB question of the same ID is skipped, so only
                            // requested questions are replaced.
                            if (q == null)
                                continue;
                            listQuestions.Remove(q);
                            listQuestions.Add(rec);
                            listAnswers.RemoveAll(lst => lst["QueryID"].ToString().Trim() == rec["QueryID"].ToString().Trim());
                            List<DbDataRecord> querysCD = listAnswersCD.FindAll(lst => lst["QueryID"].ToString().Trim() == rec["QueryID"].ToString().Trim());
                            listAnswers.AddRange(querysCD);
                        }
                    }
                }
                FieldsExecuted(); // Сформировать результат после выполнения запроса
            }
        }

        /// <summary>
        /// Событие, генерирующее сообщение, когда стали известны новые вопросы
        /// </summary>
        public event EventHandler newQuestions;

        #region [For Console Application]

        /// <summary>
        /// Вывести результат в окно, предназначенное для консольных приложений
        /// </summary>
        public void ShowConsole()
        {
            // Reads only the first count entries of each array.
            for (int i = 0; i < count; i++)
            {
                Console.WriteLine("{0}\t{1}", queryID[i], query[i]);
                for (int j = 0; j < answers[i].Length; j++)
                    Console.WriteLine("\t{0}. {1}", j + 1, answers[i][j]);
                Console.WriteLine("Theme: {0}", numberTheme[i]);
                Console.WriteLine("Comment: {0} (Правильный ответ: {1})", Comment[i], correctAnswer[i]);
                Console.WriteLine("------------------------------------------------------------------------");
            }
        }

        #endregion
    }

    // Компара тем
    class ComparerThemes : IComparer<DbDataRecord>
    {
        /// <summary>
        /// Compares the first column as integers, so "2" sorts before "10". A non-numeric value
        /// makes int.Parse throw FormatException.
        /// </summary>
        public int Compare(DbDataRecord x, DbDataRecord y)
        {
            string str = x[0].ToString().Trim();
            int x1 = int.Parse(str);
            str = y[0].ToString().Trim();
            int y1 = int.Parse(str);
            if (x1 < y1)
                return -1;
            else if (x1 == y1)
                return 0;
            else
                return 1;
        }
    }

    // Компара вопросов
    class ComparerQuestions : IComparer<DbDataRecord>
    {
        /// <summary>
        /// Orders by the question number after '_' first, then by the ticket number before it.
        /// "3_2" sorts before "1_5", and "1_5" before "3_5". An ID without '_' makes Substring(0,
        /// -1) throw.
        /// </summary>
        public int Compare(DbDataRecord x, DbDataRecord y)
        {
            string str = x["QueryID"].ToString().Trim();
            str = str.Substring(str.IndexOf('_') + 1);
            int x1 = int.Parse(str);
            str = y["QueryID"].ToString().Trim();
            str = str.Substring(str.IndexOf('_') + 1);
            int y1 = int.Parse(str);

            str = x["QueryID"].ToString().Trim();
            str = str.Substring(0, str.IndexOf('_'));
            int z1 = int.Parse(str);
            str = y["QueryID"].ToString().Trim();
            str = str.Substring(0, str.IndexOf('_'));
            int z2 = int.Parse(str);
            if (x1 < y1)
                return -1;
            else if (x1 == y1)
            {
                if (z1 < z2)
                    return -1;
                else if (z1 == z2)
                    return 0;
                else
                    return 1;
            }
            else
                return 1;
        }
    }

    // Компара ответов
    class ComparerAnswers : IComparer<DbDataRecord>
    {
        /// <summary>
        /// Orders by the question number after '_', then by the numeric AnswerID. The ticket part
        /// is ignored, so answers for "1_5" and "3_5" interleave by AnswerID.
        /// </summary>
        public int Compare(DbDataRecord x, DbDataRecord y)
        {
            string str = x["QueryID"].ToString().Trim();
            str = str.Substring(str.IndexOf('_') + 1);
            int x1 = int.Parse(str);
            str = y["QueryID"].ToString().Trim();
            str = str.Substring(str.IndexOf('_') + 1);
            int y1 = int.Parse(str);

            str = x["AnswerID"].ToString().Trim();
            int z1 = int.Parse(str);
            str = y["AnswerID"].ToString().Trim();
            int z2 = int.Parse(str);
            if (x1 < y1)
                return -1;
            else if (x1 == y1)
            {
                if (z1 < z2)
                    return -1;
                else if (z1 == z2)
                    return 0;
                else
                    return 1;
            }
            else
                return 1;
        }
    }
}
