/*
 * Help window sized as a square of 80% of the maximized primary screen height. On load it hides
 * the registration tab when the install is licensed, by key file or by registry MAC hash, and
 * otherwise selects that tab. The print button sends the first page of the "account" FlowDocument
 * resource to the chosen printer through an XPS writer, with fixed margins.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;

namespace ExamBook
{
    /// <summary>
    /// Interaction logic for WindowHelp.xaml
    /// </summary>
    public partial class WindowHelp : Window
    {
        public WindowHelp()
        {
            InitializeComponent();

            double mh = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
            // A 1000-unit maximized height gives an 800 by 800 window.
            mh = mh - (mh * 0.20);
            this.Width = this.Height = mh;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The || short-circuits, so the registry is read only if the key file check fails.
            // Building UserSettings reads the settings file, and building Greca queries the
            // database.
            bool con = new Greca(new UserSettings().IdAnchor).CheckKeyFile() ||
                       Greca.LoadRegedit()["Greca"].Trim() == Code.Computing.GetHashMacAddress().Trim();

            if (con)
            {
                this.RegItem.Visibility = Visibility.Collapsed;
                this.Title = "Лицензионное соглашение";
            }
            else
            {
                // When the install is unlicensed, the registration tab is opened at once.
                this.RegItem.IsSelected = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.PrintSingleFlowContentDocument();
        }

        private void PrintSingleFlowContentDocument()
        {
            PrintDialog printDialog = new PrintDialog();
            bool? dialogResult = printDialog.ShowDialog();
            // Only an explicit false cancels printing. A null result proceeds.
            if (dialogResult == false)
            {
                return;
            }

            System.Printing.PrintQueue printQueue = printDialog.PrintQueue;
            
            System.Windows.Xps.XpsDocumentWriter xpsdw =
                     System.Printing.PrintQueue.CreateXpsDocumentWriter(printQueue);

            var flowDocument = this.TryFindResource("account") as FlowDocument;

            IDocumentPaginatorSource idpSource = flowDocument;

            DocumentPaginator paginator = idpSource.DocumentPaginator;

            Visual toPrint = this.AdjustFlowDocumentToPage(paginator, printQueue);

            xpsdw.Write(toPrint);
        }

        private Visual AdjustFlowDocumentToPage(DocumentPaginator idp, System.Printing.PrintQueue pq)
        {
            System.Printing.PrintTicket pt = pq.UserPrintTicket;

            // PageMediaSize is in 1/96-inch units. The cast from a nullable double throws when the
            // ticket has no size.
            double width = (double)pt.PageMediaSize.Width;
            double height = (double)pt.PageMediaSize.Height;

            // At 96 units per inch, side margins are 1.25 inches and top and bottom margins are 1
            // inch.
            double marginLeft = 120.0;
            double marginRight = 120.0;
            double marginTop = 96.0;
            double marginBottom = 96.0;

            double contentWidth = width - marginLeft - marginRight;
            double contentHeight = height - marginTop - marginBottom;
            // An A4 page of about 793.7 by 1122.5 units gives a content area of about 553.7 by
            // 930.5.
            idp.PageSize = new System.Windows.Size(contentWidth, contentHeight);

            // Only page 0 is printed, and any further pages are dropped.
            var firstPage = idp.GetPage(0);

            ContainerVisual toPrint = new ContainerVisual();

            toPrint.Children.Add(firstPage.Visual);
            // The translation moves the page content inside the left and top margins.
            toPrint.Transform = new TranslateTransform(marginLeft, marginTop);

            return toPrint;
        }
    }
}
