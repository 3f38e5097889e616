/*
 * Shows one exam task from the task table: the question text in bold, numbered answers and an
 * optional image. The constructor reveals a protection layer when neither the key file nor the
 * registry MAC hash matches. Execute loads the record, decodes the image, builds the document and
 * binary-searches the font size so the text fits, then sets the title. Execute relies on
 * maxFontSize and baseTitle, which are captured in Window_Loaded. A left click hides the window. A
 * right click toggles highlighting of the correct answer and rebuilds the document from the last
 * record.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Configuration;
using System.Windows.Input;

namespace ExamBook
{
    /// <summary>
    /// Interaction logic for WindowPddMachine.xaml
    /// </summary>
    public partial class WindowPddMachine : Window
    {
        #region Constructor

        public WindowPddMachine()
        {
            InitializeComponent();
            UserSettings settins = new UserSettings();
            Greca greca = new Greca(settins.IdAnchor);

            if (!greca.CheckKeyFile())
            {
                // The registry is consulted only after the key file check fails.
                if (Greca.LoadRegedit()["Greca"].Trim() != Code.Computing.GetHashMacAddress().Trim())
                    LayerProtection.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region Functions

        public void Execute(int numTicket, int numQuery, bool dFlag)
        {
            DbDataRecord rec = this.GetRecordTask(numTicket, numQuery, dFlag);

            // The record is kept so a right click can rebuild the text without another query.
            this.recordLast = rec;

            this.image.Source = this.GetImage(rec);

            this.stateDocument = StateDocument.Text;
            // Starting from the largest size lets CorrectFontSize shrink only when needed.
            this.rtb.FontSize = this.maxFontSize;
            this.rtb.Document = this.GetText(rec);

            CorrectFontSize(this.rtb);

            // The d suffix marks the 'CD' variant, so ticket 3, question 5 with the flag gives
            // "Пример 3_5d".
            this.Title = string.Format("Пример {0}_{1}. {2}", 
                                     numTicket, 
                                     numQuery.ToString() + (dFlag ? "d" : string.Empty),
                                     this.baseTitle);
        }

        #region private

        private DbDataRecord GetRecordTask(int numTicket, int numQuery, bool dFlag)
        {
            OleDbConnection conn = new OleDbConnection(this.connStrTaskDB);
            OleDbCommand comm = new OleDbCommand();
            comm.Connection = conn;
            
            // dFlag chooses between rows with task_type 'CD' and all other rows for the same card
            // and question number.
            if(dFlag)
                comm.CommandText = @"SELECT * FROM task WHERE card = ? AND " +
                                   "numbers_in_card = ? AND task_type = 'CD'";
            else
                comm.CommandText = @"SELECT * FROM task WHERE card = ? AND " +
                                   "numbers_in_card = ? AND task_type <> 'CD'";

            comm.Parameters.Add(new OleDbParameter());
            comm.Parameters.Add(new OleDbParameter());

            // OleDb binds parameters by position, so card must come before numbers_in_card.
            comm.Parameters[0].Value = numTicket;
            comm.Parameters[1].Value = numQuery;

            DbDataRecord rec = null;
            try
            {
                conn.Open();
                OleDbDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                foreach (DbDataRecord item in reader)
                {
                    // The last matching row wins. Unlike GetRecordAnchor, query errors propagate
                    // to the caller.
                    rec = item;
                }
            }
            finally { conn.Close(); }
            
            return rec;
        }

        private BitmapImage GetImage(DbDataRecord record)
        {
            if (!DBNull.Value.Equals(record["image"]))
            {
                byte[] da = (byte[])record["image"];
                // The cast keeps only the low 8 bits of id_task. An id of 300 gives 44.
                byte s = (byte)int.Parse(record["id_task"].ToString());
                int i;
                // XOR with that byte undoes the same transform on the first ten bytes, since XOR
                // is its own inverse. The blob must be at least 10 bytes long, and the record's
                // array is changed in place.
                for (i = 0; i < 10; i++)
                    da[i] ^= s;

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = new MemoryStream(da);
                bi.EndInit();

                return bi;
            }

            return null;
        }

        private FlowDocument GetText(DbDataRecord record)
        {
            FlowDocument doc = new FlowDocument();
            
            Paragraph par = new Paragraph();
            par.TextAlignment = TextAlignment.Center;

            Run run = new Run(record["text"].ToString());
            Bold bp = new Bold(run);
            par.Inlines.Add(bp);
            doc.Blocks.Add(par);

            System.Windows.Documents.List list = new System.Windows.Documents.List();
            list.MarkerStyle = TextMarkerStyle.Decimal;

            // The ++i inside the format call makes i run 1 to 5, naming fields answer1 to answer5.
            for (int i = 0; i < 5;)
            {
                string fieldName = string.Format("answer{0}", ++i);
                string answerText = record[fieldName].ToString().Trim();

                // The first empty answer ends the list, so later answers are never shown.
                if (answerText == string.Empty) break;

                run = new Run(answerText);
                par = new Paragraph(run);

                // The "right" column is a 1-based answer number. Highlighting applies only in
                // TextUnderline state.
                if (i == int.Parse(record["right"].ToString()) && this.stateDocument == StateDocument.TextUnderline)
                {
                    run.TextDecorations = TextDecorations.Underline;
                    run.Foreground = Brushes.Green;
                }

                list.ListItems.Add(new ListItem(par));
            }

            doc.Blocks.Add(list);

            return doc;
        }

        private void CorrectFontSize(RichTextBox rtb)
        {
            this.Refresh(rtb);

            // If the text already fits at the current size, no search is done.
            if (rtb.ExtentHeight <= rtb.ViewportHeight)
                return;

            int val = 0;
            int min = this.minFontSize;
            int max = this.maxFontSize;

            do
            {
                // With min 6 and max 30, the search tries 18 (fits), 24 (overflows), 21 (fits) and
                // 22 (overflows), then stops and applies 21.
                val = (min + max) / 2;
                rtb.FontSize = val;
                this.Refresh(rtb);
                if (rtb.ExtentHeight > rtb.ViewportHeight)
                    max = val;
                else
                    min = val;
            }
            while (Math.Abs(min - max) > 1);

            // min is the largest tried size that fit. If nothing fit, it stays at minFontSize even
            // though the text overflows.
            rtb.FontSize = min;
        }

        private void Refresh(FrameworkElement elem)
        {
            elem.Opacity = 0;
            // Invoking a no-op at ApplicationIdle blocks until pending layout has run, so
            // ExtentHeight reflects the new font size. Opacity 0 keeps the intermediate sizes from
            // being seen.
            this.Dispatcher.Invoke(
               new System.Windows.Threading.DispatcherOperationCallback(
                   (object par) => { return elem; }),
               System.Windows.Threading.DispatcherPriority.ApplicationIdle, Visibility.Visible);

            elem.Opacity = 1;
        }
        #endregion
        #endregion

        #region Events 
        private void HideWindow(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.stateDocument = StateDocument.Text;
                // The window is hidden rather than closed, so the same instance can be reused for
                // the next task, and the highlight is reset.
                this.Hide();
                return;
            }
            else if(e.ChangedButton == MouseButton.Right)
            {
                if (this.stateDocument != StateDocument.TextUnderline)
                    this.stateDocument = StateDocument.TextUnderline;
                else
                    this.stateDocument = StateDocument.Text;

                // The rebuilt document keeps the current font size. CorrectFontSize is not rerun.
                this.rtb.Document = this.GetText(this.recordLast);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The size set in XAML becomes the upper bound for fitting text.
            this.maxFontSize = (int)this.rtb.FontSize;
            this.baseTitle = this.Title;

            Code.WindowStyler.DisableMaximize(this);
            Code.WindowStyler.DisableMinimize(this);
        }

        #endregion

        /// <summary>
        /// This is the lower bound of the font size search.
        /// </summary>
        int minFontSize = 6;

        int maxFontSize;

        string baseTitle = "";

        StateDocument stateDocument = StateDocument.Text;

        private string connStrTaskDB = ConfigurationManager.ConnectionStrings["TaskDB"].ConnectionString;

        private DbDataRecord recordLast;
    }
}
