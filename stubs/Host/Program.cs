// The start: runs the game on the stand-in engine, reading commands from stdin or from the file named.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var game = Game.Start();
			bool echo = args.Length > 0 || Console.IsInputRedirected;
			using TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (echo) Console.WriteLine("> " + line);
				if (!game.Run(line)) break;
			}
			return game.Tree.ExitCode;
		}
	}
}
