namespace ExamBook.Code
{
    using System.Windows.Forms;

    /// <summary>
    /// Запрос пароля на смену обложки
    /// </summary>
    public partial class FormPasswordLogotype : Form
    {
        public FormPasswordLogotype()
        {
            InitializeComponent();
        }
    }
}
