/*
 * Runs one shared mouse-catching game across all connected pages. A static timer sometimes shows
 * the mouse at one random spot on every page. The first click hides it everywhere and records who
 * clicked and how long it took. All sessions share static state guarded by one lock, joining the
 * list on connect and leaving it on disconnect.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace WebService
{
    public class Game : Scot.Document
    {
        static List<Game> players = new List<Game>();
        static readonly object _locker = new object();
        static Timer PlayTimer = new Timer();
        static Boolean MouseVisible = false;
        static String scores = "";
        static int conno = 0;
    
        static int x;
        static int y;
        static DateTime StartTime;
        static Random random = null;

        /// <summary>
        /// Runs once before the type is first used, so the 300 ms timer keeps ticking even when no
        /// page is connected.
        /// </summary>
        static Game()
        {
            PlayTimer.Interval = 300;
            PlayTimer.Elapsed += new ElapsedEventHandler(PlayTimer_Elapsed);
            PlayTimer.Start();
        }

        static void PlayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (random == null)
                random = new Random();

            // While hidden, each tick has a one-in-five chance to reveal, so the mouse appears
            // after about 300 / 0.2 = 1500 ms on average.
            if (!MouseVisible && random.NextDouble()<0.2)
            {
                lock (_locker)
                {
                    // Each axis gets 0 to 349, and every player is shown the same spot.
                    x = (int)(random.NextDouble() * 350);
                    y = (int)(random.NextDouble() * 350);
                    foreach (Game game in players)
                        game.Show();
                    MouseVisible = true;
                    StartTime = DateTime.Now;
                }
            }
        }

        Scot.Element room;
        Scot.Img mouse;
        Scot.InputText name;
        Scot.TextArea score;

        string player;

        protected override void OnConnect()
        {
            room = Elements["room"];
            mouse = (Scot.Img)Elements["mouse", typeof(Scot.Img)];
            name=(Scot.InputText)Elements["name",typeof(Scot.InputText)];
            score=(Scot.TextArea)Elements["score",typeof(Scot.TextArea)];
            mouse.OnClick += new Scot.JsInputEventHandler(mouse_OnClick);
            // Increment returns the new count, so the first connection is Guest0 and the second is
            // Guest1.
            player=name.Text="Guest"+(System.Threading.Interlocked.Increment(ref conno)-1);
            name.OnChange+=new EventHandler(name_OnChange);

            lock (_locker)
            {
                players.Add(this);
                // Brings a late joiner into the current round's state.
                if (MouseVisible)
                    Show();
                else
                    Hide();
            }
        }

        void name_OnChange(object sender, EventArgs e)
        {
            player=name.Text;
        }

        void mouse_OnClick(object sender, Scot.JsInputEventArgs e)
        {
            lock (_locker)
            {
                // Only the first click in a round scores, because later clicks find the mouse
                // already hidden.
                if (MouseVisible)
                {
                    // The newest result goes on top, and history longer than 500 characters is cut
                    // to its first 450 before the new line is added.
                    scores = player + " " + (DateTime.Now - StartTime).ToString() + "\r\n" + (scores.Length>500?scores.Substring(0,450):scores);
                    foreach (Game game in players)
                        game.Hide();
                    MouseVisible = false;
                }
            }
        }

        void Show()
        {
            mouse.Style.Left = x;
            mouse.Style.Top = y;
            mouse.Style.Visibility = Scot.Visibility.Visible;
        }
        void Hide()
        {
            mouse.Style.Visibility = Scot.Visibility.Hidden;
            score.Text = scores;
        }

        protected override void OnDisconnect()
        {
            lock (_locker)
            {
                players.Remove(this);
            }
        }
    }
}
