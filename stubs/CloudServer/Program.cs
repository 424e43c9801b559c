// Stand-in for the print cloud's web API: starts the server of Server.cs from the command line.
using System;
using System.IO;

namespace CloudServer
{
    public static class Program
    {
        /// <summary>
        /// CloudServer.exe users.xml [port]: serves http://127.0.0.1:port/heleni (port 8080 by
        /// default) until it is stopped (Ctrl+C); uploads are kept in an "uploads" folder beside
        /// the users file.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CloudServer.exe users.xml [port]");
                return 2;
            }
            string port = args.Length > 1 ? args[1] : "8080";
            string usersFile = Path.GetFullPath(args[0]);
            var server = new Server(usersFile, Path.Combine(Path.GetDirectoryName(usersFile), "uploads"));
            server.Log = Console.Out;
            server.Start("http://127.0.0.1:" + port + "/");
            Console.WriteLine("Serving http://127.0.0.1:" + port + "/heleni");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
