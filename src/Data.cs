/*
 * Replays a two-player snake game on a 30x30 integer grid and paints it. InitField resets field
 * from the start grid. Each NextMove applies one logged Move through ProcessMove, which locates
 * the mover's head with Find, shifts the body with Advance, writes the new head and recounts both
 * lengths. All state is static and shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace visualizer
{
    /// <summary>
    /// Player 3 entries set cell (ai, aj) to 1000 and ignore dir.
    /// </summary>
    class Move
    {
        public int player;
        public char dir;
        public int ai, aj;
    }

    class Data
    {
        public const int SZ = 30;
        public static List<Move> moves;
        /// <summary>
        /// These arrays run parallel with dir, so index k moves di[k] rows and dj[k] columns.
        /// </summary>
        public static int[] di = { -1, 0, 1,  0 },
                     dj = {  0,-1, 0,  1 };
        public static char[] dir = { 'U', 'L', 'D', 'R' };
        /// <summary>
        /// 0 is empty and ±1000 are markers. Bodies run 1, 2, 3... for player 1 or -1, -2... for
        /// player 2, with the head at magnitude 1 and the tail at the largest magnitude.
        /// </summary>
        public static int[][] field;
        /// <summary>
        /// Counts the moves already applied, and is also the index of the next one.
        /// </summary>
        public static int curmove;
        public static int p1length, p2length;

        public static int[][] startfield;

        /// <summary>
        /// Stores the first row-major match; with no match, ri and rj keep their incoming values.
        /// </summary>
        public static void Find(int val, ref int ri, ref int rj)
        {
            for (int i = 0; i < SZ; i++)
            {
                for (int j = 0; j < SZ; j++)
                {
                    if (field[i][j] == val)
                    {
                        ri = i; rj = j;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds pl to every body cell of that player and clears the old tail only when to is 0.
        /// Example: a snake 1,2,3 moving onto an empty cell becomes 2,3 with the 4 cleared, and the
        /// caller writes head 1; moving onto 1000 keeps the 4, so the snake grows.
        /// </summary>
        public static void Advance(int pl, int to)
        {
            int ai, aj;
            ai = aj = 0;
            int am = -1;
            for (int i = 0; i < SZ; i++)
            {
                for (int j = 0; j < SZ; j++)
                {
                    if (field[i][j] == 1000)
                    {
                        continue;
                    }
                    if (field[i][j] == -1000)
                    {
                        continue;
                    }
                    if (field[i][j] * pl > 0)
                    {
                        // The largest magnitude before incrementing marks the tail.
                        if (field[i][j] * pl > am)
                        {
                            am = field[i][j] * pl;
                            ai = i;
                            aj = j;
                        }

                        field[i][j] = field[i][j] + pl;
                    }
                }
            }
            if (to == 0)
            {
                field[ai][aj] = 0;
            }
        }

        /// <summary>
        /// A step off the grid or onto a cell other than 0 or 1000 changes nothing, yet curmove
        /// still advances.
        /// </summary>
        public static void ProcessMove()
        {
            if (moves[curmove].player == 3)
            {
                field[moves[curmove].ai][moves[curmove].aj] = 1000;
            }
            else
            {
                int ai, aj;
                ai = aj = 0;
                if (moves[curmove].player == 1) Find(1, ref ai, ref aj);
                else Find(-1, ref ai, ref aj);
                int direc;
                int dirindex = 0;
                // An unmatched dir character leaves index 0, which is the 'U' step.
                for (direc = 0; direc < 4; direc++)
                {
                    if (dir[direc] == moves[curmove].dir)
                    {
                        dirindex = direc;
                    }
                }
                int i = ai + di[dirindex];
                int j = aj + dj[dirindex];
                if (i < 0 || i >= SZ || j < 0 || j >= SZ)
                {

                }
                else
                {
                    if (field[i][j] == 0 || field[i][j] == 1000)
                    {
                        if (moves[curmove].player == 1)
                        {
                            Advance(1, field[i][j]);
                            field[i][j] = 1;
                        }
                        else
                        {
                            Advance(-1, field[i][j]);
                            field[i][j] = -1;
                        }
                    }
                }
            }
            curmove++;
            // Lengths are recounted from scratch, skipping the ±1000 markers.
            p1length = p2length = 0;
            for (int i = 0; i < SZ; i++)
            {
                for (int j = 0; j < SZ; j++)
                {
                    if (field[i][j] == 1000)
                    {
                        continue;
                    }
                    if (field[i][j] == -1000)
                    {
                        continue;
                    }
                    if (field[i][j] > 0) p1length++;
                    if (field[i][j] < 0) p2length++;
                }
            }
        }

        /// <summary>
        /// Copies startfield rather than sharing it, so replays never alter the loaded grid. Heads
        /// always start at (4,4) and (25,25).
        /// </summary>
        public static void InitField()
        {
            field = new int[SZ][];
            for (int i = 0; i < SZ; i++)
            {
                field[i] = new int[SZ];
                for (int j = 0; j < SZ; j++)
                {
                    field[i][j] = startfield[i][j];
                }
            }
            field[4][4] = 1;
            field[25][25] = -1;
            curmove = 0;
            p1length = p2length = 1;
        }

        public static void NextMove()
        {
            if (curmove >= moves.Count)
            {
                return;
            }
            ProcessMove();
        }

        /// <summary>
        /// Each cell is a 10-pixel square at x = j*10, y = i*10, and heads get the darker shade.
        /// </summary>
        public static void DrawField(Graphics g)
        {
            for (int i = 0; i < SZ; i++)
            {
                for (int j = 0; j < SZ; j++)
                {
                    Color c = Color.White;
                    if (field[i][j] == 1000)
                    {
                        c = Color.Green;
                    }
                    else if (field[i][j] == -1000)
                    {
                        c = Color.Black;
                    }
                    else if (field[i][j] > 0)
                    {
                        if (field[i][j] == 1) c = Color.DarkRed; else c = Color.Red;
                    }
                    else if (field[i][j] < 0)
                    {
                        if (field[i][j] == -1) c = Color.DarkBlue; else c = Color.Blue;
                    }
                    g.FillRectangle(new SolidBrush(c), j * 10, i * 10, 10, 10);
                }
            }
            for (int i = 0; i < SZ; i++)
            {
                g.DrawLine(new Pen(Color.LightGray), i * 10, 0, i * 10, 31 * 10);
                g.DrawLine(new Pen(Color.LightGray), 0, i * 10, 31 * 10, i * 10);
            }
        }
    }
}
