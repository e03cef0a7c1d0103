// Stands in for the streaming service's API: the console start.
// dotnet run --project stubs/BeamApi -- [--port 5080] [--data file.json]   (port also from MILETRO_API_PORT)
using System;
using System.Threading;

namespace BeamApi
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("MILETRO_API_PORT"), out var envPort) ? envPort : 5080;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port" && int.TryParse(args[i + 1], out var p)) port = p;
                else if (args[i] == "--data") data = args[i + 1];
                else { Console.Error.WriteLine("usage: BeamApi [--port N] [--data file.json]"); return 2; }
            }
            using (var server = Server.Start(port, data))
            {
                Console.WriteLine(server.BaseUrl);
                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
                done.Wait();
            }
            return 0;
        }
    }
}
