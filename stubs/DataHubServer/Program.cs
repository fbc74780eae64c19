// Stand-in for the DataHub web service: the console start of DataHubServer.
using System;
using System.IO;
using System.Threading;

namespace DataHubStandIn
{
    public static class Program
    {
        /// <summary>Usage: DataHubServer.exe [dataFolder] [port]; stops on Ctrl+C.</summary>
        public static void Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            var port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var server = DataHubServer.Start(port, dataFolder))
            {
                server.Log = Console.WriteLine;
                Console.WriteLine($"DataHub stand-in on {server.Address}v2/ with the records of {server.DataFolder}");
                stop.WaitOne();
            }
        }
    }
}
