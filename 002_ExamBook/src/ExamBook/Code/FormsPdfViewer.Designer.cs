namespace ExamBook.Code
{
    partial class FormsPdfViewer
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
            this.acrobat = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // acrobat
            // 
            this.acrobat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.acrobat.Location = new System.Drawing.Point(0, 0);
            this.acrobat.Name = "acrobat";
            this.acrobat.Size = new System.Drawing.Size(884, 661);
            this.acrobat.TabIndex = 0;
            // 
            // FormsPdfViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 661);
            this.Controls.Add(this.acrobat);
            this.Name = "FormsPdfViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Отчет";
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.WebBrowser acrobat;
    }
}
