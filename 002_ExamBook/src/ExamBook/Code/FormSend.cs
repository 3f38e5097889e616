/*
 * Runs the activation dialog. Its tabs offer a numeric key (tabPage1 or the SMS tab), a coupon
 * key, or web payment followed by a check of whether it arrived. The constructor puts a read-only
 * WPF RichTextBox, filled from a named FlowDocument resource, into each tab's ElementHost. Going
 * by the size of the file named by the PathDB connection string, it either opens on the web tab or
 * drops the coupon and web tabs. The caller sets RegNumber before showing the form, and Shown
 * copies it into the display. Results leave through DialogResult, the public key boxes and Tag.
 */
namespace ExamBook.Code
{
    using System;
    using System.Drawing;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Forms;

    public partial class FormSend : Form
    {
        /// <summary>
        /// Set only through RegNumber and read once, in FormSend_Shown; string.Format shows a null
        /// number as just the two padding spaces.
        /// </summary>
        private string regNumber = null;
        /// <summary>
        /// Element found under the "RegNumber" resource key in ContextDisk; FormSend_Shown writes
        /// the registration number into it, so ContextDisk must have run first.
        /// </summary>
        private TextBlock textBlock;
        /// <summary>
        /// Written by IsNumber_KeyDown and read by both KeyPress handlers; this works because
        /// WinForms raises KeyDown before the KeyPress of the same keystroke, so each character is
        /// judged by the key that produced it.
        /// </summary>
        private bool isNumber = false;
        // Одна подсказка "Только цифры" на форму, а не новая на каждое нажатие
        private System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

        /// <summary>
        /// Write-only; it must be set before the form is shown, since the Shown handler is its only
        /// reader.
        /// </summary>
        public string RegNumber
        {
            set { regNumber = value; }
        }

        public FormSend()
        {
            // Must come first: it creates the ElementHosts the Context methods fill and the tab
            // pages that are selected or removed below.
            InitializeComponent();

            ContextDisk();
            ContextSms();
            ContextCoupon();
            ContextWeb();

            // The relative path is joined to the current working directory, not the executable's
            // folder, so the result depends on where the process was started.
            string fullname = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), System.Configuration.ConfigurationManager.ConnectionStrings["PathDB"].ConnectionString);
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fullname);
            // Whole units of 1,000,000 bytes, rounded down. 99,999,999 bytes gives 99 and selects
            // the web tab; 250,000,000 gives 250 and keeps only tabs 1 and 3. FileInfo.Length
            // throws if the file does not exist.
            long fSize = fileInfo.Length / 1000000L;

            // 0 - Web
            // 1 - Обычная копия
            if (fSize < 100)
            {
                tabControl1.SelectedTab = tabPage4;
                btnWebPayment.Focus();
            }
            else
            {
                // With the coupon and web tabs gone, neither btnCheckPayment_Click nor
                // btnCouponOK_Click can be reached in this branch.
                tabControl1.TabPages.Remove(tabPage2);
                tabControl1.TabPages.Remove(tabPage4);
                tabControl1.SelectedTab = tabPage1;
                hostSMS.Focus();
            }

            // OwnerDrawFixed is what makes tabControl1_DrawItem run at all; the handler then
            // paints every header itself.
            this.tabControl1.Appearance = TabAppearance.FlatButtons;
            this.tabControl1.DrawItem += new DrawItemEventHandler(tabControl1_DrawItem);
            this.tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Paints each tab header. The selected one is green with a bold underlined font, the
        /// others are yellow with a regular font, and the text colour comes from the page's
        /// ForeColor.
        /// </summary>
        private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            Color color_bkg;
            System.Drawing.Font font;

            // The handler runs on every repaint, so the focus calls below move the keyboard focus
            // to the selected page's hosted element only while the focus is outside that page:
            // a key box being typed in keeps it.
            if (e.Index == tabControl1.SelectedIndex)
            {
                color_bkg = Color.LawnGreen;
                // A new Font is created on every draw call, and the brush below is too; both are
                // disposed once the tab is drawn.
                font = new System.Drawing.Font(Font.Name, 14, FontStyle.Bold | FontStyle.Underline);

                if (!tabControl1.SelectedTab.ContainsFocus)
                {
                    if (tabControl1.SelectedTab == tabPage1)
                    {
                        hostSMS.Focus();
                    }
                    else if (tabControl1.SelectedTab == tabPage2)
                    {
                        hostCoupon.Focus();
                    }
                    else if (tabControl1.SelectedTab == tabPage3)
                    {
                        hostHELP.Focus();
                    }
                    else if (tabControl1.SelectedTab == tabPage4)
                    {
                        hostWeb.Focus();
                    }
                }
            }
            else
            {
                color_bkg = Color.Yellow;
                font = new System.Drawing.Font(Font.Name, 14, FontStyle.Regular);
            }

            TabPage tp = tabControl1.TabPages[e.Index];

            System.Drawing.SolidBrush backgroundBrush = new System.Drawing.SolidBrush(color_bkg);
            e.Graphics.FillRectangle(backgroundBrush, e.Bounds);

            System.Drawing.Rectangle paddedBounds = e.Bounds;
            // The text moves up 2 pixels only when State equals Selected exactly; any other state
            // value moves it down 1.
            int yOffset = (e.State == DrawItemState.Selected) ? -2 : 1;
            paddedBounds.Offset(1, yOffset);

            TextRenderer.DrawText(e.Graphics, tp.Text, font, paddedBounds, tp.ForeColor);
            font.Dispose();
            backgroundBrush.Dispose();
        }

        private void tabControl1_Selecting(object sender, System.Windows.Forms.TabControlCancelEventArgs e)
        {
        }

        /// <summary>
        /// Оплата с карты или Купона
        /// </summary>
        private void ContextDisk()
        {
            // Fills hostSMS, the host on tabPage1.
            System.Windows.Controls.RichTextBox rtb = new System.Windows.Controls.RichTextBox();
            rtb.Margin = new System.Windows.Thickness(2, 2, 2, 0);
            rtb.Padding = new System.Windows.Thickness(5, 0, 5, 0);
            hostSMS.Child = rtb;
            // An empty, hidden context menu replaces the RichTextBox default, so right-clicking
            // the text shows no Cut/Copy/Paste menu.
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();
            cm.Visibility = System.Windows.Visibility.Hidden;
            rtb.ContextMenu = cm;
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            rtb.Cursor = System.Windows.Input.Cursors.Arrow;
            // Read-only with an arrow cursor, the box only displays text; the key itself is typed
            // into the WinForms TextBox below the host.
            rtb.IsReadOnly = true;

            FlowDocument doc = null;
            // TryFindResource returns null instead of throwing when the key is missing, and the
            // branch below turns that into an empty document; the cast throws if the resource
            // exists but is of another type.
            doc = (FlowDocument)rtb.TryFindResource("RegNoteDisk");
            this.textBlock = (TextBlock)rtb.TryFindResource("RegNumber");
            if (doc != null)
            {
                rtb.Document = doc;
            }
            else
            {
                rtb.Document = new FlowDocument();
            }
        }

        /// <summary>
        /// Оплата через СМС
        /// </summary>
        private void ContextSms()
        {
            System.Windows.Controls.RichTextBox rtb = new System.Windows.Controls.RichTextBox();
            rtb.Margin = new System.Windows.Thickness(2, 2, 2, 0);
            rtb.Padding = new System.Windows.Thickness(5, 0, 5, 0);
            // Fills hostHELP, the host on the SMS tab (tabPage3); the setup matches ContextDisk
            // apart from the resource key.
            this.hostHELP.Child = rtb;
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();
            cm.Visibility = System.Windows.Visibility.Hidden;
            rtb.ContextMenu = cm;
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            rtb.Cursor = System.Windows.Input.Cursors.Arrow;
            rtb.IsReadOnly = true;

            FlowDocument doc = null;
            doc = (FlowDocument)rtb.TryFindResource("RegNoteSms");
            if (doc != null)
            {
                rtb.Document = doc;
            }
            else
            {
                rtb.Document = new FlowDocument();
            }
        }

        /// <summary>
        /// Оплата с Купона
        /// </summary>
        private void ContextCoupon()
        {
            System.Windows.Controls.RichTextBox rtb = new System.Windows.Controls.RichTextBox();
            rtb.Margin = new System.Windows.Thickness(2, 2, 2, 0);
            rtb.Padding = new System.Windows.Thickness(5, 0, 5, 0);
            // Same setup for the coupon tab, using the RegNoteCoupon document.
            this.hostCoupon.Child = rtb;
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();
            cm.Visibility = System.Windows.Visibility.Hidden;
            rtb.ContextMenu = cm;
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            rtb.Cursor = System.Windows.Input.Cursors.Arrow;
            rtb.IsReadOnly = true;

            FlowDocument doc = null;
            doc = (FlowDocument)rtb.TryFindResource("RegNoteCoupon");
            if (doc != null)
            {
                rtb.Document = doc;
            }
            else
            {
                rtb.Document = new FlowDocument();
            }
        }

        /// <summary>
        /// Оплата через Web
        /// </summary>
        private void ContextWeb()
        {
            System.Windows.Controls.RichTextBox rtb = new System.Windows.Controls.RichTextBox();
            rtb.Margin = new System.Windows.Thickness(2, 2, 2, 0);
            rtb.Padding = new System.Windows.Thickness(5, 0, 5, 0);
            // Same setup for the web tab. This host is 387 pixels tall against 345 on the other
            // tabs, and the web tab has no key row under it.
            this.hostWeb.Child = rtb;
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();
            cm.Visibility = System.Windows.Visibility.Hidden;
            rtb.ContextMenu = cm;
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            rtb.Cursor = System.Windows.Input.Cursors.Arrow;
            rtb.IsReadOnly = true;

            FlowDocument doc = null;
            doc = (FlowDocument)rtb.TryFindResource("RegNoteWeb");
            if (doc != null)
            {
                rtb.Document = doc;
            }
            else
            {
                rtb.Document = new FlowDocument();
            }
        }

        /// <summary>
        /// Когда форма запушена
        /// </summary>
        private void FormSend_Shown(object sender, EventArgs e)
        {
            // Runs when the form first appears, after the constructor and after the caller has set
            // RegNumber.
            textBlock.Text = this.regNumber;
            this.lblRegNumber.Text = string.Format(" {0} ", this.regNumber);

            // Clearing the boxes raises each TextChanged handler, which disables the matching OK
            // button, so the designer's sample texts never reach the user.
            this.txtKeyDisk.Text = this.txtKeySms.Text = this.txtKeyCoupon.Text = string.Empty;
            this.txtKeyDisk.Focus();
        }

        /// <summary>
        /// Проверка на цифры
        /// </summary>
        private void IsNumber_KeyDown(object sender, KeyEventArgs e)
        {
            // Accepts top-row digits, keypad digits, Backspace and Delete. Any of them with Alt,
            // Ctrl or Shift held counts as not a number, so Shift+2 is rejected.
            if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) ||
                (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9) ||
                (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete))
            {
                isNumber = !(e.Alt || e.Control || e.Shift);
            } 
            else
            {
                isNumber = false;
            }
        }
        private void IsNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled drops the character. Backspace passes because KeyDown accepted it,
            // and Delete raises no KeyPress. Ctrl shortcuts that produce a control character, such
            // as Ctrl+V, are dropped.
            if (!isNumber)
            {
                e.Handled = true;
                // Show a ToolTip
                System.Windows.Forms.ToolTip tt = this.toolTip;
                tt.IsBalloon = true;
                tt.ForeColor = Color.Magenta;
                tt.BackColor = Color.LightGoldenrodYellow;
                tt.Show("Только цифры", sender as System.Windows.Forms.Control, new Point(0, -50), 2000);
            }
        }

        private void IsNumberCoupon_KeyPress(object sender, KeyPressEventArgs e)
        {
            // char.Parse("A") is just 'A', so only uppercase Latin letters pass. Lowercase input
            // is dropped unless Caps Lock or Shift makes it uppercase. Shift+letter sets isNumber
            // false in KeyDown but still passes here.
            bool isCharValid = e.KeyChar >= char.Parse("A") && e.KeyChar <= char.Parse("Z");

            if (!isNumber && !isCharValid)
            {
                e.Handled = true;
                // Show a ToolTip
                System.Windows.Forms.ToolTip tt = this.toolTip;
                tt.IsBalloon = true;
                tt.ForeColor = Color.Magenta;
                tt.BackColor = Color.LightGoldenrodYellow;
                tt.Show("Заглавные латинские и цифры", sender as System.Windows.Forms.Control, new Point(0, -50), 2000);
            }
        }

        /// <summary>
        /// Сменился ключ формы 1
        /// </summary>
        private void txtKeyDisk_TextChanged(object sender, EventArgs e)
        {
            string val = (sender as System.Windows.Forms.TextBox).Text;
            // Any non-empty text enables OK; content and length are left to the key filter and
            // MaxLength, which is 10 here and 15 for the coupon box.
            this.btnDiskOK.Enabled = !string.IsNullOrEmpty(val);
        }

        /// <summary>
        /// Сменился ключ формы 2
        /// </summary>
        private void txtKeySms_TextChanged(object sender, EventArgs e)
        {
            string val = (sender as System.Windows.Forms.TextBox).Text;
            // Same rule for the SMS tab's OK button.
            this.btnSmsOK.Enabled = !string.IsNullOrEmpty(val);
        }

        /// <summary>
        /// Сменился ключ формы 3
        /// </summary>
        private void txtKeyCoupon_TextChanged(object sender, EventArgs e)
        {
            string val = (sender as System.Windows.Forms.TextBox).Text;
            this.btnCouponOK.Enabled = !string.IsNullOrEmpty(val);
        }

        /// <summary>
        /// Оплатить
        /// </summary>
        private void btnWebPayment_Click(object sender, EventArgs e)
        {
            // The page receives Computing.User_id as a query parameter; whether payment arrived is
            // checked later through btnCheckPayment_Click.
            string url = "https://payments.example/pdd/payment/?user_id=" + Computing.User_id;
            Computing.StartBrowser(url);
        }

        /// <summary>
        /// Проверка оплаты
        /// </summary>
        private void btnCheckPayment_Click(object sender, EventArgs e)
        {
            // Shared by the check buttons on the coupon and web tabs. The overload taking only the
            // user id is tried first, and a null answer leads to the overload that also receives
            // this form.
            string keyDisk = string.Empty;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            keyDisk = Computing.CheckPayment(Computing.User_id);
            if (keyDisk == null)
            {
                keyDisk = Computing.CheckPayment(Computing.User_id, this);
            }

            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            // A null after both calls ends silently and leaves the tab unchanged. An empty or
            // whitespace answer is reported as no payment, and any other text as paid.
            if (keyDisk == null)
            {
                return;
            }

            if (keyDisk.Trim().Length == 0)
            {
                MessageBox.Show("Оплата отсутствует.", "Проверка оплаты", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                this.Invalidate();

                if (tabControl1.SelectedTab == tabPage2)
                {
                    this.txtKeyCoupon.Focus();
                }
                else if (tabControl1.SelectedTab == tabPage4)
                {
                    this.btnWebPayment.Focus();
                }
            }
            else
            {
                MessageBox.Show("Оплачено! Активация запущена!", "Проверка оплаты", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Invalidate();
                // Tag changes from the designer value "\"no\"" to "yes". The form stays open;
                // closing is left to the renamed Cancel button, which still returns
                // DialogResult.Cancel.
                this.Tag = "yes";

                if (tabControl1.SelectedTab == tabPage2)
                {
                    // After this the coupon tab only allows closing; the web branch below does the
                    // same for its buttons.
                    this.btnCouponCheckPayment.Enabled = this.btnCouponOK.Enabled = this.txtKeyCoupon.Enabled = false;
                    this.btnCouponCancel.Text = "Завершить";
                    this.btnCouponCancel.Focus();
                }
                else if(tabControl1.SelectedTab == tabPage4)
                {
                    this.btnWebCheckPayment.Enabled = this.btnWebPayment.Enabled = false;
                    this.btnWebCancel.Text = "Завершить";
                    this.btnWebCancel.Focus();
                }
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Puts focus on the newly selected tab's key box, or on the pay button for the web
            // tab.
            if (tabControl1.SelectedTab == tabPage1)
            {
                this.txtKeyDisk.Focus();
            }
            else if (tabControl1.SelectedTab == tabPage3)
            {
                this.txtKeySms.Focus();
            }
            else if (tabControl1.SelectedTab == tabPage2)
            {
                this.txtKeyCoupon.Focus();
            }
            else if (tabControl1.SelectedTab == tabPage4)
            {
                this.btnWebPayment.Focus();
            }
        }

        /// <summary>
        /// Button SMS
        /// </summary>
        private void btnSmsOK_Click(object sender, EventArgs e)
        {
            // The SMS key is copied into the public txtKeyDisk, so a key from tabPage3 ends up in
            // the same box as one from tabPage1. The button's designer DialogResult of OK closes
            // the form either way.
            this.txtKeyDisk.Text = this.txtKeySms.Text;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Проверка Купона
        /// </summary>
        private void btnCouponOK_Click(object sender, EventArgs e)
        {
            string keyDisk = string.Empty;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            // The coupon text is sent with the user id. As in btnCheckPayment_Click, a null from
            // the first overload leads to the one that receives this form.
            keyDisk = Computing.CouponPayment(Computing.User_id, this.txtKeyCoupon.Text);
            if (keyDisk == null)
            {
                keyDisk = Computing.CouponPayment(Computing.User_id, this.txtKeyCoupon.Text, this);
            }

            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            // OK is set before the checks and kept unless both calls returned null; in that case
            // the dialog closes with Cancel.
            this.DialogResult = DialogResult.OK;
            if (keyDisk == null)
            {
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            // An empty answer still closes with OK and gives txtKeyDisk a fixed text. A non-empty
            // answer sets Tag to "yes" and shows the success message, leaving txtKeyDisk
            // unchanged.
            if (keyDisk.Trim().Length == 0)
            {
                this.txtKeyDisk.Text = "QWERTY";
            }
            else
            {
                this.Tag = "yes";
                MessageBox.Show("Оплачено! Активация запущена!", "Проверка оплаты", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
