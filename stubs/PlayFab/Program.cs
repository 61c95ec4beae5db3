// Stand-in for the game's online save service, for this project: runs PlayFabServer until Ctrl-C or SIGTERM.
using System;
using System.Collections.Generic;
using System.Threading;

static class Program
{
	static int Main(string[] args)
	{
		int port = 5055;
		var coupons = new Dictionary<string, string>();
		for (int i = 0; i < args.Length; i += 2)
		{
			string v = i + 1 < args.Length ? args[i + 1] : "";
			int eq = v.IndexOf('=');
			if (args[i] == "--port" && int.TryParse(v, out int p)) port = p;
			else if (args[i] == "--coupon" && eq > 0) coupons[v[..eq]] = v[(eq + 1)..];
			else { Console.Error.WriteLine("usage: PlayFab [--port N] [--coupon CODE=ITEM]..."); return 2; }
		}
		var stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
		using var server = new PlayFabServer(port, coupons);
		server.Start();
		Console.WriteLine("listening on " + server.Url);
		stop.WaitOne();
		return 0;
	}
}
