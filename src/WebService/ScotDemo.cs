/*
 * Desktop launcher for the demo. It picks a port, shows the matching localhost URL, and on Start
 * runs a WebSocketServer that serves resource files and builds First documents, then opens the URL
 * in a browser. Closing the form closes the server.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Scot;

namespace WebService
{
  public partial class ScotDemo : Form
  {
		WebSocketServer Server;
		
    public ScotDemo()
    {
      InitializeComponent();
      // NextDouble()*999+5000 falls in [5000, 5999) and the cast truncates, giving 5000 to 5998;
      // the changed value fires Port_ValueChanged, which fills Url.
      Port.Value= (int) (new Random().NextDouble()*999+5000);
    }
		
		void Port_ValueChanged(object sender, EventArgs e)
		{
      Url.Text = "http://localhost:" + Port.Value.ToString();
		}
		
    void Start_Click(object sender, EventArgs e)
		{
			try
			{
				Server = new WebSocketServer((int) Port.Value);
				Server.WebDirectories.Add(new ResourseWebDirectory(Properties.Resources.ResourceManager));
      	Server.CreateDocument += Server_CreateDocument;
				Process p = new Process();
				p.StartInfo.UseShellExecute = true;
				p.StartInfo.FileName = Url.Text;
				// Mono on Unix cannot shell execute a URL, so xdg-open opens it there.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					p.StartInfo = new ProcessStartInfo("xdg-open", Url.Text) { UseShellExecute = false };
				p.Start();
				// Start_Click cannot run again after a successful start.
				Start.Enabled=false;
				
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.Message);
      	// Server stays null if its constructor threw; otherwise it is closed here.
      	if (Server != null)
				{
					Server.Close();
					Server = null;	
				}
			}
		}
		
    void Server_CreateDocument(object sender, CreateDocumentEventArgs e)
		{
			// For any other class name, e.Document stays unset.
			if (e.ClassName.CompareTo("Hello") == 0)
				e.Document = new First();
		}
		
    void Close_Click(object sender, EventArgs e)
		{
			base.Close();
    }
		
    void ScotDemo_FormClosed(object sender, FormClosedEventArgs e)
    {
      if (Server != null)
      {
        Server.Close();
        Server = null;
      }
    }
  }
}
