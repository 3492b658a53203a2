// Stand-in for the game's REST account/store backend (the server TelneRen.Backend.DataService calls):
// the command line. `dotnet run --project stubs/Backend -- --port 8080 [--catalog PATH]`.
using System;
using System.IO;
using System.Threading;

namespace BackendStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string catalog = null;
			for (int i = 0; i < args.Length; i += 2)
			{
				if (i + 1 < args.Length && args[i] == "--port" && int.TryParse(args[i + 1], out port))
					continue;
				if (i + 1 < args.Length && args[i] == "--catalog")
				{
					catalog = args[i + 1];
					continue;
				}
				Console.Error.WriteLine("usage: Backend [--port N] [--catalog Assets/Resources/Json/catalog.json]");
				return 2;
			}

			var server = new BackendServer(port, catalog ?? BackendServer.FindCatalog(Directory.GetCurrentDirectory()));
			server.Start();
			Console.WriteLine("Backend stand-in listening on http://127.0.0.1:{0}/ (catalog {1})", port, server.CatalogPath);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
