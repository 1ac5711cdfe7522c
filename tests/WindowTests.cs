/*
 * Drives the ScotDemo form. Start must serve the port shown on the form and ask the desktop to
 * open its URL, and Close must stop serving. A port that is already in use must instead bring up
 * an error window, with Start left enabled.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using WebService;
using Xunit;

namespace Tests
{
    // The desktop window, under Xvfb.
    public class WindowTests
    {
        [Fact]
        public void StartServesThePortAndOpensTheBrowserAndCloseStopsIt()
        {
            // A fresh temp path, so that BROWSER's mkdir of <path>/<url> leaves a directory whose
            // existence proves the URL was opened.
            string opened = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // with no desktop handler for http found, xdg-open runs BROWSER
            Environment.SetEnvironmentVariable("XDG_DATA_DIRS", opened);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", opened);
            Environment.SetEnvironmentVariable("BROWSER", "mkdir -p " + opened + "/%s");
            ScotDemo demo = new ScotDemo();
            demo.Show();
            int port = (int) ((NumericUpDown) demo.Controls["Port"]).Value;
            Assert.InRange(port, 5000, 5998);
            Assert.Equal("http://localhost:" + port, demo.Controls["Url"].Text);
            ((Button) demo.Controls["Start"]).PerformClick();
            Assert.False(demo.Controls["Start"].Enabled);
            Assert.Contains("<table id=\"grid1\">", Page.Get("/", port));
            // Opening runs in another process, so this polls for up to five seconds, 50 times 100
            // ms.
            for (int wait = 0; wait < 50 && !Directory.Exists(opened + "/http:/localhost:" + port); wait++)
                Thread.Sleep(100);
            Assert.True(Directory.Exists(opened + "/http:/localhost:" + port));
            ((Button) demo.Controls["Close"]).PerformClick();
            Assert.Throws<SocketException>(() => new TcpClient("localhost", port));
        }

        [Fact]
        public void ABusyPortShowsTheErrorAndLeavesStartEnabled()
        {
            ScotDemo demo = new ScotDemo();
            demo.Show();
            // Takes the form's chosen port before Start, so the server cannot bind it.
            TcpListener busy = new TcpListener(IPAddress.Any, (int) ((NumericUpDown) demo.Controls["Port"]).Value);
            busy.Start();
            bool shown = false;
            // PerformClick does not return while the error window is open, so a UI timer on the
            // same message loop finds that other form, closes it and records that it appeared.
            System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 200 };
            close.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                    if (form != demo)
                    {
                        shown = true;
                        form.Close();
                        return;
                    }
            };
            close.Start();
            ((Button) demo.Controls["Start"]).PerformClick();
            close.Stop();
            busy.Stop();
            Assert.True(shown);
            Assert.True(demo.Controls["Start"].Enabled);
            demo.Close();
        }
    }
}
