/*
 * Loads one exam's questions from an OLE DB task table and turns them into WPF flow documents and
 * images. InitAll drives the load: NumericGenCrypto draws ticket numbers, FillTasks fetches one
 * row per ticket-question pair into Hashtables keyed by upper-cased column names, and InitAll
 * restores the first ten bytes of each image. MoreTasks later trims the optional second 20
 * questions to the blocks flagged in an error array. GetText, GetComment and GetImage read by list
 * index through GetTask, while the MSK methods take a Hashtable directly and keep answer
 * paragraphs in listAnswersMSK for click handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfControlLibrary;

namespace ExamBook
{
    class Task
    {
        /// <summary>
        /// Each entry maps upper-cased column names such as TEXT, ANSWER1 to ANSWER5, RIGHT,
        /// COMMENT, IMAGE and ID_TASK to their values.
        /// </summary>
        List<Hashtable> listTasks;      //Список заданий одного экзамена
        /// <summary>
        /// Parallel to listTasks: position k holds the ID_TASK of listTasks[k], and MoreTasks edits
        /// both lists the same way.
        /// </summary>
        List<int> idTasks;                //Индексы заданий из БД

        /// <summary>
        /// Positive means every question comes from that ticket; negative narrows the random draw
        /// to tickets 1 to 3; zero draws from 1 to 40.
        /// </summary>
        int manualTicket;               //Билет, назначенный с ручного ввода
        /// <summary>
        /// When true, and no positive manual ticket is given, a second part of 20 more questions is
        /// loaded, making 40 in all.
        /// </summary>
        bool newOrderMode;              //Формирование 1-й и 2-й части
        public List<Paragraph> listAnswersMSK;

        /// <summary>
        /// Read when a Task is constructed; a missing TaskDB entry makes construction throw.
        /// </summary>
        string connStrTaskDB = System.Configuration.ConfigurationManager.ConnectionStrings["TaskDB"].ConnectionString;

        public List<Hashtable> ListTasks
        {
            get { return listTasks; }
        }
        public bool NewOrderMode
        {
            set { newOrderMode = value; }
            get { return newOrderMode; }
        }

        public Task(int manualTicket)
        {
            this.manualTicket = manualTicket;
        }

        //Инициализация списка заданий
        public void InitAll(Categor categor)
        {
            listTasks = FillTasks(categor);
            if (listTasks == null) //Ошибка БД или нет задания билета - см. FillTasks
                throw new InvalidOperationException("Задания экзамена не загружены из БД");
            idTasks = new List<int>();
            
            int length = listTasks.Count;
            for (int j = 0; j < length; j++)
            {
                Hashtable rec = listTasks[j];
                int id_task = (int)rec["ID_TASK"];
                
                //Дешифровка графики
                if (!Convert.IsDBNull(rec["IMAGE"]))
                {
                    // XOR with the low byte of ID_TASK restores the first ten bytes; for example,
                    // ID 300 gives key 44. The array in the Hashtable is changed in place, and XOR
                    // undoes itself, so running this twice on the same array scrambles it again.
                    // Images shorter than ten bytes throw here.
                    byte[] blob_image2 = (byte[])rec["IMAGE"];
                    byte key = (byte)id_task;
                    for (int i = 0; i < 10; i++)
                        blob_image2[i] ^= key;
                }
                idTasks.Add(id_task);
            }
        }

        //Дополнительные задания
        public int MoreTasks(int[] errors)
        {
            List<int> tempIdTasks = new List<int>();
            List<Hashtable> tempListTasks = new List<Hashtable>();
            
            // Questions past the first 20 form blocks of five, and i / 5 - errors.Length maps them
            // to errors slots. With 40 tasks, errors must have 4 entries: i = 20 gives 4 - 4 =
            // slot 0, and i = 39 gives slot 3.
            int counter = 5;
            int firstSize = 20;
            int allSize = listTasks.Count;
            for (int i = firstSize; i < allSize; i++)
            {
                int index = i / counter - errors.Length;
                // A nonzero slot keeps the whole block; for example, errors {0,2,0,1} keeps
                // questions 26 to 30 and 36 to 40, and the method returns 10.
                if (errors[index] != 0)
                {
                    tempListTasks.Add(listTasks[i]);
                    tempIdTasks.Add(idTasks[i]);
                }
            }
            // Removes exactly 20 entries from index 20, so the lists must hold 40 before the call;
            // the kept questions are then appended in their original order.
            idTasks.RemoveRange(firstSize, 20);
            listTasks.RemoveRange(firstSize, 20);
            idTasks.AddRange(tempIdTasks);
            listTasks.AddRange(tempListTasks);
            return tempIdTasks.Count;
        }

        //Заполнить Hashtable из БД
        List<Hashtable> FillTasks(Categor categor)
        {
            // Each entry is 'ticket_question', and the loop runs one query per entry, reusing the
            // two positional OLE DB parameters.
            List<string> numbersIn = NumericGenCrypto(newOrderMode);

            //Выбор экземпляров по запросу
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(connStrTaskDB);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
            cmd.Connection = conn;
            cmd.CommandText = "SELECT * FROM task WHERE card = ? AND numbers_in_card = ?";
            cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter());
            cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter());

            int card = 0;
            int number = 0;
            List<Hashtable> resultLST = new List<Hashtable>();
            try
            {
                //Отбор записей из БД
                for (int i = 0; i < numbersIn.Count; i++)
                {
                    string[] cardNumber = numbersIn[i].Split('_');

                    card = int.Parse(cardNumber[0]);
                    number = int.Parse(cardNumber[1]);
                    cmd.Parameters[0].Value = card;
                    cmd.Parameters[1].Value = number;

                    conn.Open();
                    System.Data.OleDb.OleDbDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    List<System.Data.Common.DbDataRecord> list = new List<System.Data.Common.DbDataRecord>();
                    foreach (System.Data.Common.DbDataRecord dbdatarec in reader)
                        list.Add(dbdatarec);
                    int countLST = list.Count;

                    // A pair must match one row, or two rows that differ by task_type; no rows or
                    // more than two make the whole load return null.
                    if (countLST <= 0 || countLST > 2) //Ошибка - нет или дублируется 'карта_№_задания'
                        return null;

                    System.Data.Common.DbDataRecord task;
                    if (countLST == 1) //Единственное задание
                    {
                        task = list[0];
                    }
                    else //Выбор задания по экзамену
                    {
                        // Picks the row whose upper-cased, trimmed task_type equals the trimmed
                        // enum name of categor. If neither matches, Find returns null and reading
                        // FieldCount throws, which the catch turns into a null result.
                        task = list.Find((lst) => { return lst["task_type"].ToString().ToUpper().Trim() == Enum.GetName(typeof(Categor), categor).Trim();});
                    }

                    //Запись в Hashtable
                    countLST = task.FieldCount;
                    Hashtable rec = new Hashtable();
                    for (int j = 0; j < countLST; j++)
                    {
                        // Hashtable.Add throws on a repeated key, so two columns that differ only
                        // by case also end the load with null.
                        rec.Add(task.GetName(j).ToUpper(), task.GetValue(j));
                    }
                    resultLST.Add(rec);
                }
            }
            catch
            {
                // Any failure (a bad pair string, a database error or an unmatched row) yields
                // null, which InitAll reports as an exception.
                resultLST = null;
            }
            finally
            {
                conn.Close();
            }
            return resultLST;
        }
        
        //Генерация числа
        List<string> NumericGenCrypto(bool newOrderMode)
        {
            int maxCount = 40;      //Число всех заданий в билете
            int length = 20;        //Число заданий для экзамена
            int counter = 5;        //Количество заданий на один блок
            // maxCount must stay at least 2, otherwise the loop that makes x2 differ from x could
            // never end.
            if (manualTicket < 0)
                maxCount = 3;

            List<string> ut = new List<string>(length);
            List<string> ticketList2 = new List<string>(length);

            System.Security.Cryptography.RNGCryptoServiceProvider rand = new System.Security.Cryptography.RNGCryptoServiceProvider();
            byte[] number = new byte[4];

            int x = 0, x2 = 0;
            for (int i = 0; i < length; i++)
            {
                if (manualTicket > 0)    //Ручное назначение номера
                {
                    x = manualTicket;
                }
                else //Назначение номера с ГСЧ
                {
                    // New tickets are drawn only at the start of each block of five, so questions
                    // 1 to 5, 6 to 10 and so on share a ticket.
                    if ((i % counter) == 0)
                    {
                        rand.GetBytes(number);
                        // Maps a random int into 1..maxCount: the remainder lies in
                        // -(maxCount-1)..maxCount-1, Abs folds it to 0..maxCount-1, and 0 becomes
                        // maxCount. With 40, -83 gives 3 and 80 gives 40.
                        x = Math.Abs(BitConverter.ToInt32(number, 0) % maxCount);
                        x = (x == 0) ? maxCount : x;

                        do
                        {
                            rand.GetBytes(number);
                            x2 = Math.Abs(BitConverter.ToInt32(number, 0) % maxCount);
                            x2 = (x2 == 0) ? maxCount : x2;
                        }
                        while (x == x2);
                    }
                }
                // Question numbers always run 1 to 20; with a positive manual ticket, x2 stays 0
                // and the second list is not used.
                string str = x.ToString() + "_" + (i + 1).ToString();
                ut.Add(str);
                str = x2.ToString() + "_" + (i + 1).ToString();
                ticketList2.Add(str);
            }

            //Формирование 1-й и 2-й части
            if (newOrderMode && manualTicket <= 0)
                ut.AddRange(ticketList2);
            // The result has 20 entries, or 40 when the second part is added, each second-part
            // block using a ticket different from the matching first-part block.
            return ut;
        }

        //Вывод задания
        public Hashtable GetTask(int index)
        {
            //Чтение одного задания
            if (listTasks[index] == null)
            {
                //Чтение записи из БД
                System.Data.Common.DbDataRecord record = GetRecordTask(index);

                //Запись в Hashtable
                int count = record.FieldCount;
                // The row, fetched by passing the list index as id_task, is copied column by
                // column under upper-cased names, matching the FillTasks layout.
                Hashtable rec = new Hashtable();
                for (int i = 0; i < count; i++)
                    rec.Add(record.GetName(i).ToUpper(), record.GetValue(i));

                // The loaded row is cached in the slot, so later calls return it without another
                // query.
                listTasks[index] = rec;

                //Дешифровка графики
                if (!Convert.IsDBNull(record["IMAGE"]))
                {
                    // Same ten-byte XOR with the low byte of ID_TASK as in InitAll.
                    byte[] blob_image = (byte[])record["IMAGE"];
                    int key = (int)record["ID_TASK"];
                    byte key2 = (byte)key;
                    for (int i = 0; i < 10; i++)
                        blob_image[i] ^= key2;
                }
            }
            return listTasks[index];
        }
        //Чтение записи из БД
        System.Data.Common.DbDataRecord GetRecordTask(int id_task)
        {
            // Returns the last row the query yields, or null when there is none or the read fails.
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(connStrTaskDB);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
            cmd.Connection = conn;
            cmd.CommandText = "SELECT * FROM task WHERE id_task = ?";
            cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter());
            cmd.Parameters[0].Value = id_task;

            System.Data.Common.DbDataRecord record = null;
            try
            {
                conn.Open();
                System.Data.OleDb.OleDbDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                foreach (System.Data.Common.DbDataRecord rec in reader)
                    record = rec;
            }
            catch
            {
                record = null;
            }
            finally
            {
                conn.Close();
            }
            return record;
        }

        /// <summary>
        /// Bold centred question text, then a numbered list of up to five answers. DBNull converts
        /// to an empty string, so the list ends at the first empty or null answer column.
        /// </summary>
        public FlowDocument GetText(int index)
        {
            Hashtable table = GetTask(index);
            FlowDocument fd = new FlowDocument();

            Paragraph p1 = new Paragraph();
            p1.TextAlignment = TextAlignment.Center;
            Run r1 = new Run(table["TEXT"].ToString());
            Bold b1 = new Bold(r1);
            p1.Inlines.Add(b1);
            fd.Blocks.Add(p1);

            List list = new List();
            list.MarkerStyle = TextMarkerStyle.Decimal;
            int answerNumber = 0;
            while (answerNumber < 5)
            {
                string answer = string.Format("ANSWER{0}", ++answerNumber);
                string answerValue = table[answer].ToString().Trim();
                if (answerValue == string.Empty)
                    break;
                list.ListItems.Add(new ListItem(new Paragraph(new Run(answerValue))));
            }
            fd.Blocks.Add(list);

            return fd;
        }
        public FlowDocument GetText(int index, int answer)
        {
            Hashtable table = GetTask(index);
            FlowDocument fd = new FlowDocument();

            Paragraph p1 = new Paragraph();
            p1.TextAlignment = TextAlignment.Center;
            Run r1 = new Run(table["TEXT"].ToString());
            Bold b1 = new Bold(r1);
            p1.Inlines.Add(b1);
            fd.Blocks.Add(p1);

            List list = new List();
            list.MarkerStyle = TextMarkerStyle.Decimal;
            int answerNumber = 0;
            while (answerNumber < 5)
            {
                string str = string.Format("ANSWER{0}", ++answerNumber);
                string answerValue = table[str].ToString().Trim();
                if (answerValue == string.Empty)
                    break;

                r1 = new Run(answerValue);

                //Выделение цветом
                if (answerNumber == int.Parse(table["RIGHT"].ToString()))
                    r1.Foreground = Brushes.Green;
                else
                    r1.Foreground = Brushes.Red;

                // answer 0 means no choice was made, so nothing is underlined.
                if (answer != 0 && answerNumber == answer)
                    r1.TextDecorations = TextDecorations.Underline;

                list.ListItems.Add(new ListItem(new Paragraph(r1)));
            }
            fd.Blocks.Add(list);

            return fd;
        }
        /// <summary>
        /// One left-aligned paragraph: a red underlined label, the COMMENT text, a blank line, then
        /// the right answer number in green.
        /// </summary>
        public FlowDocument GetComment(int index)
        {
            Hashtable table = GetTask(index);
            FlowDocument fd = new FlowDocument();

            Paragraph p1 = new Paragraph();
            p1.TextAlignment = TextAlignment.Left;
            Run r1 = new Run("Справка:");
            r1.TextDecorations = TextDecorations.Underline;
            Bold b1 = new Bold(r1);
            b1.Foreground = Brushes.Red;
            p1.Inlines.Add(b1);
            p1.Inlines.Add("  " + table["COMMENT"].ToString());
            p1.Inlines.Add(new LineBreak());
            p1.Inlines.Add(new LineBreak());

            r1 = new Run("Правильный ответ: " + table["RIGHT"].ToString());
            b1 = new Bold(r1);
            b1.Foreground = Brushes.Green;
            p1.Inlines.Add(b1);
            fd.Blocks.Add(p1);

            return fd;
        }
        /// <summary>
        /// Null when the IMAGE column is DBNull; otherwise the stored bytes, already XOR-restored
        /// by InitAll or GetTask, are decoded as the bitmap stream.
        /// </summary>
        public BitmapImage GetImage(int index)
        {
            Hashtable table = GetTask(index);
            if (Convert.IsDBNull(table["IMAGE"]))
                return null;

            byte[] blob_image = (byte[])table["IMAGE"];
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(blob_image);
            bitmap.EndInit();
            return bitmap;
        }
        /// <summary>
        /// Only the question text, centred and bold; the answers come from GetTextAnswerMSK.
        /// </summary>
        public FlowDocument GetTextQueryMSK(Hashtable record)
        {
            FlowDocument fd = new FlowDocument();

            Paragraph p1 = new Paragraph();
            p1.TextAlignment = TextAlignment.Center;
            Run r1 = new Run(record["TEXT"].ToString());
            Bold b1 = new Bold(r1);
            p1.Inlines.Add(b1);
            fd.Blocks.Add(p1);

            return fd;
        }
        public int AnswerThicknessHeight { get; set; }
        /// <summary>
        /// Each call replaces listAnswersMSK with this document's answer paragraphs; each answer
        /// gets 30 units of bottom padding and a one-unit underline.
        /// </summary>
        public FlowDocument GetTextAnswerMSK(Hashtable record, bool viewErrorFlag)
        {
            FlowDocument fd = new FlowDocument();
            List list = new List();
            listAnswersMSK = new List<Paragraph>();
            list.MarkerStyle = TextMarkerStyle.Decimal;
            // At least ANSWER1 must be non-empty: the first-answer highlight and the
            // last-underline removal below both index listAnswersMSK and throw on an empty list.
            int index = 0;
            AnswerThicknessHeight = 30;

            while (index < 5)
            {
                string str = string.Format("ANSWER{0}", ++index);
                string answerValue = record[str].ToString().Trim();
                if (answerValue == string.Empty)
                    break;

                Paragraph paragraph = new Paragraph(new Run(answerValue));
                paragraph.Padding = new Thickness(0, 0, 0, AnswerThicknessHeight);
                paragraph.BorderBrush = Brushes.Black;
                paragraph.BorderThickness = new Thickness(0, 0, 0, 1);

                //Раскраска курсора состояния
                if (!viewErrorFlag)
                {
                    // The selected answer is the one whose Background is the shared
                    // Brushes.Aquamarine instance; hovering changes only unselected paragraphs.
                    paragraph.MouseEnter += (sender, e) =>
                        {
                            if (((Paragraph)sender).Background != Brushes.Aquamarine)
                                ((Paragraph)sender).Background = Brushes.LightGray;
                        };
                    paragraph.MouseLeave += (sender, e) =>
                        {
                            if (((Paragraph)sender).Background != Brushes.Aquamarine)
                                ((Paragraph)sender).Background = Brushes.White;
                        };
                    paragraph.MouseDown += (sender, e) =>
                        {
                            // Reads the listAnswersMSK field at click time, so it clears the
                            // paragraphs of the most recent GetTextAnswerMSK call.
                            foreach (Paragraph p in listAnswersMSK)
                                p.Background = Brushes.White;
                            ((Paragraph)sender).Background = Brushes.Aquamarine;
                        };
                }

                list.ListItems.Add(new ListItem(paragraph));
                listAnswersMSK.Add(paragraph);
            }
            
            //Первоначальная отметка первого ответа
            if (!viewErrorFlag)
                listAnswersMSK[0].Background = Brushes.Aquamarine;

            //Убираем линию под последним ответом
            listAnswersMSK[listAnswersMSK.Count - 1].BorderThickness = new Thickness(0);

            fd.Blocks.Add(list);
            return fd;
        }
        /// <summary>
        /// Comment text only, centred, with no label or right answer.
        /// </summary>
        public FlowDocument GetCommentMSK(Hashtable record)
        {
            FlowDocument fd = new FlowDocument();
            string commentValue = record["COMMENT"].ToString();
            Paragraph paragraph = new Paragraph(new Run(commentValue));
            paragraph.TextAlignment = TextAlignment.Center;
            fd.Blocks.Add(paragraph);
            return fd;
        }
        /// <summary>
        /// Decodes the record's bytes as they are, without the ten-byte XOR that InitAll and
        /// GetTask apply.
        /// </summary>
        public BitmapImage GetImageMSK(Hashtable record)
        {
            if (Convert.IsDBNull(record["IMAGE"]))
                return null;

            byte[] blobImage = (byte[])record["IMAGE"];
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(blobImage);
            bitmap.EndInit();
            return bitmap;
        }
    }
}
