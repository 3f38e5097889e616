namespace ExamBook.Code
{
    using System;
    using System.Windows.Forms;

    partial class FormSend
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSend));
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.lblRegNumber = new System.Windows.Forms.Label();
            this.hostSMS = new System.Windows.Forms.Integration.ElementHost();
            this.label2 = new System.Windows.Forms.Label();
            this.txtKeyDisk = new System.Windows.Forms.TextBox();
            this.btnDiskOK = new System.Windows.Forms.Button();
            this.btnDiskCancel = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.btnCouponCheckPayment = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtKeyCoupon = new System.Windows.Forms.TextBox();
            this.btnCouponOK = new System.Windows.Forms.Button();
            this.btnCouponCancel = new System.Windows.Forms.Button();
            this.hostCoupon = new System.Windows.Forms.Integration.ElementHost();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.txtKeySms = new System.Windows.Forms.TextBox();
            this.btnSmsOK = new System.Windows.Forms.Button();
            this.btnSmsCancel = new System.Windows.Forms.Button();
            this.hostHELP = new System.Windows.Forms.Integration.ElementHost();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.btnWebCheckPayment = new System.Windows.Forms.Button();
            this.btnWebCancel = new System.Windows.Forms.Button();
            this.btnWebPayment = new System.Windows.Forms.Button();
            this.hostWeb = new System.Windows.Forms.Integration.ElementHost();
            this.panel1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panel1.Controls.Add(this.label3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(782, 49);
            this.panel1.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Azure;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.Blue;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(782, 49);
            this.label3.TabIndex = 0;
            this.label3.Tag = "";
            this.label3.Text = "Выберите мышью нужную Вам вкладку 1 или 2";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tabControl1.Location = new System.Drawing.Point(0, 49);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Padding = new System.Drawing.Point(15, 3);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowToolTips = true;
            this.tabControl1.Size = new System.Drawing.Size(782, 503);
            this.tabControl1.TabIndex = 1;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.lblRegNumber);
            this.tabPage1.Controls.Add(this.hostSMS);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.txtKeyDisk);
            this.tabPage1.Controls.Add(this.btnDiskOK);
            this.tabPage1.Controls.Add(this.btnDiskCancel);
            this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tabPage1.Location = new System.Drawing.Point(4, 38);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(774, 461);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = " 1. Карта или Купон ";
            this.tabPage1.ToolTipText = "Если есть карта активации";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(34, 368);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(188, 18);
            this.label1.TabIndex = 24;
            this.label1.Text = "Номер копии программы:";
            // 
            // lblRegNumber
            // 
            this.lblRegNumber.AutoSize = true;
            this.lblRegNumber.BackColor = System.Drawing.Color.Yellow;
            this.lblRegNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRegNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblRegNumber.ForeColor = System.Drawing.Color.Black;
            this.lblRegNumber.Location = new System.Drawing.Point(249, 367);
            this.lblRegNumber.Name = "lblRegNumber";
            this.lblRegNumber.Size = new System.Drawing.Size(111, 22);
            this.lblRegNumber.TabIndex = 23;
            this.lblRegNumber.Text = "0123456789";
            this.lblRegNumber.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // hostSMS
            // 
            this.hostSMS.Dock = System.Windows.Forms.DockStyle.Top;
            this.hostSMS.Location = new System.Drawing.Point(3, 3);
            this.hostSMS.Name = "hostSMS";
            this.hostSMS.Size = new System.Drawing.Size(768, 345);
            this.hostSMS.TabIndex = 22;
            this.hostSMS.TabStop = false;
            this.hostSMS.Text = "elementHost1";
            this.hostSMS.Child = null;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(409, 368);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(185, 18);
            this.label2.TabIndex = 21;
            this.label2.Text = "Введите ключ активации:";
            // 
            // txtKeyDisk
            // 
            this.txtKeyDisk.BackColor = System.Drawing.Color.White;
            this.txtKeyDisk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtKeyDisk.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtKeyDisk.Location = new System.Drawing.Point(631, 365);
            this.txtKeyDisk.MaxLength = 10;
            this.txtKeyDisk.Name = "txtKeyDisk";
            this.txtKeyDisk.Size = new System.Drawing.Size(106, 26);
            this.txtKeyDisk.TabIndex = 18;
            this.txtKeyDisk.Text = "0123456789";
            this.txtKeyDisk.TextChanged += new System.EventHandler(this.txtKeyDisk_TextChanged);
            this.txtKeyDisk.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IsNumber_KeyDown);
            this.txtKeyDisk.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IsNumber_KeyPress);
            // 
            // btnDiskOK
            // 
            this.btnDiskOK.AutoSize = true;
            this.btnDiskOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDiskOK.Enabled = false;
            this.btnDiskOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnDiskOK.Location = new System.Drawing.Point(192, 411);
            this.btnDiskOK.Name = "btnDiskOK";
            this.btnDiskOK.Size = new System.Drawing.Size(105, 28);
            this.btnDiskOK.TabIndex = 19;
            this.btnDiskOK.Text = "Активация";
            this.btnDiskOK.UseVisualStyleBackColor = true;
            // 
            // btnDiskCancel
            // 
            this.btnDiskCancel.AutoSize = true;
            this.btnDiskCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnDiskCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnDiskCancel.Location = new System.Drawing.Point(478, 411);
            this.btnDiskCancel.Name = "btnDiskCancel";
            this.btnDiskCancel.Size = new System.Drawing.Size(105, 28);
            this.btnDiskCancel.TabIndex = 20;
            this.btnDiskCancel.Text = "Отмена";
            this.btnDiskCancel.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btnCouponCheckPayment);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.txtKeyCoupon);
            this.tabPage2.Controls.Add(this.btnCouponOK);
            this.tabPage2.Controls.Add(this.btnCouponCancel);
            this.tabPage2.Controls.Add(this.hostCoupon);
            this.tabPage2.Location = new System.Drawing.Point(4, 38);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(774, 461);
            this.tabPage2.TabIndex = 3;
            this.tabPage2.Text = "2. Купон";
            this.tabPage2.ToolTipText = "Если есть купон";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // btnCouponCheckPayment
            // 
            this.btnCouponCheckPayment.AutoSize = true;
            this.btnCouponCheckPayment.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnCouponCheckPayment.Location = new System.Drawing.Point(113, 415);
            this.btnCouponCheckPayment.Name = "btnCouponCheckPayment";
            this.btnCouponCheckPayment.Size = new System.Drawing.Size(145, 28);
            this.btnCouponCheckPayment.TabIndex = 26;
            this.btnCouponCheckPayment.Text = "Проверить оплату";
            this.btnCouponCheckPayment.UseVisualStyleBackColor = true;
            this.btnCouponCheckPayment.Click += new System.EventHandler(this.btnCheckPayment_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(143, 369);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(257, 18);
            this.label4.TabIndex = 25;
            this.label4.Text = "Введите ключ активации из купона:";
            // 
            // txtKeyCoupon
            // 
            this.txtKeyCoupon.BackColor = System.Drawing.Color.White;
            this.txtKeyCoupon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtKeyCoupon.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtKeyCoupon.Location = new System.Drawing.Point(447, 365);
            this.txtKeyCoupon.MaxLength = 15;
            this.txtKeyCoupon.Name = "txtKeyCoupon";
            this.txtKeyCoupon.Size = new System.Drawing.Size(184, 30);
            this.txtKeyCoupon.TabIndex = 22;
            this.txtKeyCoupon.Text = "0123456789ABCDE";
            this.txtKeyCoupon.TextChanged += new System.EventHandler(this.txtKeyCoupon_TextChanged);
            this.txtKeyCoupon.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IsNumber_KeyDown);
            this.txtKeyCoupon.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IsNumberCoupon_KeyPress);
            // 
            // btnCouponOK
            // 
            this.btnCouponOK.AutoSize = true;
            this.btnCouponOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCouponOK.Enabled = false;
            this.btnCouponOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnCouponOK.Location = new System.Drawing.Point(355, 415);
            this.btnCouponOK.Name = "btnCouponOK";
            this.btnCouponOK.Size = new System.Drawing.Size(105, 28);
            this.btnCouponOK.TabIndex = 23;
            this.btnCouponOK.Text = "Активация";
            this.btnCouponOK.UseVisualStyleBackColor = true;
            this.btnCouponOK.Click += new System.EventHandler(this.btnCouponOK_Click);
            // 
            // btnCouponCancel
            // 
            this.btnCouponCancel.AutoSize = true;
            this.btnCouponCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCouponCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnCouponCancel.Location = new System.Drawing.Point(557, 415);
            this.btnCouponCancel.Name = "btnCouponCancel";
            this.btnCouponCancel.Size = new System.Drawing.Size(105, 28);
            this.btnCouponCancel.TabIndex = 24;
            this.btnCouponCancel.Text = "Отмена";
            this.btnCouponCancel.UseVisualStyleBackColor = true;
            // 
            // hostCoupon
            // 
            this.hostCoupon.Dock = System.Windows.Forms.DockStyle.Top;
            this.hostCoupon.Location = new System.Drawing.Point(0, 0);
            this.hostCoupon.Name = "hostCoupon";
            this.hostCoupon.Size = new System.Drawing.Size(774, 345);
            this.hostCoupon.TabIndex = 0;
            this.hostCoupon.Text = "elementHost1";
            this.hostCoupon.Child = null;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Controls.Add(this.txtKeySms);
            this.tabPage3.Controls.Add(this.btnSmsOK);
            this.tabPage3.Controls.Add(this.btnSmsCancel);
            this.tabPage3.Controls.Add(this.hostHELP);
            this.tabPage3.Location = new System.Drawing.Point(4, 38);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(774, 461);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = " 2. Через отправку СМС ";
            this.tabPage3.ToolTipText = "Оплатить через мобильный банк";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(225, 368);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(185, 18);
            this.label5.TabIndex = 25;
            this.label5.Text = "Введите ключ активации:";
            // 
            // txtKeySms
            // 
            this.txtKeySms.BackColor = System.Drawing.Color.White;
            this.txtKeySms.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtKeySms.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtKeySms.Location = new System.Drawing.Point(443, 365);
            this.txtKeySms.MaxLength = 10;
            this.txtKeySms.Name = "txtKeySms";
            this.txtKeySms.Size = new System.Drawing.Size(106, 26);
            this.txtKeySms.TabIndex = 22;
            this.txtKeySms.Text = "0123456789";
            this.txtKeySms.TextChanged += new System.EventHandler(this.txtKeySms_TextChanged);
            this.txtKeySms.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IsNumber_KeyDown);
            this.txtKeySms.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IsNumber_KeyPress);
            // 
            // btnSmsOK
            // 
            this.btnSmsOK.AutoSize = true;
            this.btnSmsOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSmsOK.Enabled = false;
            this.btnSmsOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnSmsOK.Location = new System.Drawing.Point(192, 412);
            this.btnSmsOK.Name = "btnSmsOK";
            this.btnSmsOK.Size = new System.Drawing.Size(105, 28);
            this.btnSmsOK.TabIndex = 23;
            this.btnSmsOK.Text = "Активация";
            this.btnSmsOK.UseVisualStyleBackColor = true;
            this.btnSmsOK.Click += new System.EventHandler(this.btnSmsOK_Click);
            // 
            // btnSmsCancel
            // 
            this.btnSmsCancel.AutoSize = true;
            this.btnSmsCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSmsCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnSmsCancel.Location = new System.Drawing.Point(478, 412);
            this.btnSmsCancel.Name = "btnSmsCancel";
            this.btnSmsCancel.Size = new System.Drawing.Size(105, 28);
            this.btnSmsCancel.TabIndex = 24;
            this.btnSmsCancel.Text = "Отмена";
            this.btnSmsCancel.UseVisualStyleBackColor = true;
            // 
            // hostHELP
            // 
            this.hostHELP.Dock = System.Windows.Forms.DockStyle.Top;
            this.hostHELP.Location = new System.Drawing.Point(0, 0);
            this.hostHELP.Name = "hostHELP";
            this.hostHELP.Size = new System.Drawing.Size(774, 345);
            this.hostHELP.TabIndex = 0;
            this.hostHELP.Text = "elementHost1";
            this.hostHELP.Child = null;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.btnWebCheckPayment);
            this.tabPage4.Controls.Add(this.btnWebCancel);
            this.tabPage4.Controls.Add(this.btnWebPayment);
            this.tabPage4.Controls.Add(this.hostWeb);
            this.tabPage4.Location = new System.Drawing.Point(4, 38);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(774, 461);
            this.tabPage4.TabIndex = 1;
            this.tabPage4.Text = "4. ЮMoney";
            this.tabPage4.ToolTipText = "Оплатить через сайт \"Сбер ЮMoney\"";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // btnWebCheckPayment
            // 
            this.btnWebCheckPayment.AutoSize = true;
            this.btnWebCheckPayment.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnWebCheckPayment.Location = new System.Drawing.Point(315, 412);
            this.btnWebCheckPayment.Name = "btnWebCheckPayment";
            this.btnWebCheckPayment.Size = new System.Drawing.Size(145, 28);
            this.btnWebCheckPayment.TabIndex = 4;
            this.btnWebCheckPayment.Text = "Проверить оплату";
            this.btnWebCheckPayment.UseVisualStyleBackColor = true;
            this.btnWebCheckPayment.Click += new System.EventHandler(this.btnCheckPayment_Click);
            // 
            // btnWebCancel
            // 
            this.btnWebCancel.AutoSize = true;
            this.btnWebCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnWebCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnWebCancel.Location = new System.Drawing.Point(566, 412);
            this.btnWebCancel.Name = "btnWebCancel";
            this.btnWebCancel.Size = new System.Drawing.Size(145, 28);
            this.btnWebCancel.TabIndex = 3;
            this.btnWebCancel.Text = "Отмена";
            this.btnWebCancel.UseVisualStyleBackColor = true;
            // 
            // btnWebPayment
            // 
            this.btnWebPayment.AutoSize = true;
            this.btnWebPayment.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnWebPayment.Location = new System.Drawing.Point(64, 412);
            this.btnWebPayment.Name = "btnWebPayment";
            this.btnWebPayment.Size = new System.Drawing.Size(145, 28);
            this.btnWebPayment.TabIndex = 1;
            this.btnWebPayment.Text = "Оплатить";
            this.btnWebPayment.UseVisualStyleBackColor = true;
            this.btnWebPayment.Click += new System.EventHandler(this.btnWebPayment_Click);
            // 
            // hostWeb
            // 
            this.hostWeb.Dock = System.Windows.Forms.DockStyle.Top;
            this.hostWeb.Location = new System.Drawing.Point(3, 3);
            this.hostWeb.Name = "hostWeb";
            this.hostWeb.Size = new System.Drawing.Size(768, 387);
            this.hostWeb.TabIndex = 0;
            this.hostWeb.Text = "elementHost1";
            this.hostWeb.Child = null;
            // 
            // FormSend
            // 
            this.AcceptButton = this.btnDiskOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnDiskCancel;
            this.ClientSize = new System.Drawing.Size(782, 552);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSend";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Tag = "\"no\"";
            this.Text = "Окно активации программы ExamBook";
            this.Shown += new System.EventHandler(this.FormSend_Shown);
            this.panel1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblRegNumber;
        private System.Windows.Forms.Integration.ElementHost hostSMS;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox txtKeyDisk;
        private System.Windows.Forms.Button btnDiskOK;
        private System.Windows.Forms.Button btnDiskCancel;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.Integration.ElementHost hostWeb;
        private System.Windows.Forms.Button btnWebPayment;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnWebCancel;
        private System.Windows.Forms.Button btnWebCheckPayment;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Integration.ElementHost hostHELP;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Integration.ElementHost hostCoupon;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.TextBox txtKeyCoupon;
        private System.Windows.Forms.Button btnCouponOK;
        private System.Windows.Forms.Button btnCouponCancel;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.TextBox txtKeySms;
        private System.Windows.Forms.Button btnSmsOK;
        private System.Windows.Forms.Button btnSmsCancel;
        private System.Windows.Forms.Button btnCouponCheckPayment;
    }
}
