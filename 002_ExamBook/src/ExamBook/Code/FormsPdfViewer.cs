namespace ExamBook.Code
{
    using System.Windows.Forms;

    /// <summary>
    /// Просмотр отчета PDF во встроенном браузере
    /// </summary>
    public partial class FormsPdfViewer : Form
    {
        /// <summary>
        /// Файл отчета, который показывает окно
        /// </summary>
        public string FileName { get; set; }

        public FormsPdfViewer()
        {
            InitializeComponent();
        }
    }
}
