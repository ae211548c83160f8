/*
 * Shows a small, topmost, borderless-tool progress window that walks through three simulated
 * stages: connecting, logging in and opening the remote app. A 200 ms timer created on load picks
 * a stage from the bar's value on each Tick. It updates the label with a cycling dot count and
 * advances the bar up to, but not past, the stage's ceiling. Outside code can move the bar
 * directly with pbSetTo.
 */
namespace RDPActiveXTest2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Form1 : Form
    {
        /// <summary>
        /// Chooses the first-time login text and the slower one-per-tick step in the middle stage.
        /// </summary>
        private bool first;
        private Lang lang;
        public Timer timer1;
        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar1;
        private Label label1;
        private PictureBox pictureBox1;

        public Form1(bool isFirst, Lang lang)
        {
            this.InitializeComponent();
            this.first = isFirst;
			this.lang = lang;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Added to components so Dispose also releases the timer.
            this.timer1 = new Timer(this.components);
            this.timer1.Interval = 200;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Values 0–19 are connecting, 20–84 logging in, and 85 and up opening the app.
            if (this.progressBar1.Value < 20)
            {
                this.fn_prbar_1();
            }
            else if (this.progressBar1.Value < 85)
            {
                this.fn_prbar_2();
            }
            else
            {
                this.fn_prbar_3();
            }
        }

        public void fn_prbar_1()
        {
            // Value mod 6 gives 0–5, so each dot count lasts two values. The padding spaces keep
            // the text length fixed.
            if ((this.progressBar1.Value % 6) <= 1)
            {
                this.label1.Text = LanguageBag.CONNECTING + ".    ";
            }
            else if ((this.progressBar1.Value % 6) <= 3)
            {
                this.label1.Text = LanguageBag.CONNECTING + "..   ";
            }
            else if ((this.progressBar1.Value % 6) <= 5)
            {
                this.label1.Text = LanguageBag.CONNECTING + "...  ";
            }
            // Capped one below the boundary. For example, 18 steps by 1 to 19, and then by 0, so
            // the bar holds at 19 until pbSetTo moves it.
            if ((this.progressBar1.Value + 2) >= 20)
            {
                this.progressBar1.Increment((20 - this.progressBar1.Value) - 1);
            }
            else
            {
                this.progressBar1.Increment(2);
            }
        }

        public void fn_prbar_2()
        {
            string text;
			if (this.first)
			{
                text = LanguageBag.FIRST_TIME_LOGGING;
			}
			else
			{
                text = LanguageBag.LOGGING;
			}
			if ((this.progressBar1.Value % 6) <= 1)
			{
				this.label1.Text = text + ".";
			}
			else if ((this.progressBar1.Value % 6) <= 3)
			{
				this.label1.Text = text + "..";
			}
			else if ((this.progressBar1.Value % 6) <= 5)
			{
				this.label1.Text = text + "...";
			}
			// Holds at 84 the same way. A first-time login climbs one per tick instead of two.
			if ((this.progressBar1.Value + 2) >= 85)
			{
				this.progressBar1.Increment((85 - this.progressBar1.Value) - 1);
			}
			else if (this.first)
			{
				this.progressBar1.Increment(1);
			}
			else
			{
				this.progressBar1.Increment(2);
			}
		}

        public void fn_prbar_3()
        {
            // Uses a 12-value cycle here, because the bar moves four per tick in this stage.
            if ((this.progressBar1.Value % 12) <= 3)
            {
                this.label1.Text = LanguageBag.REMOTEAPP_OPENNING + ".    ";
            }
            else if ((this.progressBar1.Value % 12) <= 7)
            {
                this.label1.Text = LanguageBag.REMOTEAPP_OPENNING + "..   ";
            }
            else if ((this.progressBar1.Value % 12) <= 11)
            {
                this.label1.Text = LanguageBag.REMOTEAPP_OPENNING + "...  ";
            }
            // Holds at 99, so the bar never reads full from ticks alone.
            if ((this.progressBar1.Value + 4) >= 100)
            {
                this.progressBar1.Increment((100 - this.progressBar1.Value) - 1);
            }
            else
            {
                this.progressBar1.Increment(4);
            }
        }

        public void pbSetTo(int value)
        {
            // ProgressBar throws ArgumentOutOfRangeException for values outside 0–100. The label
            // always uses the plain login text, whatever first is.
            this.progressBar1.Value = value;
            if (this.progressBar1.Value < 20)
            {
                this.label1.Text = LanguageBag.CONNECTING + "...    ";
            }
            else if (this.progressBar1.Value < 85)
            {
                this.label1.Text = LanguageBag.LOGGING + "...    ";
            }
            else if (this.progressBar1.Value <= 100)
            {
                this.label1.Text = LanguageBag.REMOTEAPP_OPENNING + "...  ";
            }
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            this.components = new Container();
            this.progressBar1 = new ProgressBar();
            this.label1 = new Label();
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            base.SuspendLayout();
            this.progressBar1.ForeColor = Color.FromArgb(255, 128, 255);
            this.progressBar1.Location = new Point(14, 51);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(204, 12);
            this.progressBar1.Style = ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 0;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(50, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "連線中...";
            this.pictureBox1.Image = (Image) resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(136, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(82, 27);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(228, 75);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.progressBar1);
            base.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Form1";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "進度";
            base.TopMost = true;
            base.Load += new EventHandler(this.Form1_Load);
            ((ISupportInitialize) this.pictureBox1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
