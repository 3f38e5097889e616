namespace ExamBook.Code
{
    using System;
    using System.Windows.Forms;
    using ExamBook.Properties;

    /// <summary>
    /// Настройки отчета: заголовок (ФИО, автошкола, группа, E-mail), цвет и границы оценок
    /// </summary>
    public partial class FormSettingsReport : Form
    {
        private Settings settings = new Settings();

        public FormSettingsReport()
        {
            InitializeComponent();

            txtFamily.Text = settings.family;
            txtName.Text = settings.name;
            txtPatronymic.Text = settings.patronymic;
            txtSchoolName.Text = settings.schoolName;
            txtGroupNumber.Text = settings.groupNumber;
            txtEmailIn.Text = settings.emailIn;
            chkIsColor.Checked = settings.isColor;
            numLimitLower.Value = settings.limitLower;
            numLimitMiddle.Value = settings.limitMiddle;
        }

        /// <summary>
        /// Сохранить настройки
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            settings.family = txtFamily.Text.Trim();
            settings.name = txtName.Text.Trim();
            settings.patronymic = txtPatronymic.Text.Trim();
            settings.schoolName = txtSchoolName.Text.Trim();
            settings.groupNumber = txtGroupNumber.Text.Trim();
            settings.emailIn = txtEmailIn.Text.Trim();
            settings.isColor = chkIsColor.Checked;
            settings.limitLower = (int)numLimitLower.Value;
            settings.limitMiddle = (int)numLimitMiddle.Value;
            settings.Save();
        }
    }
}
