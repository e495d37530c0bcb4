/*
 * Windows form that loads game.log into Data and lets the user step or play through the recorded
 * moves. Manual position changes go through the move box: buttons and arrow keys only set its
 * text, and its TextChanged handler resets the field and replays moves up to that number. The
 * timer instead applies one move per tick and repaints. Painting draws the field and refreshes
 * both length labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace visualizer
{                    
    public class MainWindow : Form
    {
        private Button startstopbutton;
        private TextBox curmovebox;
        private Label label1;
        private Label p1lengthlabel;
        private Label p2lengthlabel;
        private Button prevmovebutton;
        private Button nextmovebutton;
        private Label mouselabel;
        /// <summary>
        /// The timer is enabled exactly while playback runs, and several handlers check it to
        /// ignore manual navigation during play.
        /// </summary>
        private Timer t;
        private System.ComponentModel.IContainer components = null;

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
            this.startstopbutton = new System.Windows.Forms.Button();
            this.curmovebox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.p1lengthlabel = new System.Windows.Forms.Label();
            this.p2lengthlabel = new System.Windows.Forms.Label();
            this.prevmovebutton = new System.Windows.Forms.Button();
            this.nextmovebutton = new System.Windows.Forms.Button();
            this.mouselabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // startstopbutton
            // 
            this.startstopbutton.Location = new System.Drawing.Point(303, 12);
            this.startstopbutton.Name = "startstopbutton";
            this.startstopbutton.Size = new System.Drawing.Size(72, 23);
            this.startstopbutton.TabIndex = 0;
            this.startstopbutton.Text = "Start";
            this.startstopbutton.UseVisualStyleBackColor = true;
            this.startstopbutton.Click += new System.EventHandler(this.startstopbutton_Click);
            // 
            // curmovebox
            // 
            this.curmovebox.Location = new System.Drawing.Point(355, 41);
            this.curmovebox.Name = "curmovebox";
            this.curmovebox.Size = new System.Drawing.Size(76, 20);
            this.curmovebox.TabIndex = 1;
            this.curmovebox.TextChanged += new System.EventHandler(this.curmovebox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(309, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Ход:";
            // 
            // p1lengthlabel
            // 
            this.p1lengthlabel.AutoSize = true;
            this.p1lengthlabel.ForeColor = System.Drawing.Color.Red;
            this.p1lengthlabel.Location = new System.Drawing.Point(302, 92);
            this.p1lengthlabel.Name = "p1lengthlabel";
            this.p1lengthlabel.Size = new System.Drawing.Size(35, 13);
            this.p1lengthlabel.TabIndex = 3;
            this.p1lengthlabel.Text = "label2";
            // 
            // p2lengthlabel
            // 
            this.p2lengthlabel.AutoSize = true;
            this.p2lengthlabel.ForeColor = System.Drawing.Color.Blue;
            this.p2lengthlabel.Location = new System.Drawing.Point(302, 117);
            this.p2lengthlabel.Name = "p2lengthlabel";
            this.p2lengthlabel.Size = new System.Drawing.Size(35, 13);
            this.p2lengthlabel.TabIndex = 4;
            this.p2lengthlabel.Text = "label2";
            // 
            // prevmovebutton
            // 
            this.prevmovebutton.Location = new System.Drawing.Point(355, 67);
            this.prevmovebutton.Name = "prevmovebutton";
            this.prevmovebutton.Size = new System.Drawing.Size(31, 26);
            this.prevmovebutton.TabIndex = 5;
            this.prevmovebutton.Text = "<<";
            this.prevmovebutton.UseVisualStyleBackColor = true;
            this.prevmovebutton.Click += new System.EventHandler(this.prevmovebutton_Click);
            // 
            // nextmovebutton
            // 
            this.nextmovebutton.Location = new System.Drawing.Point(400, 67);
            this.nextmovebutton.Name = "nextmovebutton";
            this.nextmovebutton.Size = new System.Drawing.Size(31, 26);
            this.nextmovebutton.TabIndex = 6;
            this.nextmovebutton.Text = ">>";
            this.nextmovebutton.UseVisualStyleBackColor = true;
            this.nextmovebutton.Click += new System.EventHandler(this.nextmovebutton_Click);
            // 
            // mouselabel
            // 
            this.mouselabel.AutoSize = true;
            this.mouselabel.Location = new System.Drawing.Point(305, 141);
            this.mouselabel.Name = "mouselabel";
            this.mouselabel.Size = new System.Drawing.Size(43, 13);
            this.mouselabel.TabIndex = 7;
            this.mouselabel.Text = "Coords:";
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 300);
            this.Controls.Add(this.mouselabel);
            this.Controls.Add(this.nextmovebutton);
            this.Controls.Add(this.prevmovebutton);
            this.Controls.Add(this.p2lengthlabel);
            this.Controls.Add(this.p1lengthlabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.curmovebox);
            this.Controls.Add(this.startstopbutton);
            this.DoubleBuffered = true;
            this.KeyPreview = true;
            this.Name = "MainWindow";
            this.Text = "Snake visualizer";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainWindow_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainWindow_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Loads the log before anything reads Data, and creates the timer stopped, ticking every
        /// 10 ms once started.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            LoadGameLog();
            Data.InitField();
            t = new Timer();
            t.Tick += new EventHandler(t_Tick);
            t.Interval = 10;
            p1lengthlabel.Text = "Player1: " + Convert.ToString(Data.p1length);
            p2lengthlabel.Text = "Player2: " + Convert.ToString(Data.p2length);
        }

        /// <summary>
        /// The first 30 lines are grid rows of space-separated integers. Each later line is '1
        /// &lt;dir&gt;', '2 &lt;dir&gt;' or 'APPLE &lt;i&gt; &lt;j&gt;', and lines with any other
        /// first token are skipped.
        /// </summary>
        public void LoadGameLog()
        {
            int i;
            string[] fs;

            try
            {
                fs = File.ReadAllLines("game.log");
            }
            catch (IOException e)
            {
                // Any IOException, including a missing file, shows the error and ends the process.
                MessageBox.Show(e.ToString());
                Environment.Exit(1);
                return;
            }
            Data.startfield = new int[Data.SZ][];
            for (i = 0; i < Data.SZ; i++)
            {
                Data.startfield[i] = new int[Data.SZ];
                string line = fs[i];
                string[] cs = line.Split(new char[] { ' ' });
                for (int j = 0; j < Data.SZ; j++)
                {
                    // A token that fails to parse leaves the cell 0.
                    int.TryParse(cs[j], out Data.startfield[i][j]);
                }
            }
            Data.moves = new List<Move>();
            i = Data.SZ;
            while (i < fs.Length)
            {
                string line = fs[i];
                string[] cs = line.Split(new char[] { ' ' });
                if (cs.Length == 0) { }
                else if (cs[0] == "1")
                {
                    Move e = new Move();
                    e.player = 1;
                    // Only the first character of the direction token is kept.
                    e.dir = cs[1][0];
                    Data.moves.Add(e);
                }
                else if (cs[0] == "2")
                {
                    Move e = new Move();
                    e.player = 2;
                    e.dir = cs[1][0];
                    Data.moves.Add(e);
                }
                else if (cs[0] == "APPLE")
                {
                    Move e = new Move();
                    e.player = 3;
                    e.ai = int.Parse(cs[1]);
                    e.aj = int.Parse(cs[2]);
                    Data.moves.Add(e);
                }
                i++;
            }
            Data.InitField();
        }

        /// <summary>
        /// Once every move has been applied, stops and unlocks the move box. Otherwise applies one
        /// move and shows the new count, which TextChanged ignores while the timer runs.
        /// </summary>
        private void t_Tick(object sender, EventArgs e)
        {
            if (Data.curmove == Data.moves.Count)
            {
                startstopbutton.Text = "Start"; curmovebox.ReadOnly = false;
                t.Stop();
            }
            else
            {
                Data.NextMove();
                curmovebox.Text = Convert.ToString(Data.curmove);
                this.Invalidate();
            }
        }

        private void MainWindow_Paint(object sender, PaintEventArgs e)
        {
            Data.DrawField(e.Graphics);
            p1lengthlabel.Text = "Player1: " + Convert.ToString(Data.p1length);
            p2lengthlabel.Text = "Player2: " + Convert.ToString(Data.p2length);
        }

        /// <summary>
        /// Playback locks the move box against typing, and stopping unlocks it.
        /// </summary>
        private void startstopbutton_Click(object sender, EventArgs e)
        {
            if (t.Enabled)
            {
                startstopbutton.Text = "Start"; curmovebox.ReadOnly = false;
                t.Stop();
            }
            else
            {
                startstopbutton.Text = "Stop"; curmovebox.ReadOnly = true;
                t.Start();
            }
        }

        /// <summary>
        /// Only acts when paused: resets to the start and replays moves up to the typed number, so
        /// going backwards costs a full replay. A non-number or a value above the move count leaves
        /// field reset to the start.
        /// </summary>
        private void curmovebox_TextChanged(object sender, EventArgs e)
        {
            if (!t.Enabled)
            {
                Data.InitField();
                int r;
                if (int.TryParse(curmovebox.Text, out r))
                {
                    if (r > Data.moves.Count) return;
                    while (Data.curmove < r)
                    {
                        Data.NextMove();
                    }
                    this.Invalidate();
                }
            }
        }

        private void nextmovebutton_Click(object sender, EventArgs e)
        {
            if (!t.Enabled && Data.curmove != Data.moves.Count)
            {
                // Changing curmove here only picks the target; setting the text triggers the
                // replay that actually reaches it.
                Data.curmove++;
                curmovebox.Text = Convert.ToString(Data.curmove);
            }
        }

        private void prevmovebutton_Click(object sender, EventArgs e)
        {
            if (!t.Enabled && Data.curmove != 0)
            {
                Data.curmove--;
                curmovebox.Text = Convert.ToString(Data.curmove);
            }
        }

        /// <summary>
        /// Left and Right act like the step buttons and return true, so the key is consumed before
        /// any focused control sees it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Left)
            {
                if (!t.Enabled && Data.curmove != 0)
                {
                    Data.curmove--;
                    curmovebox.Text = Convert.ToString(Data.curmove);
                    this.Invalidate();
                }
                return true;
            }
            if (keyData == Keys.Right)
            {
                if (!t.Enabled && Data.curmove != Data.moves.Count)
                {
                    Data.curmove++;
                    curmovebox.Text = Convert.ToString(Data.curmove);
                    this.Invalidate();
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Dividing the pixel position by the 10-pixel cell size gives row i from Y and column
            // j from X.
            mouselabel.Text = "i: " + Convert.ToString(e.Y / 10) + " j: " + Convert.ToString(e.X / 10);
        }
    }
}
