/*
 * Dialog for choosing the full-screen background image. Browsing updates Config.FullBackGround in
 * memory and previews the file, while Save writes the trimmed path into app.config through
 * AppConfig. Both browsing and saving copy app.config to ~app.config in the startup folder,
 * overwriting any earlier copy.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace SignIn
{
    public class FullBg : Form
    {
        private PictureBox picbBG;
        private OpenFileDialog openFileDialog1;
        private TextBox tbxPath;
        private Button btnShow;
        private Button btnSave;
        private Label label1;
        private IContainer components = null;

        public FullBg()
        {
            InitializeComponent();
        }

        private void btnShow_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                tbxPath.Text = openFileDialog1.FileName;

                // The copy is taken before the path changes, so ~app.config holds the settings as
                // they were before this choice.
                File.Copy(Application.StartupPath + "\\app.config", Application.StartupPath + "\\~app.config", true);
                // Only the in-memory setting changes here; app.config is written only by
                // btnSave_Click.
                Config.FullBackGround = tbxPath.Text.Trim();                
                if( File.Exists(Config.FullBackGround) )
                {
                    // Image.FromFile keeps the file open until the image is disposed, so the
                    // earlier image is disposed first.
                    if (picbBG.Image != null)
                        picbBG.Image.Dispose();
                    picbBG.Image = Image.FromFile(Config.FullBackGround);
                }
                
            }
        }

        private void FullBg_Load(object sender, EventArgs e)
        {
            tbxPath.Text = Config.FullBackGround;
            if( File.Exists(Config.FullBackGround) )
            {
                // The preview is shown only if the configured file exists; otherwise just the path
                // text is filled in.
                picbBG.Image = Image.FromFile(Config.FullBackGround);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Saves whatever is in the text box, so a path typed by hand is accepted without an
            // existence check.
            Config.FullBackGround = tbxPath.Text.Trim();

            AppConfig _config = new AppConfig(Application.StartupPath + "\\app.config");
            _config.SetAppSettingsNode("FullBackGround", tbxPath.Text.Trim(), "");
            _config.Save();
            // The copy is refreshed after saving, so ~app.config then matches the saved
            // app.config.
            File.Copy(Application.StartupPath + "\\app.config", Application.StartupPath + "\\~app.config", true);
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.picbBG = new PictureBox();
            this.openFileDialog1 = new OpenFileDialog();
            this.tbxPath = new TextBox();
            this.btnShow = new Button();
            this.btnSave = new Button();
            this.label1 = new Label();
            ((ISupportInitialize)(this.picbBG)).BeginInit();
            this.SuspendLayout();
            // 
            // picbBG
            // 
            this.picbBG.BackColor = Color.White;
            this.picbBG.Location = new Point(12, 26);
            this.picbBG.Name = "picbBG";
            this.picbBG.Size = new Size(160, 123);
            this.picbBG.SizeMode = PictureBoxSizeMode.Zoom;
            this.picbBG.TabIndex = 0;
            this.picbBG.TabStop = false;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Jpg 图片文件|*.jpg|Gif 图片文件|*.gif|Png 图片文件|*.png|Bmp 图片文件|*.bmp";
            // 
            // tbxPath
            // 
            this.tbxPath.Location = new Point(216, 30);
            this.tbxPath.Name = "tbxPath";
            this.tbxPath.Size = new Size(149, 21);
            this.tbxPath.TabIndex = 1;
            // 
            // btnShow
            // 
            this.btnShow.Location = new Point(371, 28);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new Size(75, 23);
            this.btnShow.TabIndex = 2;
            this.btnShow.Text = "浏览..";
            this.btnShow.UseVisualStyleBackColor = true;
            this.btnShow.Click += new EventHandler(this.btnShow_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new Point(371, 130);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "保存(&S)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(178, 35);
            this.label1.Name = "label1";
            this.label1.Size = new Size(41, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "路径：";
            // 
            // FullBg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(458, 175);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnShow);
            this.Controls.Add(this.tbxPath);
            this.Controls.Add(this.picbBG);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FullBg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "设置全屏时背景图片";
            this.Load += new EventHandler(this.FullBg_Load);
            ((ISupportInitialize)(this.picbBG)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


} // SignIn end ---->>>
