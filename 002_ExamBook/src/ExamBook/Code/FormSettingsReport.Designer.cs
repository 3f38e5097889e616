namespace ExamBook.Code
{
    partial class FormSettingsReport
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
            this.lblFamily = new System.Windows.Forms.Label();
            this.txtFamily = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblPatronymic = new System.Windows.Forms.Label();
            this.txtPatronymic = new System.Windows.Forms.TextBox();
            this.lblSchoolName = new System.Windows.Forms.Label();
            this.txtSchoolName = new System.Windows.Forms.TextBox();
            this.lblGroupNumber = new System.Windows.Forms.Label();
            this.txtGroupNumber = new System.Windows.Forms.TextBox();
            this.lblEmailIn = new System.Windows.Forms.Label();
            this.txtEmailIn = new System.Windows.Forms.TextBox();
            this.lblLimitLower = new System.Windows.Forms.Label();
            this.numLimitLower = new System.Windows.Forms.NumericUpDown();
            this.lblLimitMiddle = new System.Windows.Forms.Label();
            this.numLimitMiddle = new System.Windows.Forms.NumericUpDown();
            this.chkIsColor = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numLimitLower)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLimitMiddle)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFamily
            // 
            this.lblFamily.AutoSize = true;
            this.lblFamily.Location = new System.Drawing.Point(12, 15);
            this.lblFamily.Name = "lblFamily";
            this.lblFamily.TabIndex = 0;
            this.lblFamily.Text = "Фамилия:";
            // 
            // txtFamily
            // 
            this.txtFamily.Location = new System.Drawing.Point(140, 12);
            this.txtFamily.Name = "txtFamily";
            this.txtFamily.Size = new System.Drawing.Size(220, 20);
            this.txtFamily.TabIndex = 1;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(12, 43);
            this.lblName.Name = "lblName";
            this.lblName.TabIndex = 2;
            this.lblName.Text = "Имя:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(140, 40);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(220, 20);
            this.txtName.TabIndex = 3;
            // 
            // lblPatronymic
            // 
            this.lblPatronymic.AutoSize = true;
            this.lblPatronymic.Location = new System.Drawing.Point(12, 71);
            this.lblPatronymic.Name = "lblPatronymic";
            this.lblPatronymic.TabIndex = 4;
            this.lblPatronymic.Text = "Отчество:";
            // 
            // txtPatronymic
            // 
            this.txtPatronymic.Location = new System.Drawing.Point(140, 68);
            this.txtPatronymic.Name = "txtPatronymic";
            this.txtPatronymic.Size = new System.Drawing.Size(220, 20);
            this.txtPatronymic.TabIndex = 5;
            // 
            // lblSchoolName
            // 
            this.lblSchoolName.AutoSize = true;
            this.lblSchoolName.Location = new System.Drawing.Point(12, 99);
            this.lblSchoolName.Name = "lblSchoolName";
            this.lblSchoolName.TabIndex = 6;
            this.lblSchoolName.Text = "Автошкола:";
            // 
            // txtSchoolName
            // 
            this.txtSchoolName.Location = new System.Drawing.Point(140, 96);
            this.txtSchoolName.Name = "txtSchoolName";
            this.txtSchoolName.Size = new System.Drawing.Size(220, 20);
            this.txtSchoolName.TabIndex = 7;
            // 
            // lblGroupNumber
            // 
            this.lblGroupNumber.AutoSize = true;
            this.lblGroupNumber.Location = new System.Drawing.Point(12, 127);
            this.lblGroupNumber.Name = "lblGroupNumber";
            this.lblGroupNumber.TabIndex = 8;
            this.lblGroupNumber.Text = "Группа:";
            // 
            // txtGroupNumber
            // 
            this.txtGroupNumber.Location = new System.Drawing.Point(140, 124);
            this.txtGroupNumber.Name = "txtGroupNumber";
            this.txtGroupNumber.Size = new System.Drawing.Size(220, 20);
            this.txtGroupNumber.TabIndex = 9;
            // 
            // lblEmailIn
            // 
            this.lblEmailIn.AutoSize = true;
            this.lblEmailIn.Location = new System.Drawing.Point(12, 155);
            this.lblEmailIn.Name = "lblEmailIn";
            this.lblEmailIn.TabIndex = 10;
            this.lblEmailIn.Text = "E-mail:";
            // 
            // txtEmailIn
            // 
            this.txtEmailIn.Location = new System.Drawing.Point(140, 152);
            this.txtEmailIn.Name = "txtEmailIn";
            this.txtEmailIn.Size = new System.Drawing.Size(220, 20);
            this.txtEmailIn.TabIndex = 11;
            // 
            // lblLimitLower
            // 
            this.lblLimitLower.AutoSize = true;
            this.lblLimitLower.Location = new System.Drawing.Point(12, 183);
            this.lblLimitLower.Name = "lblLimitLower";
            this.lblLimitLower.TabIndex = 12;
            this.lblLimitLower.Text = "Красный цвет до, %:";
            // 
            // numLimitLower
            // 
            this.numLimitLower.Location = new System.Drawing.Point(140, 180);
            this.numLimitLower.Name = "numLimitLower";
            this.numLimitLower.Size = new System.Drawing.Size(220, 20);
            this.numLimitLower.TabIndex = 13;
            // 
            // lblLimitMiddle
            // 
            this.lblLimitMiddle.AutoSize = true;
            this.lblLimitMiddle.Location = new System.Drawing.Point(12, 211);
            this.lblLimitMiddle.Name = "lblLimitMiddle";
            this.lblLimitMiddle.TabIndex = 14;
            this.lblLimitMiddle.Text = "Жёлтый цвет до, %:";
            // 
            // numLimitMiddle
            // 
            this.numLimitMiddle.Location = new System.Drawing.Point(140, 208);
            this.numLimitMiddle.Name = "numLimitMiddle";
            this.numLimitMiddle.Size = new System.Drawing.Size(220, 20);
            this.numLimitMiddle.TabIndex = 15;
            // 
            // chkIsColor
            // 
            this.chkIsColor.AutoSize = true;
            this.chkIsColor.Location = new System.Drawing.Point(140, 236);
            this.chkIsColor.Name = "chkIsColor";
            this.chkIsColor.TabIndex = 16;
            this.chkIsColor.Text = "Цветной отчет";
            this.chkIsColor.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(204, 268);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 17;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(285, 268);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 18;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormSettingsReport
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(374, 303);
            this.Controls.Add(this.lblFamily);
            this.Controls.Add(this.txtFamily);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblPatronymic);
            this.Controls.Add(this.txtPatronymic);
            this.Controls.Add(this.lblSchoolName);
            this.Controls.Add(this.txtSchoolName);
            this.Controls.Add(this.lblGroupNumber);
            this.Controls.Add(this.txtGroupNumber);
            this.Controls.Add(this.lblEmailIn);
            this.Controls.Add(this.txtEmailIn);
            this.Controls.Add(this.lblLimitLower);
            this.Controls.Add(this.numLimitLower);
            this.Controls.Add(this.lblLimitMiddle);
            this.Controls.Add(this.numLimitMiddle);
            this.Controls.Add(this.chkIsColor);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSettingsReport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройки отчета";
            ((System.ComponentModel.ISupportInitialize)(this.numLimitLower)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLimitMiddle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblFamily;
        private System.Windows.Forms.TextBox txtFamily;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblPatronymic;
        private System.Windows.Forms.TextBox txtPatronymic;
        private System.Windows.Forms.Label lblSchoolName;
        private System.Windows.Forms.TextBox txtSchoolName;
        private System.Windows.Forms.Label lblGroupNumber;
        private System.Windows.Forms.TextBox txtGroupNumber;
        private System.Windows.Forms.Label lblEmailIn;
        private System.Windows.Forms.TextBox txtEmailIn;
        private System.Windows.Forms.Label lblLimitLower;
        private System.Windows.Forms.NumericUpDown numLimitLower;
        private System.Windows.Forms.Label lblLimitMiddle;
        private System.Windows.Forms.NumericUpDown numLimitMiddle;
        private System.Windows.Forms.CheckBox chkIsColor;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
