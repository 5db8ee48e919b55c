// dotnet run --project example -- <settings.json> [commands.txt]
// Plays what Unity and the phone would for the app: boots it with the settings (see Player.Boot), runs
// frames, and takes the user's commands one a line from the file or from stdin (Commands.cs lists them).
// The backend stand-in must be running first: dotnet run --project stubs/Server -- 8765
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace WeldadexExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] == "-h" || args[0] == "--help")
            {
                Console.WriteLine("usage: dotnet run --project example -- <settings.json> [commands.txt]");
                Console.WriteLine(Player.Help);
                return args.Length < 1 ? 2 : 0;
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Settings settings = Settings.Load(args[0]);
            Player.Boot(settings);

            if (args.Length > 1)
            {
                foreach (string line in File.ReadLines(args[1]))
                    if (!Player.Command(line)) break;
                Player.Quit();
                return 0;
            }

            // stdin: the frames go on in real time while no command is waiting.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            while (!Player.Finished)
            {
                if (lines.TryTake(out string line, 0))
                {
                    if (!Player.Command(line)) break;
                }
                else if (lines.IsCompleted) break;
                else Player.Frames(1, true);
            }
            Player.Quit();
            return 0;
        }
    }
}
