// Stand-in for the real application server, which can't be had: hosts AppServerService on
// net.tcp://localhost:PORT/ so that AppServerProxy has a server to talk to.
using System;
using System.ServiceModel;
using System.Threading;
using AppServerClient.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the host; the one user and password it accepts are the pair given here.
        /// </summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            AppServerService.User = user;
            AppServerService.Password = password;
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        /// <summary>
        /// AppServer.exe PORT USER PASSWORD; runs until Enter, or until killed when there is no input.
        /// </summary>
        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
