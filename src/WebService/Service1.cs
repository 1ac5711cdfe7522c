/*
 * A Windows service that, on start, serves the program's embedded resources and documents on port
 * 8080, and closes that server on stop.
 */
using System.ServiceProcess;
using Scot;

namespace WebService
{
  // The service runs the same server as the window's Start, on port 8080.
  public class Service1 : ServiceBase
  {
    WebSocketServer Server;

    public Service1()
    {
      ServiceName = "Service1";
    }

    protected override void OnStart(string[] args)
    {
      Server = new WebSocketServer(8080);
      Server.WebDirectories.Add(new ResourseWebDirectory(Properties.Resources.ResourceManager));
      Server.CreateDocument += Server_CreateDocument;
    }

    void Server_CreateDocument(object sender, CreateDocumentEventArgs e)
    {
      // Only the exact name Hello gets a First; for any other name e.Document is left as the event
      // gave it.
      if (e.ClassName.CompareTo("Hello") == 0)
        e.Document = new First();
    }

    protected override void OnStop()
    {
      Server.Close();
      Server = null;
    }
  }
}
