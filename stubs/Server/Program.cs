// Stand-in for the app's backend and file server, not the real one.
// dotnet run --project stubs/Server -- [port (8765)] [data folder (stubs/Server/data)]
// Listens on http://127.0.0.1:<port>/ until Ctrl-C.
using System;
using System.Threading;

namespace WeldadexServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8765;
            if (args.Length > 0 && (!int.TryParse(args[0], out port) || port <= 0 || port > 65535))
            {
                Console.Error.WriteLine("usage: Server [port] [data folder]");
                return 2;
            }
            string data = args.Length > 1 ? args[1] : Backend.FindDataDir();
            if (data == null)
            {
                Console.Error.WriteLine("no data folder (stubs/Server/data) found; give it as the second argument");
                return 2;
            }
            using (Backend backend = new Backend(port, data))
            {
                backend.Log = line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + line);
                Console.WriteLine("backend stand-in listening on " + backend.Url + " (data: " + data + "); Ctrl-C ends");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
