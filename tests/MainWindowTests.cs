/*
 * Drives the visualizer window through xUnit facts: each test writes a small game log into a fresh
 * temporary folder, makes it the current directory and opens MainWindow, which loads the log into
 * the static Data class. Tests then act as a user would, by typing into the move box, clicking
 * buttons, calling the protected key and mouse handlers by reflection or letting the playback
 * timer run, and check Data.field, Data.curmove and label texts. Because Data is static, each
 * assertion reads the state left by the window opened in that same test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace visualizer
{
    public class MainWindowTests
    {
        /// <summary>
        /// Player 1 steps right onto the apple and grows, player 2 steps left to (25,24), the APPLE
        /// line is parsed as player 3 placing an apple at (10,10), and player 1 then steps down to
        /// (5,5).
        /// </summary>
        static readonly string[] Moves = { "1 R", "2 L", "APPLE 10 10", "1 D" };

        // Writes game.log (a wall above player 1's head at (3,4), an apple right of it at (4,5)) into a new folder,
        // starts there and opens the window as Program.Main does.
        static MainWindow Open(params string[] moves)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Row i, column j: SZ lines of SZ numbers; the heads at (4,4) and (25,25) are not
            // written here yet exist after loading.
            var field = Enumerable.Range(0, Data.SZ).Select(i => string.Join(" ",
                Enumerable.Range(0, Data.SZ).Select(j => i == 3 && j == 4 ? -1000 : i == 4 && j == 5 ? 1000 : 0)));
            File.WriteAllLines(Path.Combine(dir, "game.log"), field.Concat(moves));
            // The window is created only after the log exists and its folder is current, since the
            // first test finds the log already loaded right after Open.
            Directory.SetCurrentDirectory(dir);
            var w = new MainWindow();
            w.Show();
            return w;
        }

        static string Text(MainWindow w, string name)
        {
            return w.Controls[name].Text;
        }

        static void Jump(MainWindow w, int move)
        {
            // Setting the text alone moves the board to that move; tests read Data.curmove right
            // after with no other call.
            w.Controls["curmovebox"].Text = Convert.ToString(move);
        }

        static bool Key(MainWindow w, Keys key)
        {
            // ProcessCmdKey is protected, so it is reached by reflection; the returned bool tells
            // whether the window handled the key.
            var m = typeof(MainWindow).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)m.Invoke(w, new object[] { new Message(), key });
        }

        // Waits until the playback timer has played the last move and stopped.
        static void PlayToTheEnd(MainWindow w)
        {
            var sw = Stopwatch.StartNew();
            // Timer ticks run only while messages are pumped on this thread, hence DoEvents; the
            // 10-second cap ends the loop if playback never stops, leaving the next assertion to
            // fail.
            while (Text(w, "startstopbutton") == "Stop" && sw.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
            }
        }

        [Fact]
        public void StartReadsTheLogAndDrawsTheBoard()
        {
            using (var w = Open(Moves))
            {
                Assert.Equal(-1000, Data.field[3][4]);
                Assert.Equal(1000, Data.field[4][5]);
                Assert.Equal(1, Data.field[4][4]);
                Assert.Equal(-1, Data.field[25][25]);
                Assert.Equal(4, Data.moves.Count);
                Assert.Equal('L', Data.moves[1].dir);
                Assert.Equal(new[] { 3, 10, 10 }, new[] { Data.moves[2].player, Data.moves[2].ai, Data.moves[2].aj });
                Assert.Equal("Player1: 1", Text(w, "p1lengthlabel"));
                Assert.Equal("Player2: 1", Text(w, "p2lengthlabel"));

                var b = new Bitmap(300, 300);
                Data.DrawField(Graphics.FromImage(b));
                // Cells are 10 pixels, x from the column and y from the row: (45,35) is the wall
                // at (3,4), (55,45) the apple at (4,5), (65,45) an empty cell, (45,45) and
                // (255,255) the two heads.
                Assert.Equal(Color.Black.ToArgb(), b.GetPixel(45, 35).ToArgb());
                Assert.Equal(Color.Green.ToArgb(), b.GetPixel(55, 45).ToArgb());
                Assert.Equal(Color.White.ToArgb(), b.GetPixel(65, 45).ToArgb());
                Assert.Equal(Color.DarkRed.ToArgb(), b.GetPixel(45, 45).ToArgb());
                Assert.Equal(Color.DarkBlue.ToArgb(), b.GetPixel(255, 255).ToArgb());
            }
        }

        [Fact]
        public void StartPlaysEveryMoveThenStops()
        {
            using (var w = Open(Moves))
            {
                ((Button)w.Controls["startstopbutton"]).PerformClick();
                Assert.Equal("Stop", Text(w, "startstopbutton"));
                PlayToTheEnd(w);
                Assert.Equal("Start", Text(w, "startstopbutton"));
                Assert.Equal("4", Text(w, "curmovebox"));
                // The last move took player 1's head from (4,5) to (5,5), and the APPLE move put
                // 1000 at (10,10).
                Assert.Equal(1, Data.field[5][5]);
                Assert.Equal(1000, Data.field[10][10]);
            }
        }

        [Fact]
        public void TypedMoveShowsTheBoardAfterIt()
        {
            using (var w = Open(Moves))
            {
                Jump(w, 2);
                Assert.Equal(2, Data.curmove);
                // The head (1) now sits on the former apple cell and the old head cell holds the
                // body (2), so the snake has grown.
                Assert.Equal(new[] { 2, 1 }, new[] { Data.field[4][4], Data.field[4][5] });
                Assert.Equal(-1, Data.field[25][24]);

                Jump(w, 5);
                // Move 5 lies past the four logged moves; the board must still rest on a valid
                // move.
                Assert.InRange(Data.curmove, 0, 4);
            }
        }

        [Fact]
        public void ButtonsStepOneMove()
        {
            using (var w = Open(Moves))
            {
                var next = (Button)w.Controls["nextmovebutton"];
                var prev = (Button)w.Controls["prevmovebutton"];
                prev.PerformClick();
                Assert.Equal(0, Data.curmove);
                next.PerformClick();
                next.PerformClick();
                Assert.Equal("2", Text(w, "curmovebox"));
                Assert.Equal(-1, Data.field[25][24]);
                prev.PerformClick();
                Assert.Equal("1", Text(w, "curmovebox"));
                // Going back to move 1 undoes only player 2's step.
                Assert.Equal(-1, Data.field[25][25]);
                Assert.Equal(1, Data.field[4][5]);

                // while the playback runs, the buttons neither skip nor replay a move
                ((Button)w.Controls["startstopbutton"]).PerformClick();
                next.PerformClick();
                prev.PerformClick();
                prev.PerformClick();
                PlayToTheEnd(w);
                // Clicks during playback must not change the outcome: the final board equals a
                // plain run to the end.
                Assert.Equal(new[] { 1, -1, 1000 }, new[] { Data.field[5][5], Data.field[25][24], Data.field[10][10] });
            }
        }

        [Fact]
        public void ArrowKeysStepOneMove()
        {
            using (var w = Open(Moves))
            {
                Jump(w, 3);
                // True means the key was handled; Right applies move 4.
                Assert.True(Key(w, Keys.Right));
                Assert.Equal("4", Text(w, "curmovebox"));
                Assert.Equal(1, Data.field[5][5]);
                Key(w, Keys.Right);
                Assert.Equal(4, Data.curmove);
                Key(w, Keys.Left);
                Assert.Equal("3", Text(w, "curmovebox"));
                // Left undoes the last move, emptying (5,5) again.
                Assert.Equal(0, Data.field[5][5]);

                // while the playback runs, the keys neither replay nor skip a move
                Jump(w, 2);
                ((Button)w.Controls["startstopbutton"]).PerformClick();
                Key(w, Keys.Left);
                Key(w, Keys.Left);
                Key(w, Keys.Right);
                PlayToTheEnd(w);
                Assert.Equal(new[] { 1, -1, 1000 }, new[] { Data.field[5][5], Data.field[25][24], Data.field[10][10] });
            }
        }

        [Fact]
        public void MouseShowsTheCellUnderIt()
        {
            using (var w = Open(Moves))
            {
                var m = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
                // At 10 pixels per cell, y 123 gives row 12 and x 57 gives column 5.
                m.Invoke(w, new object[] { new MouseEventArgs(MouseButtons.None, 0, 57, 123, 0) });
                Assert.Equal("i: 12 j: 5", Text(w, "mouselabel"));
            }
        }

        [Fact]
        public void GameRules()
        {
            // Player 1 tries the wall, eats the apple, player 2 eats an apple placed at (25,24),
            // player 1 tries its own body, steps down, then player 2 steps down five times toward
            // the edge.
            using (var w = Open("1 U", "1 R", "APPLE 25 24", "2 L", "1 L", "1 D", "2 D", "2 D", "2 D", "2 D", "2 D"))
            {
                // a wall stops a move
                Jump(w, 1);
                Assert.Equal(new[] { -1000, 1 }, new[] { Data.field[3][4], Data.field[4][4] });

                // eating an apple grows the snake, and the label counts it
                Jump(w, 4);
                Assert.Equal(new[] { 2, 1 }, new[] { Data.field[4][4], Data.field[4][5] });
                Assert.Equal(new[] { -2, -1 }, new[] { Data.field[25][25], Data.field[25][24] });
                // Refresh repaints synchronously before the labels are read.
                w.Refresh();
                Assert.Equal("Player1: 2", Text(w, "p1lengthlabel"));
                Assert.Equal("Player2: 2", Text(w, "p2lengthlabel"));
                var b = new Bitmap(300, 300);
                Data.DrawField(Graphics.FromImage(b));
                // Body cells (2 and -2) are drawn Red and Blue, lighter than the heads.
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(45, 45).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(255, 255).ToArgb());

                // a snake stops a move
                Jump(w, 5);
                // The head at (4,5) moving left would land on its own body at (4,4), so the board
                // is unchanged.
                Assert.Equal(new[] { 2, 1 }, new[] { Data.field[4][4], Data.field[4][5] });

                // the head moves into an empty cell and the tail follows
                Jump(w, 6);
                Assert.Equal(new[] { 0, 2, 1 }, new[] { Data.field[4][4], Data.field[4][5], Data.field[5][5] });

                // the board's edge stops a move
                Jump(w, 11);
                // Four steps take player 2's head from row 25 to 29 with the tail one row above;
                // the fifth is refused at the edge and the length stays 2.
                Assert.Equal(new[] { -2, -1 }, new[] { Data.field[28][24], Data.field[29][24] });
                Assert.Equal(2, Data.p2length);
            }
        }
    }
}
