using System;
using System.Windows;

using WinForms = System.Windows.Forms;

namespace ExamBook
{
    /// <summary>
    /// Правила дорожного движения (Data\PDD\PDD.htm); ссылка раздела открывает пример задачи
    /// </summary>
    public partial class WindowPDD : Window
    {
        private WinForms.WebBrowser browse;     // браузер разделов ПДД
        private WindowPddMachine pddMachine;    // одно окно примеров на все ссылки

        public WindowPDD()
        {
            InitializeComponent();

            browse = new WinForms.WebBrowser();
            browse.Dock = WinForms.DockStyle.Fill;
            hostBrowser.Child = browse;
            browse.Navigating += Browse_Navigating;

            string url = System.IO.Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                @"Data\PDD\PDD.htm");
            browse.Navigate(new Uri(url));
        }

        /// <summary>
        /// Ссылка на пример вида "7_13.task" (билет, вопрос) или "7_13d.task" (вопрос CD)
        /// отменяется здесь и показывается в окне примера.
        /// </summary>
        private void Browse_Navigating(object sender, WinForms.WebBrowserNavigatingEventArgs e)
        {
            if (!e.Url.AbsolutePath.EndsWith(".task", StringComparison.OrdinalIgnoreCase))
                return;
            e.Cancel = true;

            string name = System.IO.Path.GetFileNameWithoutExtension(e.Url.AbsolutePath);
            bool dFlag = name.EndsWith("d");
            string[] numbers = name.TrimEnd('d').Split('_');
            ShowExample(int.Parse(numbers[0]), int.Parse(numbers[1]), dFlag);
        }

        private void ShowExample(int numTicket, int numQuery, bool dFlag)
        {
            if (pddMachine == null)
            {
                pddMachine = new WindowPddMachine();
                pddMachine.Owner = this;
                pddMachine.Closed += (s, e) => pddMachine = null;
                // Execute подгоняет шрифт, поэтому первый пример выводится после загрузки окна
                pddMachine.Loaded += (s, e) => pddMachine.Execute(numTicket, numQuery, dFlag);
                pddMachine.Show();
                return;
            }
            // Окно примера скрывается щелчком, а не закрывается: показываем его снова
            pddMachine.Show();
            pddMachine.Activate();
            pddMachine.Execute(numTicket, numQuery, dFlag);
        }
    }
}
