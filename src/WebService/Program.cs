/*
 * Starts the program either as a Windows service or as a desktop window.
 */
using System;
using System.ServiceProcess;
using Scot;

namespace WebService
{
    static class Program
    {
        static void Main(params string[] args)
        {
            // A first argument of SERVICE, in any letter case, hosts Service1 through the service
            // controller; any other start opens the ScotDemo form instead.
            if (args.Length>0 && String.Compare(args[0],"SERVICE",true)==0)
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
                { 
                    new Service1() 
                };
                ServiceBase.Run(ServicesToRun);
            }
            else
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.Run(new ScotDemo());
            }
        }
    }
}
