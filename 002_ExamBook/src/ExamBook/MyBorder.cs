/*
 * Extends the WPF Border with storage-only properties for one answer cell: horizontal and vertical
 * indexes, a colour, the right and user answers, ticket and question numbers, and links to a
 * related label, rich text box and border.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ExamBook
{
    //Класс образца Border, но с дополнительными полями
    public class MyBorder : Border
    {
        public int IndexHorizontal { get; set; }
        public int IndexVertical { get; set; }
        
        /// <summary>
        /// Starts true, so a new cell accepts an answer until Active is set false.
        /// </summary>
        bool active = true; //Доступность для ответа
        public bool Active
        {
            set
            {
                active = value;
            }
            get
            {
                return active;
            }
        }

        public SolidColorBrush BorderColor { get; set; }
        public int RightAnswer { get; set; }
        public int UserAnswer { get; set; }
        public int NumTicket { get; set; }
        public int NumQuery { get; set; }
        public Label ResultLabel { get; set; }
        public RichTextBox QueryRTB { get; set; }
        public Border BorderProgress { get; set; }
    }
}
