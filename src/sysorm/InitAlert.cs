/*
 * Borderless, centered window that unpacks each listed archive into one target directory once it
 * loads. It deletes each archive after unpacking it, advances a progress bar and then closes
 * itself. The work runs in the Load handler on the UI thread, with Application.DoEvents letting
 * the bar repaint between archives.
 */
namespace SelveZa.sysorm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using SelveZa.util;

    public class InitAlert : Form
    {
        private IContainer components = null;
        private Label label1;
        private List<string> zips;
        private string path;
        private ProgressBar progressBar1;

        /// <summary>
        /// The last archive's failure, or null when every archive was unpacked.
        /// </summary>
        public Exception Error { get; private set; }

        public InitAlert(List<string> fs, string path)
        {
            this.path = path;
            this.zips = fs;
            this.InitializeComponent();
        }

        private void InitAlert_Load(object sender, EventArgs e)
        {
            // The bar takes one step per archive, and a failed archive skips its step, so the bar
            // then ends short of full. With an empty list the form closes at once.
            this.progressBar1.Maximum = this.zips.Count;
            this.progressBar1.Value = 0;
            this.Cursor = Cursors.WaitCursor;
            foreach (string str in this.zips)
            {
                try
                {
                    ZipHelper.UnZip(str, this.path);
                    File.Delete(str);
                    this.progressBar1.Value++;
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    // Only the latest failure is kept. An archive whose UnZip throws stays on
                    // disk, because File.Delete is skipped.
                    this.Error = ex;
                }
            }
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(33, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "正在初始化系统";
            this.progressBar1.Location = new Point(35, 39);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(298, 23);
            this.progressBar1.TabIndex = 1;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(345, 77);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "InitAlert";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "InitAlert";
            this.Load += new EventHandler(this.InitAlert_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
