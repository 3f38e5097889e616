/*
 * A window that shows a local HTML menu of video lessons in a hosted WinForms WebBrowser and plays
 * the .mp4 links it intercepts. Depending on the radio button, a video goes either to the shell's
 * default handler or into an embedded libvlc player drawn on a WinForms panel that replaces the
 * browser. For the embedded path, the UI is switched and any old player is stopped. A new panel
 * with a black loading overlay is put in, libvlc is started on a worker thread, and playback
 * starts back on the dispatcher thread. A WinForms timer then polls the player to hide the overlay
 * and show an end screen. While a video is shown, closing the window only returns to the menu, and
 * the shared libvlc instance is released when the window finally closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;

using Timer = System.Windows.Forms.Timer;
using Panel = System.Windows.Forms.Panel;
using Label = System.Windows.Forms.Label;
using WebBrowser = System.Windows.Forms.WebBrowser;
using WebBrowserNavigatingEventArgs = System.Windows.Forms.WebBrowserNavigatingEventArgs;

using System.Net;
using System.Net.NetworkInformation;

using WinForms = System.Windows.Forms;

namespace ExamBook
{
    public partial class WindowVideos : Window
    {
        /// <summary>
        /// Replaced on every embedded play; VLC draws into this panel's window handle.
        /// </summary>
        private WinForms.Panel panelHost;       // контейнер для видео
        private WinForms.WebBrowser browse;     // браузер меню видеоуроков
        private Label lblLoading;               // "Загрузка видео, подождите"
        /// <summary>
        /// Polls playback state on the UI thread; created per play and dropped by StopVlc.
        /// </summary>
        private Timer playCheckTimer;           // проверка отключения видео
        private WinForms.Panel overlay;        // цветной фон + текст поверх панели видео
        /// <summary>
        /// Set only on the embedded VLC path and cleared by the back button; the Closing handler
        /// reads it.
        /// </summary>
        private bool isVideoMode = false; // было ли запущено видео внутри панели

        /// <summary>
        /// One libvlc instance created lazily and kept until the window closes.
        /// </summary>
        private IntPtr vlcInstance = IntPtr.Zero;
        /// <summary>
        /// Player and media handles belong to a single play; StopVlc releases both and sets them
        /// back to zero.
        /// </summary>
        private IntPtr vlcPlayer = IntPtr.Zero;
        private IntPtr vlcMedia = IntPtr.Zero;



        public WindowVideos()
        {
            // Must run first, because the browser setup uses hostBrowser and btnBrowser from the
            // XAML.
            InitializeComponent();
            InitializeBrowser();

            // Блокируем окно при запущенном видео
            this.Closing += WindowVideos_Closing;
            this.Closed += WindowVideos_Closed;
        }

        private void InitializeBrowser()
        {
            browse = new WebBrowser();
            browse.Dock = WinForms.DockStyle.Fill;
            hostBrowser.Child = browse;

            // Subscribed before Navigate so every navigation, including link clicks in the menu,
            // passes through the handler.
            browse.Navigating += Browse_Navigating;

            string url = System.IO.Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                @"Data\PDD\VideoAutoInLineNew.htm");


            // Uri turns the local path into a file URI that the browser can load.
            browse.Navigate(new Uri(url));
            btnBrowser.Visibility = Visibility.Collapsed;
        }

        private void Browse_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string url = e.Url.AbsoluteUri;

            // Only links ending in .mp4, in any letter case, are taken over; every other
            // navigation goes on inside the browser as usual.
            if (url.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase))
            {
                // Cancelling stops the browser from downloading or opening the file itself.
                e.Cancel = true;

                // Заголовок
                var link = browse.Document.ActiveElement;
                // Walks up from the focused element to the nearest anchor; if there is none, the
                // title label keeps its previous text.
                while (link != null && link.TagName != "A")
                    link = link.Parent;
                if (link != null)
                    lblVideoTitle.Content = link.InnerText.Trim();

                // Запускаем видео в выбранной панели
                if (rbMotor1.IsChecked == true)
                {
                    PlayVideoVlc(url);
                }
                else
                {
                    // Used whenever the first engine button is not checked.
                    PlayVideoSystem(url);
                }
            }
        }
        /// <summary>
        /// Runs on a worker thread; the early return makes repeated plays reuse one libvlc
        /// instance. Synchronized, so two quick plays do not both create one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void InitVlc()
        {
            if (vlcInstance != IntPtr.Zero)
                return;

            // libvlc is expected in a VLC folder next to the executable, with its plugins in a
            // subfolder.
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string vlcPath = Path.Combine(baseDir, "VLC");      // папка VLC рядом с exe
            string pluginPath = Path.Combine(vlcPath, "plugins"); // плагины внутри VLC

            // Добавляем папку VLC в PATH, чтобы libvlc.dll нашёл свои DLL
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            Environment.SetEnvironmentVariable(
                "PATH",
                path + ";" + vlcPath
            );

            string[] vlcArgs =
            {
                "--plugin-path=" + pluginPath,   // правильный путь к плагинам
                "--quiet",
                "--no-video-title-show",
                "--avcodec-hw=none",             // отключаем аппаратное декодирование
                "--vout=directdraw",             // лучше Direct3D на Win7/XP
                "--no-direct3d11",
                "--no-video-deco",
                "--no-embedded-video"
            };

            // If this yields IntPtr.Zero, the check at the top lets the next play try again.
            vlcInstance = VlcInterop.libvlc_new(vlcArgs.Length, vlcArgs);
        }



        private void PlayVideoVlc(string url)
        {
            // Заменяем содержимое браузера на панель
            isVideoMode = true;
            PrepareUiForVideo();
            // Releases the previous player and timer before their panel is replaced.
            StopVlc();

            panelHost = new Panel
            {
                Dock = WinForms.DockStyle.Fill
            };
            hostBrowser.Child = panelHost;

            CreateLoadingOverlay();            // поверх панели покажем фон + текст
            // Paints the black overlay at once, before the worker thread starts.
            panelHost.Refresh();          // сразу отрисовать фон

            // Запуск VLC в фоне
            Panel panel = panelHost;
            // Creating the libvlc instance loads plugins and can take time, so it runs off the UI
            // thread.
            Thread t = new Thread(() =>
            {
                InitVlc();

                // Invoke returns to the UI thread, which StartVlc needs for the panel handle and
                // for a WinForms timer that ticks on that thread.
                this.Dispatcher.Invoke(() =>
                {
                    // Пока шла загрузка, пользователь мог вернуться к списку, закрыть окно или
                    // запустить другое видео: тогда эта панель уже не показана и плеер не нужен.
                    if (hostBrowser.Child == panel)
                        StartVlc(url);
                });
            });

            t.IsBackground = true;
            // Set before Start, since the apartment state cannot be changed once the thread is
            // running.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }



        private void StartVlc(string url)
        {
            // The intercepted absolute URI is given to libvlc as a location, so file and network
            // links both go through it.
            vlcMedia = VlcInterop.libvlc_media_new_location(vlcInstance, url);
            vlcPlayer = VlcInterop.libvlc_media_player_new_from_media(vlcMedia);

            VlcInterop.libvlc_audio_set_volume(vlcPlayer, 150);
            // Makes VLC render into the hosted panel instead of opening its own window.
            VlcInterop.libvlc_media_player_set_hwnd(vlcPlayer, panelHost.Handle);

            VlcInterop.libvlc_media_player_play(vlcPlayer);


            // A WinForms timer, so the tick handler can touch the overlay and panels directly.
            playCheckTimer = new Timer();
            playCheckTimer.Interval = 300;

            // Local to this play, to tell "not started yet" from "finished", since is_playing
            // returns 0 in both cases. For example, ticks reading 0, 0, 1 hide the overlay on the
            // third tick, and a later 0 counts as the end.
            bool videoStarted = false;

            playCheckTimer.Tick += (s, e) =>
            {
                // Skips a tick that comes after StopVlc has released the player.
                if (vlcPlayer == IntPtr.Zero)
                    return;

                int playing = VlcInterop.libvlc_media_player_is_playing(vlcPlayer); // 0 или 1

                // Видео реально пошло — убираем загрузку
                if (!videoStarted && playing == 1)
                {
                    videoStarted = true;
                    overlay.Hide();
                }

                // Видео реально закончилось
                if (videoStarted && playing == 0)
                {

                    playCheckTimer.Stop();
                    // Stops the timer first, so the end screen is shown only once.
                    ShowEndBackground();
                }
            };

            playCheckTimer.Start();
        }



        /// <summary>
        /// Passes the URL to the shell's default handler. The window stays on the menu and
        /// isVideoMode is not set, so closing is not blocked.
        /// </summary>
        private void PlayVideoSystem(string url)
        {
            // запускаем видео системным плеером
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }

        private void PrepareUiForVideo()
        {
            btnBrowser.Visibility = Visibility.Visible;
            lblVideoTitle.Visibility = Visibility.Visible;

            rbMotor1.Visibility = Visibility.Collapsed;
            rbMotor2.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Also called from the Closing handler with null arguments, so it must not use sender or
        /// e.
        /// </summary>
        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            isVideoMode = false;
            btnBrowser.Visibility = Visibility.Collapsed;
            lblVideoTitle.Visibility = Visibility.Collapsed;

            rbMotor2.Visibility = Visibility.Visible;
            rbMotor1.Visibility = Visibility.Visible;

            // Stopped before the browser is put back, so no player keeps drawing into the detached
            // panel.
            StopVlc();
            hostBrowser.Child = browse;
            browse.Focus();
        }

        /// <summary>
        /// The timer is stopped first so no tick queries a player being released, and the player is
        /// released before its media. Every handle is zeroed, so repeated calls do nothing; the
        /// shared instance is left alive.
        /// </summary>
        private void StopVlc()
        {
            if (playCheckTimer != null)
            {
                playCheckTimer.Stop();
                playCheckTimer = null;
            }

            if (vlcPlayer != IntPtr.Zero)
            {
                VlcInterop.libvlc_media_player_stop(vlcPlayer);
                VlcInterop.libvlc_media_player_release(vlcPlayer);
                vlcPlayer = IntPtr.Zero;
            }

            if (vlcMedia != IntPtr.Zero)
            {
                VlcInterop.libvlc_media_release(vlcMedia);
                vlcMedia = IntPtr.Zero;
            }
        }

        // --- ЗАЩИТА ОТ ЗАКРЫТИЯ ОКНА ВО ВРЕМЯ ВИДЕО ---
        private void WindowVideos_Closing(object sender, CancelEventArgs e)
        {
            // Only in embedded video mode: the first close attempt returns to the menu and a
            // second one really closes the window.
            if (isVideoMode)
            {
                e.Cancel = true; // запрещаем закрытие
                btnBrowser_Click(null, null); // показываем браузер
            }
        }

        /// <summary>
        /// The libvlc instance lives as long as the window and is released when it closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void WindowVideos_Closed(object sender, EventArgs e)
        {
            // Synchronized like InitVlc, so it cannot release the instance while a worker thread
            // is in the middle of creating it.
            if (vlcInstance != IntPtr.Zero)
            {
                VlcInterop.libvlc_release(vlcInstance);
                vlcInstance = IntPtr.Zero;
            }
        }

        // --- ФОН С ЗАГРУЗКОЙ ---

        private void CreateLoadingOverlay()
        {
            // Black full-size cover for the area VLC will draw into; its text is set by the
            // connectivity check.
            overlay = new Panel();
            overlay.Dock = System.Windows.Forms.DockStyle.Fill;
            overlay.BackColor = System.Drawing.Color.Black;

            lblLoading = new Label();
            lblLoading.ForeColor = System.Drawing.Color.White;
            lblLoading.Font = new System.Drawing.Font("Arial", 26, System.Drawing.FontStyle.Bold);
            lblLoading.AutoSize = false;
            lblLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            lblLoading.TextAlign = ContentAlignment.MiddleCenter;
            overlay.Controls.Add(lblLoading);

            panelHost.Controls.Add(overlay);
            // Keeps the overlay above any other controls on the panel until playback starts.
            overlay.BringToFront();
            // The check only changes the overlay text; the player is started whatever it finds.
            CheckInternetAsync();
        }


        private void CheckInternetAsync()
        {
            lblLoading.Text = "Проверка подключения...";
            overlay.BringToFront(); // показываем текст сразу

            // The checks can block for seconds, so they run on a background thread that will not
            // keep the process alive.
            Thread t = new Thread(() =>
            {
                bool hasNet = HasInternetSmart();

                this.Dispatcher.Invoke(() =>
                {
                    // Runs on the UI thread through Invoke, so it can change the label text.
                    if (!hasNet)
                    {
                        // Нет интернета — показываем сообщение
                        lblLoading.Text = "Нет подключения к Интернету!\nПроверьте соединение.";
                        return;
                    }

                    // Интернет есть — показываем "Идет загрузка..."
                    lblLoading.Text = "Ждите, идет загрузка видео...";
                });
            });

            t.IsBackground = true;
            t.Start();
        }

        private bool HasInternetSmart()
        {
            // The checks short-circuit in order and any success counts. In the worst case the wait
            // is the DNS timeout plus 1.5 s for the ping plus 3 s for HTTP.
            return HasInternet_Dns() || HasInternet_Ping() || HasInternet_Http();
        }

        private bool HasInternet_Dns()
        {
            try
            {
                // Any resolution failure, including a timeout, is caught and reported as no
                // connection.
                System.Net.Dns.GetHostEntry("google.com");
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool HasInternet_Ping()
        {
            try
            {
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                // Waits up to 1500 ms; only a Success status counts, so timeouts and unreachable
                // replies give false.
                System.Net.NetworkInformation.PingReply reply = ping.Send("8.8.8.8", 1500);
                return reply.Status == System.Net.NetworkInformation.IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        private bool HasInternet()
        {
            // Быстрая проверка Windows
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                return false;

            return HasInternet_Http();
        }


        private bool HasInternet_Http()
        {
            try
            {
                // A HEAD request avoids downloading the page body, and the timeout caps the wait
                // at 3 seconds.
                var req = (HttpWebRequest)WebRequest.Create("http://www.google.com");
                req.Timeout = 3000;
                req.Method = "HEAD";

                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    // Only status 200 counts; error statuses throw a WebException, which the catch
                    // turns into false.
                    return resp.StatusCode == HttpStatusCode.OK;
                }
            }
            catch
            {
                return false;
            }
        }

        private void ShowEndBackground()
        {
            // Releases the finished player; the window stays in video mode until the user presses
            // the back button.
            StopVlc();

            // A new black panel with a centred end message, added to the same host panel where the
            // video was drawn.
            var endPanel = new WinForms.Panel();
            endPanel.Dock = WinForms.DockStyle.Fill;
            endPanel.BackColor = System.Drawing.Color.Black;

            var endLabel = new WinForms.Label();
            endLabel.Text = "КОНЕЦ ВИДЕОУРОКА";
            endLabel.ForeColor = System.Drawing.Color.White;
            endLabel.Font = new System.Drawing.Font("Arial", 36, System.Drawing.FontStyle.Bold);
            endLabel.Dock = WinForms.DockStyle.Fill;
            endLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            endPanel.Controls.Add(endLabel);
            panelHost.Controls.Add(endPanel);
        }
    }
}
