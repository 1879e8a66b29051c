// Stand-in for the Unity player: starts the game and reads typed commands, one a line,
// from standard input or from the file named as the first argument.
using System;
using System.IO;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = null;
            string data = Path.Combine(AppContext.BaseDirectory, "PersistentData");
            for (int i = 0; i < args.Length; i++) {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else file = args[i];
            }
            var host = new Host(data, Console.Out);
            host.Boot();
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            string line;
            while (!host.Quit && (line = input.ReadLine()) != null) {
                if (!host.Execute(line)) break;
            }
            return 0;
        }
    }
}
