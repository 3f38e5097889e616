using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Data.OleDb;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Security.Principal;
using System.Windows.Markup;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Printing;
using ExamBook.Code;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ListView = System.Windows.Controls.ListView;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using TextBox = System.Windows.Controls.TextBox;
using System.Net.NetworkInformation;
using System.Net;


namespace ExamBook
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private_Members_Of_MainWindow

        /// <summary>
        /// Per-user settings used here for the activation anchor, the count of wrong activation
        /// keys, the cover picture file name and the cover password; every change is written with
        /// settings.Save().
        /// </summary>
        UserSettings settings = new UserSettings();
        /// <summary>
        /// Report settings; limitLower and limitMiddle are the percentage thresholds that
        /// ShowResult uses to colour the score banner red, yellow or green.
        /// </summary>
        ExamBook.Properties.Settings reportSettings = new Properties.Settings();
        /// <summary>
        /// Upper bound for the font-fitting search, taken from rtb's font size when the window
        /// loads and restored before each new question or explanation is shown.
        /// </summary>
        int maxFontSize;
        /// <summary>
        /// Lower bound for the font-fitting search; CorrectFontSize never goes below it, even when
        /// the text still overflows at this size.
        /// </summary>
        int minFontSize = 6;
        /// <summary>
        /// Set once in the constructor from the Windows Administrator role; Registration refuses to
        /// register without it.
        /// </summary>
        bool isAdmin;
        ResultDB resultDB = new ResultDB();
        /// <summary>
        /// Number of wrong activation keys tolerated: once settings.CountStarting exceeds it,
        /// Registration stops the program before the key dialog.
        /// </summary>
        private const int maxStarting = 7;
        /// <summary>
        /// Which view of the current question rtb shows. The mouse and Enter handlers step through
        /// it, and GetText reads it to decide whether to underline the right answer, so it must be
        /// set before GetText is called.
        /// </summary>
        StateDocument stateDocument;

        /// <summary>
        /// Enum name of the selected category item (AB, CD, All or OnlyCD); it starts empty so the
        /// first selection made during loading is not treated as a change of category.
        /// </summary>
        string categoryName = "";
        /// <summary>
        /// Number parsed from the checked sort menu header; it is saved with each attempt and later
        /// used as a 1-based index into MenuSort.Items to restore the sort when history is
        /// replayed.
        /// </summary>
        int numSort;
        /// <summary>
        /// Maps theme numbers as strings, "1" to "30", to theme titles; ShowListThemes relies on
        /// the keys being consecutive.
        /// </summary>
        Hashtable headers = new Hashtable();
        /// <summary>
        /// Read once when the window is constructed and used by both GetRecordTask and GetAllTask.
        /// </summary>
        private string connStrTaskDB =
                    ConfigurationManager.ConnectionStrings["TaskDB"].ConnectionString;

        /// <summary>
        /// Cache of every question row with only the columns GetAllTask selects; filled on the
        /// first FillTasks call and read again only while it is empty.
        /// </summary>
        DbDataRecord[] records;
        /// <summary>
        /// Filtered and sorted view of records; position k corresponds to row k of listTask, which
        /// is how every selection handler finds the id_task of the selected row.
        /// </summary>
        DbDataRecord[] subRecords;
        /// <summary>
        /// Selected theme number as a string; "0" means all themes, skips the theme filter and
        /// selects the horizontal pin picture in restoreTasks.
        /// </summary>
        string numTheme = "0";
        /// <summary>
        /// Attempt object for the question currently shown. GetText replaces it on each call, the
        /// test-mode keyboard and mouse handlers use its Answers, and SpaceAnswer stores it in
        /// listTaskAttribute.
        /// </summary>
        TaskAttribute taskAttribute;
        /// <summary>
        /// Attempts of the current test, or of a replayed history entry, in the order they were
        /// made; a non-history FillTasks clears it.
        /// </summary>
        List<TaskAttribute> listTaskAttribute = new List<TaskAttribute>();
        /// <summary>
        /// When false, listTask_SelectionChanged ignores selection changes; FillTasks and
        /// ShowResult clear it while they rebuild or recolour the list and set it again when they
        /// finish.
        /// </summary>
        bool changedFlag = true;
        /// <summary>
        /// Cleared by FillTasks when it refuses to fill the list, so that ExamThemeStart switches
        /// the test toggle back off; ExamThemeStart then resets it to true.
        /// </summary>
        bool fillThemeFlag = true;

        #endregion


        #region Конструкторы и загрузка главного окна

        /// <summary>
        /// Registers this window as the application's main window and records whether the process
        /// runs with the Administrator role, which Registration needs before it writes any
        /// registration data.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Application.Current.MainWindow = this;
            isAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Activation runs only after the content is first rendered, so its dialogs appear over a
        /// visible window. When it fails, LayerProtection is made visible (Registration may also
        /// have closed the window) and no version check is started.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            if (!Registration())
            {
                LayerProtection.Visibility = Visibility.Visible;
                return;
            }

            // Показать информацию об обновлении программы
            Thread thread = new Thread(delegate()
            {
                // The worker thread only hands CheckVersion back to the UI thread through
                // Dispatcher.Invoke, so the check itself runs on the UI thread when the dispatcher
                // reaches it.
                Dispatcher.Invoke((Action)delegate()
                {
                    Computing.CheckVersion();
                }, null);    
            });
            thread.Start();
        }

        /// <summary>
        /// Returns true when the program is already registered or a key is accepted now, and false
        /// when the user cancels, saving fails or the key is wrong. An existing registration is
        /// recognised either by Greca's key file check or by the registry value named Greca
        /// matching the hash of the MAC address, both compared after trimming.
        /// </summary>
        private bool Registration()
        {
            Greca crypto = new Greca(settings.IdAnchor);
            if (crypto.CheckKeyFile() ||
                Greca.LoadRegedit()["Greca"].Trim() == Computing.GetHashMacAddress().Trim())
            {
                return true;
            }
            string msg = "Требуется запуск с полномочиями администратора !!!\n" +
                "Такая мера необходима для сохранения регистрации.\n" +
                "Для этого щелкните правой кнопкой мыши по ярлыку\n" +
                "программы ExamBook на рабочем столе и выполните\n" +
                "команду меню \"Запуск от имени администратора\" или\n" +
                "обратитесь за помощью к Администратору системы.\n" +
                "После регистрации можно будет запускать обычно.";
            string caption = "Контроль учетных записей пользователей";

            string errorMsg;
            // Lockout: CountStarting grows by one per wrong key, so with maxStarting 7 the program
            // refuses to start after the eighth wrong key. This path and the non-admin path both
            // return before the key dialog is shown.
            if (settings.CountStarting > maxStarting)
            {
                errorMsg = String.Format("{0}\n{1}\n{2}\n{3}\n{4}",
                    "Все попытки регистрации были исчерпаны !!!",
                    "Установлен факт подбора КЛЮЧА АКТИВАЦИИ.",
                    "Работа данной программы на этом компьютере",
                    "временно отключена. Для справки звоните в",
                    "Красноярск 10-00 до 22-00 по т. 80000000000");
                MessageBox.Show(errorMsg, "Подбор КЛЮЧА АКТИВАЦИИ",
                    MessageBoxButton.OK, MessageBoxImage.Stop);
                this.Close();
                return false;
            }
            // Registering writes to the registry and creates a key file, so without admin rights
            // the window closes before the key dialog.
            if (!isAdmin)
            {
                MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                this.Close();
                return false;
            }
            // Keeps the saved anchor equal to the one Greca reports, so a later Greca built from
            // settings.IdAnchor, as in GetAllTask, uses the same value; if saving fails,
            // registration stops here.
            if (!String.Equals(settings.IdAnchor, crypto.IdAnchor))
            {
                settings.IdAnchor = crypto.IdAnchor;
                try
                {
                    settings.Save();
                }
                catch
                {
                    MessageBox.Show("Не могу сохранить файл App.settings",
                        "Ошибка записи", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return false;
                }
            }
            // The registration number is handed to the form in its Load event, after the form's
            // controls exist.
            FormSend frmSend = new FormSend();
            frmSend.Load += delegate(object sender, EventArgs e)
            {
                frmSend.RegNumber = crypto.Send;    
            };
            System.Windows.Forms.DialogResult res = frmSend.ShowDialog();
            // The dialog counts as cancelled when it returned Cancel or the key box is blank,
            // unless the form set its Tag to "yes", which lets registration continue without a
            // valid key.
            if ((res == System.Windows.Forms.DialogResult.Cancel ||
                String.IsNullOrEmpty(frmSend.txtKeyDisk.Text.Trim())) &&
                frmSend.Tag.ToString() != "yes")
            {
                return false;
            }
            string registerKey = frmSend.txtKeyDisk.Text.Trim();
            frmSend.Close();
            bool registerFlag = false;

            // A valid key, or the Tag override, writes the registry entry and then the key file,
            // passing the key only when one was accepted. An exception there leaves registerFlag
            // false, so the method still returns false although the start submenu is opened.
            bool answer = crypto.CheckKey(registerKey);
            if (answer || frmSend.Tag.ToString() == "yes")
            {
                try
                {
                    Greca.SaveRegedit();
                    if (answer)
                    {
                        crypto.CreateKeyFile(registerKey);
                    }
                    else
                    {
                        crypto.CreateKeyFile();
                    }
                    registerFlag = true;
                }
                catch
                {
                    MessageBox.Show("Не могу сохранить файл ExamBook.key\nили путь к приложению в системном реестре",
                        "Ошибка записи", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                startSubmenu.IsSubmenuOpen = true;
            }
            else if (!crypto.CheckKey(registerKey) && frmSend.Tag.ToString() != "yes")
            {
                // Wrong key: the message shows the remaining attempts with a Russian plural form
                // chosen from the number, e.g. CountStarting 5 gives remains 2 and "попытки",
                // remains 1 gives "попытка", and 5 or more gives "попыток". When CountStarting has
                // already reached maxStarting, the final-lockout text is shown instead.
                int remains = maxStarting - settings.CountStarting;
                    string word = "попыток";
                if (remains < 5 && remains > 1) 
                {
                    word = "попытки";
                }
                else if (remains == 1)
                {
                    word = "попытка";
                }
                errorMsg = "";
                if (settings.CountStarting < maxStarting)
                {
                    errorMsg = String.Format("{0}\n{1}\n{2} {3} {4}.\n{5}\n{6}\n{7}",
                        "Осторожно, неверный КЛЮЧ АКТИВАЦИИ !!!",
                        "Подбор КЛЮЧА АКТИВАЦИИ заблокирует",
                        "эту программу! Вам осталось всего",
                        remains, word,
                        "Выполните регистрацию точно по инструкции",
                        "или позвоните консультанту в Красноярск",
                        "по телефону 80000000000 с 10-00 до 22-00.");
                }
                else
                {
                    errorMsg = String.Format("{0}\n{1}\n{2}\n{3}\n{4}",
                        "Последняя попытка регистрации завершена !!!",
                        "К сожалению Вы исчерпали свой ресурс.",
                        "Теперь эта программа на Вашем компьютере",
                        "работать не будет. Для консультации звоните",
                        "в Красноярск с 10-00 до 22-00 по т.80000000000");
                }
                
                MessageBox.Show(errorMsg,
                        "Ошибка \"Неверный КЛЮЧ АКТИВАЦИИ\"", MessageBoxButton.OK, MessageBoxImage.Stop);
                // The counter is raised and saved after the message and the window then closes; a
                // save failure only shows an error, so the stored counter can stay unchanged.
                settings.CountStarting++;
                try
                {
                    settings.Save();
                }
                catch
                {
                    MessageBox.Show("Не могу сохранить файл App.settings",
                        "Ошибка записи", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                this.Close();
            }
            return registerFlag;
        }
        #endregion


        #region Инициализация объекта

        /// <summary>
        /// Order matters here: maxFontSize is captured from rtb before any fitting changes it, the
        /// themes are loaded before any title lookup, and Refresh(this) waits for layout after the
        /// cover picture is set.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // понижение всех слоев ниже
            foreach (FrameworkElement elem in canvas.Children)
            {
                // Every layer goes to Z index 0 so that raising one layer to 1 is enough to bring
                // it to the front; the same pattern is used wherever the shown section changes.
                Panel.SetZIndex(elem, 0);
            }
            // отображение первого слоя
            Panel.SetZIndex(LayerLogotype, 1);
            
            maxFontSize = (int)rtb.FontSize;
            InitThemes();

            ViewLogotypeUser(settings.LogotypeUser);
            Refresh(this);

            // Проверка фильтров и заполнение списка комбо "Категории"
            string str;
            ComboBoxItem item;
            // One combo item per Category enum name, with Name holding the enum name that
            // FillTasks and ShowResult compare against; AB is preselected, and a name not matched
            // below gets empty content.
            foreach (string value in Enum.GetNames(typeof(Category)))
            {
                str = "";
                item = new ComboBoxItem();
                if (value.Equals(Category.AB.ToString()))
                {
                    str = "Категории AB";
                    item.IsSelected = true;
                }
                else if (value.Equals(Category.CD.ToString()))
                {
                    str = "Категории CD";
                }
                else if (value.Equals(Category.All.ToString()))
                {
                    str = "Все категории";
                }
                else if (value.Equals(Category.OnlyCD.ToString()))
                {
                    str = "Только для CD";
                }
                item.Content = str;
                item.Name = value;
                cbCategory.Items.Add(item);
            }
            // Запоминаем выбранный элемент комбо
            ComboBoxItem item1 = (ComboBoxItem)cbCategory.SelectedItem;
            // categoryName is read back from the selected item, so after loading it holds the AB
            // name.
            categoryName = item1.Name;
            // Заполняем список комбо для истории решения тестов
            Fill_cbHistory();
        }

        /// <summary>
        /// Rebuilds the task view for a new category by reusing Sort_Click. Unchecking the checked
        /// sort item before the call makes Sort_Click treat it as a new choice and run
        /// restoreTasks; when the category did not change, or on the first selection, the item
        /// stays checked and Sort_Click only focuses the list. With no checked sort item Sort_Click
        /// gets null and just focuses btnTheme.
        /// </summary>
        private void cbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string oldCategoryName = categoryName;
            ComboBox combo = sender as ComboBox;
            ComboBoxItem item = (ComboBoxItem)combo.SelectedItem;
            // Запоминаем вновь выбранный элемент комбо
            categoryName = item.Name;

            // Опрашиваем все элементы "Сортировка"  и отмечаем текущий флагом
            MenuItem menu = null;
            foreach (MenuItem item1 in MenuSort.Items)
            {
                if (item1.IsChecked)
                {
                    menu = item1;
                    if (categoryName != oldCategoryName && !String.IsNullOrEmpty(oldCategoryName))
                    {
                        // Отмена текущего флага для категории AB+CD
                        menu.IsChecked = false;
                    }
                    break;
                }
            }
            Sort_Click(menu, null);
        }

        // Заполнение списка тем по ПДД РФ
        private void InitThemes()
        {
            // Keys are the theme numbers as strings, matching the id_subject values that FillTasks
            // compares and the titles looked up in listTask_SelectionChanged and restoreTasks.
            // Hashtable.Add throws on a duplicate key, so this must run only once, as it does from
            // MainWindow_Loaded.
            headers.Add("1", "Общие положения");
            headers.Add("2", "Общие обязанности водителей");
            headers.Add("3", "Применение специальных сигналов");
            headers.Add("4", "Дорожные знаки");
            headers.Add("5", "Дорожная разметка");
            headers.Add("6", "Сигналы светофора и регулировщика");
            headers.Add("7", "Применение аварийной сигнализации и знака аварийной остановки");
            headers.Add("8", "Начало движения, маневрирование");
            headers.Add("9", "Расположение транспортных средств на проезжей части");
            headers.Add("10", "Скорость движения");
            headers.Add("11", "Обгон, опережение, встречный разъезд");
            headers.Add("12", "Остановка и стоянка");
            headers.Add("13", "Проезд перекрестков");
            headers.Add("14", "Пешеходные переходы и места остановок маршрутных транспортных средств");
            headers.Add("15", "Движение через железнодорожные пути");
            headers.Add("16", "Движение по автомагистралям");
            headers.Add("17", "Движение в жилых зонах");
            headers.Add("18", "Приоритет маршрутных транспортных средств");
            headers.Add("19", "Пользование внешними световыми приборами и звуковыми сигналами");
            headers.Add("20", "Буксировка механических транспортных средств");
            headers.Add("21", "Учебная езда");
            headers.Add("22", "Перевозка людей");
            headers.Add("23", "Перевозка грузов");
            headers.Add("24", "Дополнительные требования к движению велосипедистов и водителей мопедов");
            headers.Add("25", "Дополнительные требования к движению гужевых повозок, а также к прогону животных");
            headers.Add("26", "Нормы времени управления транспортным средством и отдыха");
            headers.Add("27", "Основные положения по допуску транспортных средств к эксплуатации и обязанности должностных лиц по обеспечению безопасности дорожного движения");
            headers.Add("28", "Основы безопасности дорожного движения");
            headers.Add("29", "Оказание первой медицинской помощи");
            headers.Add("30", "Ответственность водителя");

        }

        private void MainWindowExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion


        #region Раздел обложки

        // Вывод логотипа пользователя
        private void ViewLogotypeUser(string name)
        {
            // Формируем ссылку на изображение обложки
            string logotypeFileName = String.Format("{0}{1}{2}", System.Windows.Forms.Application.StartupPath.Trim(),
                @"\Data\", name.Trim());
            
            // Если нет, то возвращаем пустую ссылку
            if (!File.Exists(logotypeFileName))
            {
                return;
            }
            // Если есть, то выводим его
            byte[] imageData;
            // The file is read fully into memory and closed before decoding, so it is not kept
            // open and ChangeLogotype can later delete or replace it; a missing file above simply
            // leaves the current cover shown.
            using (FileStream fl = new FileStream(logotypeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                imageData = new byte[fl.Length];
                fl.Read(imageData, 0, (int)fl.Length);
            }
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.StreamSource = new MemoryStream(imageData);
            bmp.EndInit();
            logotypeUser.Source = bmp;
        }
        /// <summary>
        /// Handles both cover menu items: the one named changeLogotype must first pass
        /// ChangeLogotype (password and file choice), the other only shows the cover. Showing the
        /// cover raises LayerLogotype and hides the sort and report menus, which also makes
        /// Logotype_SubmenuOpened disable the show-cover item.
        /// </summary>
        private void Logotype_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item.Name == "changeLogotype")
            {
                // Выбор логотипа пользователя и пересохранения параметров
                if (!ChangeLogotype())
                {
                    return;
                }
            }
            foreach (FrameworkElement elem in canvas.Children)
            {
                Panel.SetZIndex(elem, 0);
            }
            // отображение первого слоя
            Panel.SetZIndex(LayerLogotype, 1);
            MenuSort.Visibility = Visibility.Collapsed;
            Report.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Запрос у пользователя пароля на изменение обложки и доступ к заставкам
        /// </summary>
        /// <returns>true - пользователь в прошел проверку</returns>
        private bool PasswordLogotype()
        {

            // With no password stored, the label asks for a new one and whatever is entered
            // becomes the password. Passwords are stored and compared trimmed and lower-cased, so
            // the check ignores case and surrounding spaces.
            FormPasswordLogotype frm = new FormPasswordLogotype();
            frm.txtPasswordLogotype.Text = "";
            if (String.IsNullOrEmpty(settings.PasswordLogotype))
            {
                frm.lblPasswordLogotype.ForeColor = System.Drawing.Color.Red;
                frm.lblPasswordLogotype.Text = "Новый пароль:";
            }
            bool answer = frm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            if (answer)
            {
                if (String.IsNullOrEmpty(settings.PasswordLogotype))
                {
                    settings.PasswordLogotype = frm.txtPasswordLogotype.Text.Trim().ToLower();
                }
                else if (String.Equals(frm.txtPasswordLogotype.Text.Trim().ToLower(), "root"))
                {
                    // Если пользователь ввел слово "root" вместо пароля
                    frm.lblPasswordLogotype.ForeColor = System.Drawing.Color.Red;
                    frm.lblPasswordLogotype.Text = "Новый пароль:";
                    frm.txtPasswordLogotype.Text = "";
                    // The same form is shown again: OK stores the new entry as the password,
                    // Cancel returns false and leaves the stored password as it was.
                    answer = frm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                    if (answer)
                    {
                        settings.PasswordLogotype = frm.txtPasswordLogotype.Text.Trim().ToLower();
                    }
                    else
                    {
                        // Отказ от изменения пароля
                        return false;
                    }
                }
                // Введен неправильный пароль?
                else if (!String.Equals(frm.txtPasswordLogotype.Text.Trim().ToLower(), settings.PasswordLogotype))
                {
                    return false;
                }
                // A failed save is ignored, so the check still succeeds for this run even when a
                // new password was not written.
                try
                {
                    settings.Save();
                }
                catch
                {
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Выводит диалоговое окно для выбора в системе того изображения, которые
        /// пользователь желает сделать обложкой на время работы
        /// </summary>
        private bool ChangeLogotype()
        {
            if (!PasswordLogotype())
            {
                return false;
            }
            // Получаем ссылку на изображение обложки
            bool answer = false;
            // The filter has seven entries, six formats and All Images last. FilterIndex is
            // 1-based and chosen from the current cover's extension, compared case-sensitively: a
            // .png cover gives 2, while an unknown or upper-case extension falls back to 1.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = "Выбрать заставку";
            ofd.Filter = String.Format("{0}{1}|{2}|{3}|{4}|{5}|{6}|{7}",
                "", "JPEG File Interchange Format (*.jpg)|*.jpg;*.jpeg",
                "Portable Network Graphics (*.png*)|*.png",
                "Windows Bitmap (*.bmp)|*bmp",
                "Tagged Image File Format (*.tif)|*.tif;*.tiff",
                "Graphics Interchange Format (*.gif)|*.gif",
                "Personal Computer eXchange (*pcx)|*.pcx",
                "All Images (*.jpg;*.png*;*.bmp;*.tif;*.gif;*pcx;)|*.jpg;*.png;*bmp;*.tif;*.gif;*.pcx");
            // Обложка по умолчанию - логотип компании
            ofd.FileName = settings.LogotypeUser;
            string ext = new FileInfo(ofd.FileName).Extension.TrimStart('.');
            ofd.FilterIndex = ext == "jpg" || ext == "jpeg" ? 1 : ext == "png" ? 2 :
                ext == "bmp" ? 3 : (ext == "tif" || ext == "tiff") ? 4 :
                ext == "gif" ? 5 : ext == "pcx" ? 6 : 1;
            ofd.ShowReadOnly = true;
            ofd.ReadOnlyChecked = true;
            ofd.SupportMultiDottedExtensions = false;

            // The covers folder is Data under the application's startup path, the same folder
            // ViewLogotypeUser reads from.
            string orderPath = System.Windows.Forms.Application.StartupPath.Trim() + @"\Data";
            ofd.InitialDirectory = orderPath;
            ofd.CheckPathExists = true;
            ofd.CheckFileExists = true;
            ofd.RestoreDirectory = true;
            bool selected = ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK;

            // Проверяем - есть ли одноименный рисунок в каталоге обложек?
            string adr = ofd.FileName.Trim();
            string dir = Path.GetDirectoryName(adr).Trim();

            adr = new FileInfo(adr).Name;
            // Запоминаем текущую обложку
            string oldLogotypeUser = settings.LogotypeUser.Trim();
            if (selected)
            {
                // Collects the names of files in Data with the picked file's extension, to know
                // whether a file of the same name already sits there.
                string ext1 = new FileInfo(adr).Extension;
                string[] files = Directory.GetFiles(orderPath, "*" + ext1);
                for (int i = 0; i < files.Length; i++)
                {
                    files[i] = new FileInfo(files[i]).Name;
                }
                bool sameName = false;
                for (int i = 0; i < files.Length; i++)
                {
                    if (String.Equals(files[i], adr))
                    {
                        sameName = true;
                        break;
                    }
                }
                // Four outcomes: another file already in Data is adopted as is; a file from
                // elsewhere with a new name is copied in; a file from elsewhere whose name already
                // exists in Data replaces it after confirmation; choosing the current cover again
                // inside Data changes nothing and the method returns false.
                if (dir == orderPath && adr != oldLogotypeUser)
                {
                    // Изображение находится в каталоге обложек, но другое
                    // Устанавливаем, как новую обложку
                    answer = true;
                }
                else if (dir != orderPath && !sameName)
                {
                    // Копируем рисунок в каталог обложек
                    try
                    {
                        File.Copy(Path.Combine(dir, adr), Path.Combine(orderPath, adr));
                        answer = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Ошибка копирования заставки",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (dir != orderPath)
                {
                    // Одноименной рисунок уже существует в каталоге обложек
                    // Заменим его другим, который имеет такое же имя в другом каталоге
                    if (sameName)
                    {
                        string error = String.Format("{0}\n{1}\n{2}",
                            "Файл заставки с таким именем ",
                            "уже существует в каталоге заставок!",
                            "Заменить его?");
                        selected = MessageBoxResult.OK == MessageBox.Show(error, "Одноименный рисунок",
                            MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
                        if (selected)
                        {
                            try
                            {
                                // The old file is deleted first because File.Copy without the
                                // overwrite flag throws when the target exists.
                                File.Delete(Path.Combine(orderPath, adr));
                                File.Copy(Path.Combine(dir, adr), Path.Combine(orderPath, adr));
                                answer = true;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "Ошибка копирования заставки",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
            // Only the file name is stored, because ViewLogotypeUser always looks in Data; an
            // exception while saving or showing the picture turns the result into false.
            if (answer)
            {
                try
                {
                    settings.LogotypeUser = ofd.SafeFileName;
                    settings.Save();
                    ViewLogotypeUser(settings.LogotypeUser);
                }
                catch
                {
                    answer = false;
                }
            }
            return answer;
        }
        #endregion


        #region Заполнение меню пункта "Разделы"
        /// <summary>
        /// Rebuilds the check marks each time the menu opens: a section is checked when an open
        /// application window with its Name exists, and the tasks section when MenuSort is visible,
        /// which SectionTask_Click sets and Logotype_Click clears.
        /// </summary>
        private void Section_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            sectionPDD.IsChecked = false;
            sectionExam.IsChecked = false;
            sectionVideos.IsChecked = false;
            sectionTask.IsChecked = MenuSort.Visibility == Visibility.Visible;
            foreach (Window item in Application.Current.Windows)
            {
                if (item.Name == "wndPDD")
                {
                    sectionPDD.IsChecked = true;
                }
                else if (item.Name == "wndExam")
                {
                    sectionExam.IsChecked = true;
                }
                else if (item.Name == "wndVideos")
                {
                    sectionVideos.IsChecked = true;
                }
            }
        }

        private void Logotype_SubmenuOpened(object sender, RoutedEventArgs e)
        {
           
            // Showing the cover again is offered only while the tasks section is on screen, judged
            // by the same MenuSort visibility.
            showLogotype.IsEnabled = MenuSort.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Also called with a null sender by the category and theme handlers when no sort item is
        /// checked. The first run of digits in the header becomes numSort; history replay checks
        /// MenuSort.Items[numSort - 1], so that only restores the right item when each header's
        /// number is its 1-based position. Clicking the checked item changes nothing; any other
        /// becomes the only checked item and resets the view through restoreTasks.
        /// </summary>
        private void Sort_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                // Вход через метод Category_SelectionChanged
                btnTheme.Focus();
                return;
            }
            MenuItem item = sender as MenuItem;
            Regex regex = new Regex(@"\d+");
            MatchCollection matches = regex.Matches(item.Header.ToString());
            numSort = int.Parse(matches[0].Value);
            // Если выбрать текущую команду и восстановить задачи
            if (item.IsChecked)
            {
                // Действий не выполняем, а просто фокусируем на список задач 
                listTask.Focus();
                return;
            }
            // Иначе берем все задачи, фильтруем их по категории AB / CD и сортируем их сначала
            foreach (MenuItem item1 in MenuSort.Items)
            {
                item1.IsChecked = false;
            }
            item.IsChecked = true;
            restoreTasks();
        }

        /// <summary>
        /// Resets the task area: empty list, no picture, result banner and history combo hidden,
        /// the helpTasksBegin document (or a blank one if that resource is missing) and
        /// stateDocument None. It leaves listTaskAttribute and the cached records alone; the title
        /// and pin picture follow numTheme.
        /// </summary>
        private void restoreTasks()
        {
            listTask.Items.Clear();           
            image.Source = null;
            TextResult.Visibility = Visibility.Collapsed;
            cbHistory.Visibility = Visibility.Collapsed;
            FlowDocument doc = (FlowDocument)rtb.TryFindResource("helpTasksBegin");
            if (doc != null)
            {
                rtb.Document = doc;
            }
            else
            {
                rtb.Document = new FlowDocument();
            }
            stateDocument = StateDocument.None;
            // Выводим заголовок пробной темы
            if (numTheme == "0")
            {
                themeName.Text = "Все темы";
                pin.Source = new BitmapImage(new Uri("Source/pinHorizontal.gif", UriKind.RelativeOrAbsolute));
            }
            else
            {
                themeName.Text = String.Format("Тема {0}: \"{1}\"", numTheme, headers[numTheme]);
                pin.Source = new BitmapImage(new Uri("Source/pin.gif", UriKind.RelativeOrAbsolute));
            }
            btnApply.Focus();
        }

        /// <summary>
        /// LayerProtection gets Z index 2 so that, when OnContentRendered made it visible after a
        /// failed registration, it covers the tasks layer; in that case the test toggle is disabled
        /// as well.
        /// </summary>
        private void SectionTask_Click(object sender, RoutedEventArgs e)
        {
            // Понижение всех слоев ниже
            foreach (FrameworkElement elem in canvas.Children)
            {
                Panel.SetZIndex(elem, 0);
            }
            // Отображение первого слоя
            Panel.SetZIndex(LayerTasks, 1);
            Panel.SetZIndex(LayerProtection, 2);
            // Видимость пункт
            MenuSort.Visibility = Visibility.Visible;
            Report.Visibility = Visibility.Visible;
            btnExamTheme.IsEnabled = LayerProtection.Visibility != Visibility.Visible;
        }

        /// <summary>
        /// Single-window pattern shared with the rules and video sections: an open window with the
        /// matching Name is restored if minimised and activated, otherwise a new one is created.
        /// </summary>
        private void SectionExam_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window item in Application.Current.Windows)
            {
                if (item.Name == "wndExam")
                {
                    if (item.WindowState == WindowState.Minimized)
                    {
                        item.WindowState = WindowState.Normal;
                    }
                    item.Activate();
                    return;
                }
            }
            Window wnd = new WindowExam();
            wnd.Show();
        }

        private void SectionPDD_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window item in Application.Current.Windows)
            {
                if (item.Name == "wndPDD")
                {
                    if (item.WindowState == WindowState.Minimized)
                    {
                        item.WindowState = WindowState.Normal;
                    }
                    item.Activate();
                    return;
                }
            }
            Window wnd = new WindowPDD();
            wnd.Show();
        }

        /// <summary>
        /// Same pattern as the other sections, but before a new window opens a missing connection
        /// only produces a warning; the window is opened either way.
        /// </summary>
        private void SectionVideos_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window item in Application.Current.Windows)
            {
                if (item.Name == "wndVideos")
                {
                    if (item.WindowState == WindowState.Minimized)
                    {
                        item.WindowState = WindowState.Normal;
                    }
                    item.Activate();
                    return;
                }
            }
            string msg = "Эти видеоуроки находятся на удаленном\n" +
                "сервере и загружаются по сети ИНТЕРНЕТ.";
            string caption = "Видеоурокам ПДД нужен ИНТЕРНЕТ";
            if (!HasInternet())
            {
                MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            Window wnd = new WindowVideos();
            wnd.Show();
         
        }

        /// <summary>
        /// Sends one ping to a fixed public address with a two-second timeout; any status other
        /// than Success, or any exception such as ping being blocked, counts as no connection.
        /// </summary>
        public bool HasInternet()
        {
            try
            {
                Ping ping = new Ping();
                PingReply reply = ping.Send("8.8.8.8", 2000);
                return reply.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Alternative check by HTTP GET to a public endpoint that answers 204 No Content; any
        /// other status, no answer within three seconds or any exception gives false.
        /// </summary>
        public bool HasInternet_()
        {
            try
            {
                WebRequest request = WebRequest.Create("http://clients3.google.com/generate_204");
                request.Timeout = 3000;
                request.Method = "GET";
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.NoContent;
            }
            catch
            {
                return false;
            }
        }

        # endregion


        #region Заполнение списка тестов с фильтрацией и сортировкой
        /// <summary>
        /// A fill started from this button is never a history replay, so it drops the attempts of
        /// any earlier test.
        /// </summary>
        private void btnFillTasks_Click(object sender, RoutedEventArgs e)
        {
            FillTasks(false);
        }

        /// <summary>
        /// Builds listTask from the cached questions. historyFlag true keeps the attempts loaded
        /// from history and the result banner, false starts over. changedFlag stays false while
        /// rows are rebuilt so listTask_SelectionChanged does not read subRecords mid-change; on
        /// the two refusal paths below it is left false.
        /// </summary>
        private void FillTasks(bool historyFlag)
        {
            changedFlag = false;

            if (!historyFlag)
            {
                listTaskAttribute.Clear();
                TextResult.Visibility = Visibility.Collapsed;
            }

            // Определяем какую сортировку мы используем
            string name = "";
            // The checked sort item's Name picks the comparer further down; with none checked the
            // filtered order is kept.
            foreach (MenuItem item in MenuSort.Items)
            {
                if (item.IsChecked)
                {
                    name = item.Name;
                    break;
                }
            }
            // Запоминаем все задачи (пустой список - БД не прочитана, читаем снова)
            if (records == null || records.Length <= 0)
            {
                // GetAllTask returns an empty list when the query fails, so an empty cache is read
                // again on the next fill instead of being kept.
                records = GetAllTask().ToArray();
            }
            // И фильтруем задачи по теме
            if (numTheme == "0")
            {
                // Clone gives subRecords its own array, so sorting it does not reorder the cache;
                // FindAll below also returns new arrays.
                subRecords = records.Clone() as DbDataRecord[];
            }
            else
            {
                subRecords = Array.FindAll(records,
                    rec => rec["id_subject"].ToString().Trim() == numTheme);    
            }
            // Берем еще фильтр по категории, если выбрано "Категории AB"
            ComboBoxItem item1 = (ComboBoxItem)cbCategory.SelectedItem;
            // Category filters on task_type: AB keeps values starting with "AB", CD keeps values
            // ending with "CD", OnlyCD keeps exactly "CD", All keeps everything. For example
            // "ABCD" passes both AB and CD, while "CD" passes CD and OnlyCD but not AB.
            if (item1.Name == Enum.GetName(typeof(Category), Category.AB))
            {
                subRecords = Array.FindAll(subRecords,
                    rec => rec["task_type"].ToString().Trim().StartsWith("AB"));    
            }
            // ... или выбрано "Категории CD" (А + CD)
            else if (item1.Name == Enum.GetName(typeof(Category), Category.CD))
            {
                subRecords = Array.FindAll(subRecords,
                    rec => rec["task_type"].ToString().Trim().EndsWith("CD"));    
            }
            // ... или выбрано "Только для CD"
            else if (item1.Name == Enum.GetName(typeof(Category), Category.OnlyCD))
            {
                subRecords = Array.FindAll(subRecords,
                    rec => rec["task_type"].ToString().Trim() == "CD");
            }
            // (иначе выбрано "Все категории")
            if (subRecords.Length <= 0)
            {
                // An empty result, like a test started without a theme below, aborts before the
                // list is touched, and fillThemeFlag tells ExamThemeStart to switch the test off
                // again.
                MessageBox.Show("Задач для этой темы нет!\nВыберите другую тему или категорию",
                    "Неверный выбор фильтров", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                fillThemeFlag = false;
                return;
            }
            // В режиме предэкзамена тема должна быть выбрана
            if (btnExamTheme.IsChecked.Value && numTheme == "0")
            {
                MessageBox.Show("Выберите тему для тестирования",
                    "Тема не выбрана", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                fillThemeFlag = false;
                return;
            }
            // Sorting happens only after both checks have passed; an unknown name leaves the
            // filtered order unchanged.
            switch (name)
            {
                case "SortTicketQuery":
                    Array.Sort(subRecords, new ComparerTicketQuery());
                    break;
                case "SortThemeTicketQuery":
                    Array.Sort(subRecords, new ComparerThemeTicketQuery());
                    break;
                case "SortQueryTicket":
                    Array.Sort(subRecords, new ComparerQueryTicket());
                    break;
            }
            
            listTask.Items.Clear();
            string str;
            int i = 0;
            foreach (var item in subRecords)
            {
                // Row text is a right-aligned counter, then card and number within the card.
                // Counter 7, card 12, number 3 give "  7) 12_3 "; a CD question trims the padding
                // and appends d, giving "  7) 12_3d", and the theme follows after a tab as "(4)".
                // The # format prints nothing for 0.
                str = String.Format("{0,3:###}) {1,2:##}_{2,-2:#####}",++i, item["card"], item["numbers_in_card"]);
                if (item["task_type"].ToString() == "CD")
                {
                    str = str.TrimEnd() + "d";
                }
                str = String.Format("  {0}\t({1})  ", str, item["id_subject"]);

                listTask.Items.Add(str);
            }
            // changedFlag is turned back on before row 0 is selected, so that selection loads the
            // first question through listTask_SelectionChanged; keyboard focus then goes to the
            // row container when it has been generated.
            changedFlag = true;
            listTask.SelectedIndex = 0;
            listTask.ScrollIntoView(listTask.SelectedItem);
            IInputElement inputElement = listTask.ItemContainerGenerator.ContainerFromIndex(listTask.SelectedIndex) as IInputElement;
            if (inputElement != null)
            {
                Keyboard.Focus(inputElement);
            }
        }

        #endregion


        #region Загрузка текста и ответов к задаче

        /// <summary>
        /// Fetches the full row, including text, answers, picture and explanation, which the cache
        /// leaves out; id_task is passed as a positional OLE DB parameter. If several rows match,
        /// the last one read is returned, and null if none; the finally block closes the connection
        /// even when reading throws, and the exception reaches the caller.
        /// </summary>
        private DbDataRecord GetRecordTask(int id_task)
        {
            OleDbConnection conn = new OleDbConnection(connStrTaskDB);
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;
            cmd.CommandText = "SELECT * FROM task WHERE id_task = ?";
            cmd.Parameters.Add(new OleDbParameter());
            cmd.Parameters[0].Value = id_task;
            OleDbDataReader rdr;
            DbDataRecord record = null;
            try
            {
                conn.Open();
                rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                foreach (var rec in rdr)
                {
                    record = (DbDataRecord)rec;
                }
            }
            finally
            {
                conn.Close();
            }
            return record;
        }

        /// <summary>
        /// Mouse handler for the question view outside test mode. Left clicks alternate between
        /// Text and TextUnderline, where GetText underlines the right answer; a left click after
        /// the explanation returns to the plain view with the font reset and fitted again. A right
        /// click shows the explanation unless it is already shown.
        /// </summary>
        private void ViewCorrectAnswer(object sender, MouseButtonEventArgs e)
        {
            int index = listTask.SelectedIndex;
            if (index < 0 || btnExamTheme.IsChecked.Value)
            {
                return;
            }
            // The selected row's position indexes subRecords, which holds the rows in the same
            // order as listTask.
            int id_task = (int)subRecords[index]["id_task"];
            DbDataRecord record = GetRecordTask(id_task);
            // Выбор левой кнопкой
            if (e.ChangedButton == MouseButton.Left)
            {
                // Кликнули после вывода справки?
                bool afterComment = stateDocument == StateDocument.Comment;
                if (stateDocument != StateDocument.Text)
                {
                    stateDocument = StateDocument.Text;
                }
                else
                {
                    stateDocument = StateDocument.TextUnderline;
                }
                if (afterComment)
                {
                    // Выбор 2-й раз по очереди за справкой
                    rtb.FontSize = maxFontSize;
                    rtb.Document = GetText(record);
                    CorrectFontSize(rtb);
                }
                else
                {
                    rtb.Document = GetText(record);
                }
            }
            else if (e.ChangedButton == MouseButton.Right && stateDocument != StateDocument.Comment)
            {
                rtb.Document = GetComment(record);
                stateDocument = StateDocument.Comment;
                // Подгоняем размер шрифта справки
                CorrectFontSize(rtb);
            }
        }

        /// <summary>
        /// Returns null when the picture column is DBNull. Otherwise the first ten bytes are XORed
        /// with the low byte of id_task before decoding, e.g. id_task 300 gives 44; the byte array
        /// taken from the record is changed in place, and every caller here passes a record just
        /// fetched by GetRecordTask.
        /// </summary>
        private BitmapImage GetImage(DbDataRecord record)
        {
            if (!DBNull.Value.Equals(record["image"]))
            {
                byte[] image = (byte[])record["image"];
                byte key = (byte)(int.Parse(record["id_task"].ToString()));
                for (int k = 0; k < 10; k++)
                {
                    image[k] ^= key;
                }

                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.StreamSource = new MemoryStream(image);
                bmp.EndInit();
                return bmp;
            }
            return null;
        }

        /// <summary>
        /// Builds the question document: the text bold and centred, then a numbered list of answer1
        /// to answer5 that stops at the first blank one. Each call creates a new taskAttribute, so
        /// the attempt object belongs to the question just shown. In test mode each answer gets
        /// hover, click and border styling and is collected in Answers with the first one
        /// preselected; otherwise the right answer may be underlined and a stored attempt for the
        /// selected row is coloured.
        /// </summary>
        private FlowDocument GetText(DbDataRecord record)
        {
            FlowDocument doc = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            paragraph.TextAlignment = TextAlignment.Center;
            Run run = new Run(record["text"].ToString());
            Bold bold = new Bold(run);
            paragraph.Inlines.Add(bold);
            doc.Blocks.Add(paragraph);
            System.Windows.Documents.List list = new System.Windows.Documents.List();
            list.MarkerStyle = TextMarkerStyle.Decimal;
            int i = 0; 
            string field;
            string value;
            taskAttribute = new TaskAttribute();
            while (i < 5)
            {
                field = String.Format("answer{0}", ++i);
                value = record[field].ToString().Trim();
                if (value == String.Empty)
                {
                    break;
                }
                run = new Run(value);
                paragraph = new Paragraph(run);
                if (btnExamTheme.IsChecked.Value)
                {
                    // Aquamarine marks the chosen answer: hovering only greys or whitens
                    // paragraphs that are not chosen, and a click moves the mark to the clicked
                    // paragraph. Window_PreviewKeyDown and SpaceAnswer find the choice by this
                    // same brush, so the colour is the selection itself.
                    paragraph.MouseEnter += (sender, e) =>
                        {
                            if ((sender as Paragraph).Background != Brushes.Aquamarine)
                            {
                                (sender as Paragraph).Background = Brushes.LightGray;
                            }
                        };
                    paragraph.MouseLeave += (sender, e) =>
                        {
                            if ((sender as Paragraph).Background != Brushes.Aquamarine)
                            {
                                (sender as Paragraph).Background = Brushes.White;
                            }
                        };
                    paragraph.MouseDown += (sender, e) =>
                        {
                            foreach (Paragraph parag in taskAttribute.Answers)
                            {
                                parag.Background = Brushes.White;
                            }
                            (sender as Paragraph).Background = Brushes.Aquamarine;
                        };
                    paragraph.BorderBrush = Brushes.Black;
                    paragraph.BorderThickness = new Thickness(0, 0, 0, 1);
                    if (i == 1)
                    {
                        paragraph.Background = Brushes.Aquamarine;
                    }
                    taskAttribute.Answers.Add(paragraph);
                }
                else
                {
                    // Задачу сдавать не нужно
                    string right = record["right"].ToString();
                    // Underlines the right answer only in the TextUnderline state; right holds its
                    // 1-based position, the same numbering as i.
                    if (i == int.Parse(right) && stateDocument == StateDocument.TextUnderline)
                    {
                        run.TextDecorations = System.Windows.TextDecorations.Underline;
                    }
                    // Ищем в таблице попыток задачу, пользователь ответил на нее, и
                    // красим ответ на нее
                    foreach (TaskAttribute item in listTaskAttribute)
                    {
                        // Colours from a stored attempt for the selected row: the user's answer in
                        // aquamarine, and the right answer in green only when the user picked a
                        // different one.
                        if (item.index == listTask.SelectedIndex)
                        {
                            if (i == item.userAnswer)
                            {
                                paragraph.Background = Brushes.Aquamarine;
                            }
                            else if (i == item.rightAnswer)
                            {
                                paragraph.Background = Brushes.Green;
                                paragraph.Foreground = Brushes.White;
                            }
                            break;
                        }
                    }
                }
                // Выбранный вариант начисто закрашиваем
                if (btnExamTheme.IsChecked.Value)
                {
                    // In test mode the attempt also receives the right answer and the card numbers
                    // from the record, which ShowResult and the saved history use; these
                    // assignments repeat on every loop pass with the same values.
                    taskAttribute.Answers[0].Background = Brushes.Aquamarine;
                    taskAttribute.Answers[taskAttribute.Answers.Count - 1].BorderThickness = new Thickness(0);
                    taskAttribute.rightAnswer = (int)record["right"];
                    taskAttribute.card = (int)record["card"];
                    taskAttribute.numbers_in_card = (int)record["numbers_in_card"];
                    
                }
                list.ListItems.Add(new ListItem(paragraph));
            }
            doc.Blocks.Add(list);
            return doc;
        }

        /// <summary>
        /// Builds the explanation view: a red underlined label, the COMMENT text, a blank line and
        /// the right answer number in green. It resets rtb's font to maxFontSize so that a
        /// following CorrectFontSize starts from full size.
        /// </summary>
        private FlowDocument GetComment(DbDataRecord record)
        {
            FlowDocument doc = new FlowDocument();
            rtb.FontSize = maxFontSize;
            Paragraph paragraph = new Paragraph();
            paragraph.TextAlignment = TextAlignment.Left;
            Run run = new Run("Справка:");
            run.TextDecorations = System.Windows.TextDecorations.Underline;
            Bold bold = new Bold(run);
            bold.Foreground = Brushes.Red;
            paragraph.Inlines.Add(bold);
            paragraph.Inlines.Add("  " + record["COMMENT"].ToString());
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new LineBreak());
            run = new Run("Правильный ответ: " + record["RIGHT"].ToString());
            bold = new Bold(run);
            bold.Foreground = Brushes.Green;
            paragraph.Inlines.Add(bold);
            doc.Blocks.Add(paragraph);
            return doc;
        }
        #endregion


        #region Пропорциональное изменение размера шрифта

        /// <summary>
        /// Перерисовывает интерфейс
        /// </summary>
        /// <param name="elem">элемент UIElement</param>
        private void Refresh(FrameworkElement elem)
        {
            // Dispatcher.Invoke at ApplicationIdle priority with a no-op callback returns only
            // after the dispatcher has handled higher-priority work such as layout and rendering,
            // so sizes read afterwards reflect the latest change; opacity 0 keeps the in-between
            // layouts from being seen.
            elem.Opacity = 0;
            Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, 
                new DispatcherOperationCallback(delegate { return elem; }), Visibility.Visible);
            elem.Opacity = 1;
        }

        /// <summary>
        /// Коррегирует размер шрифта документа RichTextBox так, чтобы он помещался в окне
        /// </summary>
        private void CorrectFontSize(RichTextBox rtb)
        {
            Refresh(rtb);
            // Text that already fits keeps its current size.
            if (rtb.ExtentHeight <= rtb.ViewportHeight)
            {
                return;
            }
            // Binary search for the largest whole size between minFontSize and maxFontSize that
            // fits, laying out again after each try. With bounds 6 and 20: 13 overflows so high
            // becomes 13, 9 fits so low becomes 9, 11 overflows, 10 fits, the bounds now differ by
            // 1 and the font ends at 10. If nothing fits, low stays at minFontSize.
            int field = 0;
            int low = minFontSize;
            int hight = maxFontSize;
            do
            {
                field = (low + hight) / 2;
                rtb.FontSize = field;
                Refresh(rtb);
                if (rtb.ExtentHeight > rtb.ViewportHeight)
                {
                    hight = field;
                }
                else
                {
                    low = field;
                }
            }
            while (Math.Abs(low - hight) > 1);
            rtb.FontSize = low;
        }
        #endregion


        #region Чтение таблиц

        /// <summary>
        /// Загружает в память все задачи, присутствующие в базе данных. Это позволит
        /// при выборе фильтра по категории не обращаться к таблице BD Microsoft Access.
        /// </summary>
        private List<DbDataRecord> GetAllTask()
        {
            OleDbConnection conn = new OleDbConnection(connStrTaskDB);
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;
            // Only the columns needed to filter, sort and label rows are read; the full row of a
            // question is fetched on demand by GetRecordTask.
            cmd.CommandText = "SELECT task_type, card, numbers_in_card, id_subject, num, id_task FROM task";
            // Same test as the one that opens Registration, but with a freshly loaded
            // UserSettings; when neither the key file nor the registry value passes, only
            // questions with card up to 3 are read.
            if (!new Greca(new UserSettings().IdAnchor).CheckKeyFile() &&
                Greca.LoadRegedit()["Greca"].Trim() != Computing.GetHashMacAddress().Trim())
            {
                cmd.CommandText = String.Format("SELECT task_type, card, numbers_in_card, id_subject, num, id_task FROM task WHERE card<={0}", 3);
            }

            List<DbDataRecord> list = new List<DbDataRecord>();
            // A database error is swallowed and yields the rows read so far, possibly none;
            // FillTasks then reports that no questions match and reads the database again on its
            // next call.
            try
            {
                conn.Open();
                OleDbDataReader rdr = cmd.ExecuteReader();
                foreach (var value in rdr)
                {
                    list.Add((DbDataRecord)value);
                }
                rdr.Close();
            }
            catch
            {
            }
            finally
            {
                conn.Close();
            }
            return list;
        }
        #endregion


        #region Выбор задачи по темам
        /// <summary>
        /// Shows a modal list with entry 0 for all themes plus the 30 themes, numbered by the
        /// Hashtable keys "0" to "30"; the loop uses Count as its upper bound, so it depends on the
        /// keys being consecutive. The window is found again by its Name when a theme is picked,
        /// and its Closed handler refocuses btnApply.
        /// </summary>
        private void ShowListThemes(object sender, RoutedEventArgs e)
        {
            // Запоминаем оригинальные заголовки тем
            Hashtable headerOriginal = headers.Clone() as Hashtable;
            // Добавляем всем темам
            headerOriginal.Add("0", "Все темы");

            // Создаем список в окне
            ListBox listThemes = new ListBox();
            listThemes.Padding = new Thickness(5);
            listThemes.SelectionChanged += listThemes_SelectionChanged;
            for (int i = 0; i < headerOriginal.Count; i++)
            {
                // Entries read like " 4. Дорожные знаки": the number right-aligned in two places,
                // then a dot, which listThemes_SelectionChanged uses to cut the number back out.
                listThemes.Items.Add(String.Format("{0,2}. {1}", i, headerOriginal[i.ToString()]));
            }

            // Создаем Форму
            Window wnd = new Window();
            wnd.Name = "wndListThemes";
            wnd.Title = "Окно выбора темы";
            wnd.WindowStyle = WindowStyle.SingleBorderWindow;
            Uri uri = new Uri("pack://application:,,,/Source/ExamBook.ico", UriKind.RelativeOrAbsolute);
            wnd.Icon = BitmapFrame.Create(uri);
            wnd.ResizeMode = ResizeMode.NoResize;
            wnd.Width = 450;
            wnd.BorderBrush = (Brush)(this.TryFindResource("ControlColorBrush"));
            wnd.BorderThickness = new Thickness(3);
            wnd.ShowInTaskbar = false;
            wnd.Owner = this;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.SizeToContent = SizeToContent.Height;
            wnd.Closed += showListThemes_Closed;
            
            ScrollViewer scrlViewer = new ScrollViewer();
            scrlViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            scrlViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrlViewer.Content = listThemes;
            wnd.Content = scrlViewer;

            // Отображение диалога
            wnd.ShowDialog();
        }

        /// <summary>
        /// Takes the theme number from the text before the first dot, e.g. " 4. Дорожные знаки"
        /// gives "4". As with the category combo, unchecking the checked sort item when the theme
        /// changed makes Sort_Click rebuild the view, while an unchanged theme only refocuses the
        /// list. The theme window is then closed through the application's window list.
        /// </summary>
        private void listThemes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = false;
            ListBox listThemes = sender as ListBox;
            string value = listThemes.SelectedValue.ToString();
            // Запоминаем текущий выбор пользователя
            string oldNumTheme = numTheme;
            numTheme = value.Substring(0, value.IndexOf('.')).Trim();
            MenuItem item = null;
            foreach (MenuItem item1 in MenuSort.Items)
            {
                if (item1.IsChecked)
                {
                    item = item1;
                    if (numTheme != oldNumTheme)
                    {
                        // Отмена текущего флага для "Все темы"
                        item.IsChecked = false;
                    }
                    break;
                }
            }
            Sort_Click(item, null);
            // Закрытие окна
            foreach (Window wnd in Application.Current.Windows)
            {
                if (wnd.Name == "wndListThemes")
                {
                    wnd.Close();
                }
            }
        }

        private void showListThemes_Closed(object sender, EventArgs e)
        {
            btnApply.Focus();
        }
        #endregion


        #region Вывод окна справки

        /// <summary>
        /// Открывает текстовой файл справки в модальном окне
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            Window wnd = new WindowHelp();
            wnd.Owner = this;
            // Добавить боработчик события, который закрывает окно по клавишам <Enter> или <Esc>
            wnd.PreviewKeyDown += windowHelp_PreviewKeyDown;
            wnd.ShowDialog();
        }
        #endregion

        #region Обработка событий в предэкзаменационном режиме

        /// <summary>
        /// Attached only to the help window; Escape or Enter close it, and marking the key handled
        /// keeps it from reaching the window's controls.
        /// </summary>
        private void windowHelp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return)
            {
                e.Handled = true;
                (sender as Window).Close();
            }
        }

        /// <summary>
        /// Main loader for the selected row, run whenever the selection moves while changedFlag is
        /// set, including selections made by FillTasks, SpaceAnswer and ShowResult. It fetches the
        /// full row, shows its picture, titles the view with the row's own theme even when all
        /// themes are listed, and shows the question at full font size fitted to rtb. Setting
        /// stateDocument to Text first keeps the right answer from being underlined.
        /// </summary>
        private void listTask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            
            if (!changedFlag)
            {
                return;
            }
            int index = ((ListBox)sender).SelectedIndex;
            if (index < 0)
            {
                return;
            }
            // По номеру задачи определяем из таблицы еще ее атрибуты и ее содержимое
            int id_task = (int)subRecords[index]["id_task"];
            DbDataRecord record = GetRecordTask(id_task);
            image.Source = GetImage(record);

            string field = subRecords[index]["id_subject"].ToString();
            // Every id_subject in the database needs an entry in headers; a missing one gives null
            // here and ToString throws.
            themeName.Text = String.Format("Тема {0}: \"{1}\"", field, headers[field].ToString());
            stateDocument = StateDocument.Text;
            rtb.FontSize = maxFontSize;
            rtb.Document = GetText(record);
            CorrectFontSize(rtb);
        }

        /// <summary>
        /// Every key first keeps the selected row scrolled into view and focused. Enter steps
        /// through the views of the question: Text to TextUnderline (right answer underlined), then
        /// to the explanation, then back to the plain text with the font refitted. Other keys pass
        /// on to the list.
        /// </summary>
        private void listTask_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            listTask.ScrollIntoView(listTask.SelectedItem);
            IInputElement inputElement = listTask.ItemContainerGenerator.ContainerFromIndex(listTask.SelectedIndex) as IInputElement;
            if (inputElement != null)
            {
                Keyboard.Focus(inputElement);
            }
            int index = listTask.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (e.Key != Key.Return)
            {
                // нет события по нажатии <Enter>
                return;
            }
            // По номеру задачи определяем из таблицы еще ее атрибуты и ее содержимое
            int id_task = (int)subRecords[index]["id_task"];
            DbDataRecord record = GetRecordTask(id_task);
            
            // Enter is marked handled so that the list does not act on it as well.
            e.Handled = true;

            if (stateDocument == StateDocument.Text)
            {
                stateDocument = StateDocument.TextUnderline;
                rtb.Document = GetText(record);
            }
            else if (stateDocument == StateDocument.TextUnderline)
            {
                stateDocument = StateDocument.Comment;
                rtb.Document = GetComment(record);
                // Подгоняем размер шрифта справки
                CorrectFontSize(rtb);
            }
            else
            {
                stateDocument = StateDocument.Text;
                rtb.FontSize = maxFontSize;
                rtb.Document = GetText(record);
                CorrectFontSize(rtb);
            }
        }
        
        /// <summary>
        /// Keyboard control during a test; outside test mode it does nothing. Left and Right choose
        /// the active side, shown by a red border, and Tab moves from left to right. While the left
        /// side is active every key is marked handled, so arrows do not move the list selection:
        /// Down and Up move the aquamarine choice and Space records it through SpaceAnswer.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!btnExamTheme.IsChecked.Value)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Left:
                    borderExamThemeLeft.BorderBrush = Brushes.Red;
                    borderExamThemeRight.BorderBrush = this.BorderBrush;
                    break;
                case Key.Right:
                    borderExamThemeRight.BorderBrush = Brushes.Red;
                    borderExamThemeLeft.BorderBrush = this.BorderBrush;
                    break;
                case Key.Tab:
                    if (borderExamThemeLeft.BorderBrush == Brushes.Red)
                    {
                        borderExamThemeRight.BorderBrush = Brushes.Red;
                        borderExamThemeLeft.BorderBrush = this.BorderBrush;
                    }
                    break;
            }

            if (borderExamThemeLeft.BorderBrush != Brushes.Red)
            {
                return;
            }
            int count = taskAttribute.Answers.Count;
            if (count <= 0)
            {
                return;
            }
            e.Handled = true;
            int i = 0;
            // Ищем текущий выбранный вариант ответов
            for (; i < count; i++)
            {
                if (taskAttribute.Answers[i].Background == Brushes.Aquamarine)
                {
                    break;
                }
            }
            // i is now the index of the aquamarine paragraph; it is cleared here and the mark is
            // set again after any move below.
            taskAttribute.Answers[i].Background = Brushes.White;

            switch (e.Key)
            {
                case Key.Down:
                    i++;
                    // Moves wrap around: with three answers, Down from the last goes to the first
                    // and Up from the first goes to the last.
                    i = i < count ? i : 0;
                    break;
                case Key.Up:
                    i--;
                    i = i < 0 ? count - 1 : i;
                    break;
            }

            taskAttribute.Answers[i].Background = Brushes.Aquamarine;
            if (e.Key == Key.Space)
            {
                SpaceAnswer(); 
            }
        }
        
        /// <summary>
        /// Records the highlighted choice as the answer to the selected row and moves on. The row
        /// turns blue, bold and disabled so it cannot be answered twice. userAnswer is the 1-based
        /// position, matching rightAnswer, and the category, theme and sort are stored with the
        /// attempt so that history can restore them.
        /// </summary>
        private void SpaceAnswer()
        {
            if (!btnExamTheme.IsChecked.Value)
            {
                return;
            }
            int count = taskAttribute.Answers.Count;
            if (count <= 0)
            {
                return;
            }
            int i = 0;
            // Ищем текущий выбранный вариант ответов
            for (; i < count; i++)
            {
                if (taskAttribute.Answers[i].Background == Brushes.Aquamarine)
                {
                    break;
                }
            }
            // Отмечаем решенную задачу в списке
            int index = listTask.SelectedIndex;
            ListBoxItem item = listTask.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            listTask.ScrollIntoView(listTask.SelectedItem);
            item.Foreground = Brushes.Blue;
            item.FontWeight = FontWeights.UltraBold;
            item.IsEnabled = false;
            // Записываем Попытку
            taskAttribute.index = listTask.SelectedIndex;
            taskAttribute.enabled = false;
            taskAttribute.userAnswer = i + 1;
            taskAttribute.font_weights = 1;
            taskAttribute.id_category = cbCategory.SelectedIndex;
            taskAttribute.id_subject = int.Parse(numTheme);
            taskAttribute.numSort = numSort;
            listTaskAttribute.Add(taskAttribute);

            // Проверяем, не последняя ли это задача
            if (listTaskAttribute.Count >= listTask.Items.Count)
            {
                //  - его задача была последняя
                btnExamTheme.IsChecked = false;
                // ExamThemeStart(false) then scores the finished test through ShowResult and saves
                // it.
                ExamThemeStart(false);
            }
            else
            {
                // Переходим к следующей задачи, которая еще не решена
                i = listTask.SelectedIndex;
                bool solved = false;
                // Searches forward with wrap-around for the next row without an attempt. With five
                // rows, row 3 just answered and rows 4 and 0 answered earlier, it tries 4, then 0,
                // and stops at 1. The loop ends because this branch runs only while there are
                // fewer attempts than rows.
                do
                {
                    i++;
                    i = (i < listTask.Items.Count) ? i : 0;
                    solved = false;
                    foreach (TaskAttribute item1 in listTaskAttribute)
                    {
                        if (item1.index == i)
                        {
                            solved = true;
                            break;
                        }
                    }
                }
                while (solved);

                // Selecting that row loads it through listTask_SelectionChanged, which also gives
                // the next question a new taskAttribute before it can be stored.
                listTask.SelectedIndex = i;
                listTask.ScrollIntoView(listTask.SelectedItem);
                IInputElement inputElement = listTask.ItemContainerGenerator.ContainerFromIndex(listTask.SelectedIndex) as IInputElement;
                if (inputElement != null)
                {
                    Keyboard.Focus(inputElement);
                }
            }
        }

        /// <summary>
        /// Scores listTaskAttribute against the whole list. changedFlag is off while it walks the
        /// rows, so moving the selection to colour each one does not reload questions. Right
        /// answers turn lime and stay disabled; wrong ones turn red and are enabled again so they
        /// can be opened for review.
        /// </summary>
        private void ShowResult(bool historyFlag)
        {
            int minIndex = 0;
            int countRight = 0;
            int total = listTask.Items.Count;
            int countAsk = listTaskAttribute.Count;
            changedFlag = false;
            foreach (TaskAttribute item in listTaskAttribute)
            {
                // Устанавливаем позицию в списке задач
                listTask.SelectedIndex = item.index;
                listTask.ScrollIntoView(listTask.SelectedItem);
                ListBoxItem listBoxItem = listTask.ItemContainerGenerator.ContainerFromIndex(item.index) as ListBoxItem;
                
                if (item.userAnswer == item.rightAnswer)
                {
                    listBoxItem.Foreground = Brushes.Lime;
                    listBoxItem.IsEnabled = item.enabled = false;
                    countRight++;
                }
                else
                {
                    listBoxItem.Foreground = Brushes.Red;
                    listBoxItem.IsEnabled = item.enabled = true;
                    minIndex = Math.Max(item.index, minIndex);
                }
                if (item.font_weights > 0)
                {
                    listBoxItem.FontWeight = FontWeights.UltraBold;
                }
            }
            string msg = "";
            if (countAsk > 0)
            {
                if (!String.Equals(numTheme, "0"))
                {
                    string str = themeName.Text;
                    int point = str.IndexOf(':');
                    msg += str.Substring(0, point != -1 ? point : str.Length) + "\n";
                }
                msg += String.Format("Отвечено: {0} из {1}\n", countAsk, total);
                // Percentages use integer division over all rows, and unanswered rows count as
                // errors: 7 right out of 20 rows with 15 answered gives "Верно: 7 (35%)" and
                // "Ошибок: 13 (65%)".
                int percent = (countRight * 100) / total;
                msg += String.Format("Верно: {0} ({1}%)\n", countRight, percent);
                msg += String.Format("Ошибок: {0} ({1}%)", (total - countRight), 100 - percent);
                
                // Запоминаем первый невыделенный элемент
                foreach (TaskAttribute item in listTaskAttribute)
                {
                    // minIndex was first raised to the largest wrong index and is now lowered to
                    // the smallest, so it ends on the first wrong row; e.g. wrong rows 2 and 5
                    // give 5, then 2. With no wrong answers it stays 0.
                    if (item.enabled)
                    {
                        minIndex = Math.Min(item.index, minIndex);
                    }
                }
                // At or below limitLower the banner is red, up to and including limitMiddle
                // yellow, above that green.
                if (percent <= reportSettings.limitLower)
                {
                    TextResult.Background = Brushes.Red;
                    TextResult.Foreground = Brushes.White;
                }
                else if (percent > reportSettings.limitLower &&
                       percent <= reportSettings.limitMiddle)
                {
                    TextResult.Background = Brushes.Yellow;
                    TextResult.Foreground = Brushes.Black;
                }
                else
                {
                    TextResult.Background = Brushes.Green;
                    TextResult.Foreground = Brushes.White;
                }
            }
            // Only a new test is saved; replaying history passes historyFlag true and skips this
            // block.
            if (!historyFlag && listTaskAttribute.Count > 0)
            {
                // Регистрация результатов в базе данных
                string categoryTitle = categoryName;
                if (categoryName is String)
                {
                    // All and OnlyCD get readable titles, while AB and CD keep their enum names;
                    // the theme title then loses its quotes and gets the category in brackets.
                    switch (categoryName)
                    {
                        case "All":
                            categoryTitle = "AB+CD";
                            break;
                        case "OnlyCD":
                            categoryTitle = "Только CD";
                            break;
                    }
                }
                // Записываем результаты в таблицу
                string themeTest = themeName.Text.Replace("\"", "") +
                    String.Format(" ({0})", categoryTitle);
                Hashtable hashtable = new Hashtable();
                hashtable.Add("theme", themeTest);
                hashtable.Add("count", countAsk);
                hashtable.Add("total", total);
                hashtable.Add("right", countRight);
                // SaveResult returns the name of the table it wrote; the first digit run in that
                // name is the attempt number put at the top of the banner.
                string tableName = resultDB.SaveResult(listTaskAttribute, hashtable);
                Regex reg = new Regex(@"\d+");
                MatchCollection matches = reg.Matches(tableName);
                // Пустое имя - попытка не сохранена, AddTable уже сообщил об ошибке
                if (matches.Count > 0)
                    msg = String.Format("{0} {1}\n", "Попытка", int.Parse(matches[0].Value)) + msg;
            }
            if (countAsk > 0)
            {
                // When this makes the banner visible, TextResult_IsVisibleChanged refreshes the
                // history combo so it includes the new attempt.
                TextResult.Visibility = Visibility.Visible;
            }
            TextResult.Text = msg;
            changedFlag = true;
            // Selecting minIndex with changedFlag back on loads that row, and outside test mode
            // GetText colours its recorded answer.
            listTask.SelectedIndex = minIndex;
            listTask.ScrollIntoView(listTask.SelectedItem);
            IInputElement inputElement = listTask.ItemContainerGenerator.ContainerFromIndex(listTask.SelectedIndex) as IInputElement;
            if (inputElement != null)
            {
                Keyboard.Focus(inputElement);
            }  
        }

        private void btnExamTheme_Click(object sender, RoutedEventArgs e)
        {
            ExamThemeStart(false); 
        }

        private void btnExamThemeSelect_Click(object sender, RoutedEventArgs e)
        {
            // rtb can take keyboard focus only while this toggle is checked.
            rtb.Focusable = btnExamThemeSelect.IsChecked.Value;
        }

        /// <summary>
        /// Called after the test toggle changes: checked fills the list for a new test or a history
        /// replay, unchecked scores it. If FillTasks refused, the toggle is switched back off, both
        /// borders are reset and fillThemeFlag is set true for the next run.
        /// </summary>
        private void ExamThemeStart(bool historyFlag)
        {
            bool examMode = btnExamTheme.IsChecked.Value;
            if (examMode)
            {
                // Режим предэкзамена
                borderExamThemeLeft.BorderBrush = Brushes.Red;
                borderExamThemeRight.BorderBrush = this.BorderBrush;
                FillTasks(historyFlag);
            }
            else
            {
                // Закончен режим предэкзамена
                borderExamThemeRight.BorderBrush = this.BorderBrush;
                borderExamThemeLeft.BorderBrush = this.BorderBrush;
                ShowResult(historyFlag);
            }
            if (!fillThemeFlag)
            {
                // Ошибка в FillTask
                btnExamTheme.IsChecked = examMode = false;
                borderExamThemeRight.BorderBrush = this.BorderBrush;
                borderExamThemeLeft.BorderBrush = this.BorderBrush;
                fillThemeFlag = true;
            }
            // Должно быть так:
            // btnExamTheme.IsChecked == false - кнопки доступны
            // btnExamTheme.IsChecked == true - кнопки недоступны
            btnApply.IsEnabled = cbCategory.IsEnabled = btnTheme.IsEnabled = !examMode;
            mainMenu.IsEnabled = !examMode;
        }

        /// <summary>
        /// In test mode the pointer also picks the active side: entering the left panel makes it
        /// active, leaving makes the right side active, which decides whether Window_PreviewKeyDown
        /// acts on keys.
        /// </summary>
        private void DockPanelLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            if (btnExamTheme.IsChecked.Value)
            {
                borderExamThemeLeft.BorderBrush = Brushes.Red;
                borderExamThemeRight.BorderBrush = this.BorderBrush;
            }
        }

        private void DockPanelLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            if (btnExamTheme.IsChecked.Value)
            {
                borderExamThemeRight.BorderBrush = Brushes.Red;
                borderExamThemeLeft.BorderBrush = this.BorderBrush;
            }
        }

        private void rtb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Only a double click with the left button still pressed records an answer.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // Двойной щелчок левой кнопкой равносилен пробелу
            SpaceAnswer();
        }
        
        private void TextResult_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refills the history list whenever the result banner appears or disappears; the combo
            // follows the banner's visibility only once it lists at least two attempts.
            Fill_cbHistory();
            if (cbHistory.Items.Count > 3) // "История" + Test2 = cbHistory.Items.Count > 3
            {
                cbHistory.Visibility = TextResult.Visibility;
            }
        }

        /// <summary>
        /// Rebuilds the history combo: a disabled "История" header, one item per result table named
        /// after the table and labelled "Попытка N" from the first digit run in its name, and
        /// "Очистить" only when at least one attempt exists. A table name without digits makes
        /// matches[0] throw.
        /// </summary>
        private void Fill_cbHistory()
        {
            ComboBoxItem item = new ComboBoxItem();
            cbHistory.Items.Clear();
            item.Content = "История";
            item.IsEnabled = false;
            cbHistory.Items.Add(item);
            // Получаем список результатов тестирований
            cbHistory.SelectedIndex = 0;
            List<string> tableNames = resultDB.TableNames;
            MatchCollection matches;
            Regex regex; 
            string value;
            foreach (string tableName in tableNames)
            {
                item = new ComboBoxItem();
                item.Name = tableName;
                regex = new Regex(@"\d+");
                matches = regex.Matches(tableName);
                value = String.Format("{0} {1}", "Попытка", int.Parse(matches[0].Value));
                item.Content = value;
                cbHistory.Items.Add(item);
            }
            item = new ComboBoxItem();
            item.Content = "Очистить";
            item.Name = "Clear";
            if (cbHistory.Items.Count > 1)
            {
                cbHistory.Items.Add(item);
            }
        }

        /// <summary>
        /// Acts on the item chosen when the drop-down closes; the header has an empty Name, so
        /// picking it only refocuses the list.
        /// </summary>
        private void cbHistory_DropDownClosed(object sender, EventArgs e)
        {
            int index = cbHistory.SelectedIndex;

            string name = (cbHistory.SelectedItem as ComboBoxItem).Name;
            // Clear asks for confirmation with No as the default, returns the combo to the header,
            // and on Yes deletes the stored results and resets the task view.
            if (name == "Clear")
            {
                // Пользователь выбрал очистку истории
                System.Windows.Forms.DialogResult msg = System.Windows.Forms.MessageBox.Show("Удалить всю текущую историю тестов?",
                    "Очистить историю тестов", System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question,
                    System.Windows.Forms.MessageBoxDefaultButton.Button2);
                cbHistory.SelectedIndex = 0;
                if (msg == System.Windows.Forms.DialogResult.Yes)
                {
                    resultDB.DeleteDB();
                    restoreTasks();
                }
            }
            else if (name.IndexOf("Test") != -1)
            {
                // Пользователь выбрал историю тестировании
                resultDB.GetHistory(listTaskAttribute, name);
                // Устанавливаем фильтры
                cbCategory.SelectedIndex = listTaskAttribute[0].id_category;
                // GetHistory filled listTaskAttribute; the first attempt's category index, theme
                // and sort number restore the filters. Setting the category fires
                // cbCategory_SelectionChanged when the index differs.
                numTheme = listTaskAttribute[0].id_subject.ToString();
                foreach (MenuItem item in MenuSort.Items)
                {
                    item.IsChecked = false;
                }
                (MenuSort.Items[listTaskAttribute[0].numSort - 1] as MenuItem).IsChecked = true;
                // Заполняем задачи и выбираем режим предэкзамена
                FillTasks(true);
                // FillTasks(true) keeps the loaded attempts; with the toggle off,
                // ExamThemeStart(true) scores them through ShowResult without saving another
                // attempt, and the combo then shows the chosen entry again.
                ExamThemeStart(true);
                cbHistory.SelectedIndex = index;
            }
            listTask.Focus();
        }
        #endregion


        #region Работа с пунктом "Отчет" и "Файл"
        /// <summary>
        /// Needs at least the header plus one more item in the history combo. Writes Report.pdf to
        /// the desktop from resultDB.GetResultPDF() and shows it in the PDF viewer; the wait cursor
        /// set here is reset by the Shown handler or on failure.
        /// </summary>
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            if (cbHistory.Items.Count < 2)
            {
                // ("История" + Test2) = cbHistory.Items.Count < 2)
                System.Windows.Forms.MessageBox.Show(
                    "Пройдите хотя бы один тест!", "Нет данных для отчета",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            }

            // Запрос выполняется медленно, нужно показать курсор занятости
            this.Cursor = Cursors.Wait;

            // Создание pdf
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // A failure while building the file, for example when another program holds
            // Report.pdf, shows a message and leaves the viewer closed.
            string filename = "Report.pdf";
            string path = Path.Combine(desktopPath, filename);
            CreatePdf.ExecutePdf executePdf;
            try
            {
                // try - (файл может быть занят в данный момент)
                executePdf = new CreatePdf.ExecutePdf(path, resultDB.GetResultPDF());
                executePdf.Start();
            }
            catch 
            {
                System.Windows.Forms.MessageBox.Show(
                    String.Format("Не могу обновить файл отчета {0}\nна рабочем столе! Возможно, что этот\nфайл занят другим приложением!",
                    filename), "Ошибка при сохранении отчета",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                this.Cursor = Cursors.Arrow;
                return;
            }   
            
            // Отображение окна с файлом pdf
            FormsPdfViewer frmPdfViewer = new FormsPdfViewer();
            frmPdfViewer.FileName = path;
            // The viewer title gets the quoted file name, which frmPdfViewer_FormClosing reads
            // back as the last space-separated word.
            frmPdfViewer.Load += (sender1, e1) =>
                {
                    frmPdfViewer.acrobat.Navigate(new Uri(path), false);
                    frmPdfViewer.Text += String.Format(" \"{0}\"", filename);
                };
            frmPdfViewer.FormClosing += frmPdfViewer_FormClosing;
            frmPdfViewer.Shown += frmPdfViewer_Shown;
            frmPdfViewer.ShowDialog();
        }

        private void frmPdfViewer_Shown(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Closing the report asks whether to keep a copy: No closes, Cancel (the default) keeps
        /// the viewer open, Yes offers a Save dialog and copies the desktop report to the chosen
        /// file, overwriting it.
        /// </summary>
        private void frmPdfViewer_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            FormsPdfViewer frm = sender as FormsPdfViewer;
            string[] strs = frm.Text.Split(' ');
            System.Windows.Forms.DialogResult dialog =  System.Windows.Forms.MessageBox.Show(
                String.Format("Файл {0} создан на рабочем столе.\nСохранить этот файл под другим именем?",
                    strs[strs.Length - 1]),
                "Сохранить как...",
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                    System.Windows.Forms.MessageBoxIcon.Question,
                    System.Windows.Forms.MessageBoxDefaultButton.Button3);
            if (dialog == System.Windows.Forms.DialogResult.No)
            {
                return;
            }
            if (dialog == System.Windows.Forms.DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            string name;
            string[] array;
            DateTime date = DateTime.Today;

            // Default name is year_month_day_hour_minute.pdf with the hour unpadded and the minute
            // padded to two digits, e.g. hour 9 and minute 7 end in "_9_07.pdf".
            name = date.ToString("dd.MM.yyyy");
            array = name.Split('.');
            name = array[2] + "_" + array[1] + "_" + array[0];
            name += "_" + DateTime.Now.Hour.ToString() + "_";
            var str = DateTime.Now.Minute.ToString();
            name += (str.Length < 2 ? "0" + str : str) + ".pdf";
            
            dlg.FileName = name;
            dlg.Filter = "Файлы PDF|*.pdf";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                File.Copy(frm.FileName, dlg.FileName, true);
            }
        }

        /// <summary>
        /// Shows any chosen PDF in the viewer; a cancelled dialog leaves FileName empty and nothing
        /// opens. No closing handler is attached, so closing this viewer asks nothing.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Файлы PDF|*.pdf";
            dlg.ShowDialog();
            string path = dlg.FileName;
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            FormsPdfViewer frmPdfViewer = new FormsPdfViewer();
            frmPdfViewer.Load += (sender1, e1) =>
                {
                    frmPdfViewer.acrobat.Navigate(new Uri(path), false);
                    string filename = Path.GetFileName(path);
                    frmPdfViewer.Text += String.Format(" \"{0}\"", filename);
                };
            frmPdfViewer.ShowDialog();
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Form frm = new FormSettingsReport();
            frm.ShowDialog();
        }

        #endregion


        #region Атрибуты попытки решения задачи

        /// <summary>
        /// One answered question of a test; SaveResult stores lists of these and GetHistory fills
        /// them back in for replay.
        /// </summary>
        public class TaskAttribute
        {
            public TaskAttribute()
            {
                // Answers starts empty; GetText fills it with the answer paragraphs only in test
                // mode.
                Answers = new List<Paragraph>();
            }

            /// <summary>
            /// Whether the list row is enabled: false after answering and for right answers, true
            /// for wrong ones after scoring, which also picks the row ShowResult returns to.
            /// </summary>
            public bool enabled { get; set; }

            /// <summary>
            /// Row position in listTask, and so in subRecords, when the question was answered.
            /// </summary>
            public int index { get; set; }

            public int card { get; set; }

            public int numbers_in_card { get; set; }

            /// <summary>
            /// 1-based position of the chosen answer, compared directly with rightAnswer.
            /// </summary>
            public int userAnswer { get; set; }

            public int rightAnswer { get; set; }

            public List<Paragraph> Answers { get; set; }

            /// <summary>
            /// Set to 1 by SpaceAnswer; any value above 0 makes ShowResult draw the row bold.
            /// </summary>
            public int font_weights { get; set; }

            /// <summary>
            /// 1-based position of the sort menu item, used to check that item again when history
            /// is replayed.
            /// </summary>
            public int numSort { get; set; }

            /// <summary>
            /// Index of the category combo item, not an enum value.
            /// </summary>
            public int id_category { get; set; }

            /// <summary>
            /// Theme number, with 0 meaning all themes.
            /// </summary>
            public int id_subject { get; set; }
        }

        #endregion
    }
}
