// Stand-in for the registry server: the web registry, its app verification (which always refuses)
// and the socket registry, on 127.0.0.1.
using System;

namespace Registry
{
	public static class Program
	{
		private const string USAGE = "usage: dotnet run --project stubs/Registry -- [--port 8080] [--socket-port 8088]";

		public static int Main(string[] args)
		{
			int port = 8080;
			int socketPort = 8088;
			for(int i = 0; i < args.Length; i++)
			{
				if(i + 1 < args.Length && args[i] == "--port" && int.TryParse(args[i + 1], out port)) { i++; continue; }
				if(i + 1 < args.Length && args[i] == "--socket-port" && int.TryParse(args[i + 1], out socketPort)) { i++; continue; }
				Console.Error.WriteLine(USAGE);
				return 2;
			}

			RegistryServer server = new RegistryServer(port, socketPort);
			try
			{
				server.Start();
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + " and :" + socketPort + ": " + e.Message);
				return 1;
			}
			// Runs until standard input ends or says quit.
			string line;
			while((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
			}
			server.Stop();
			return 0;
		}
	}
}
