// Program.cs - console entry of a stand-in for the Flow media server's media service (SOAP) and
// the REST paths used by the program, for running and testing on this machine.
// Usage: FlowServer.exe [prefix] [data file]
using System;
using System.IO;
using System.Threading;

namespace FlowServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string strPrefix = args.Length > 0 ? args[0] : "http://localhost:8080/Chameleon/";
            string strDataFile = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "flow-data.xml");

            FlowMediaServer objServer = new FlowMediaServer(strPrefix, strDataFile);
            objServer.Start();
            Console.Out.WriteLine("FlowServer listening on " + objServer.Prefix + " (data: " + strDataFile + ")");
            Console.Out.Flush();

            // Enter stops the server; with stdin closed or redirected ReadLine gives null, and the
            // server then runs until the process is killed.
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            objServer.Stop();
            return 0;
        }
    }
}
