// Example: connects to a host, prints who connects and joins and the host's messages, and sends
// each line of standard input as a message.
// Usage: Example [HOST] [INSIMPORT] [LISTENPORT] [ADMINPASS]
using System;
using System.Threading;
using InSimClient;

namespace Example
{
	class Program
	{
		static AutoResetEvent shown = new AutoResetEvent(false);

		static void Main(string[] args)
		{
			string host = args.Length > 0 ? args[0] : "127.0.0.1";
			int inSimPort = args.Length > 1 ? Int32.Parse(args[1]) : 29999;
			int listenPort = args.Length > 2 ? Int32.Parse(args[2]) : 29998;
			string adminPass = args.Length > 3 ? args[3] : "";

			InSimClient.InSimClient client = new InSimClient.InSimClient(host, adminPass, inSimPort, listenPort, 100);
			client.PlayerConnected += new InSimClient.InSimClient.InSimEventDelegate(OnPlayerConnected);
			client.PlayerJoinedRaceOrLeftPits += new InSimClient.InSimClient.InSimEventDelegate(OnPlayerJoined);
			client.HiddenMessageReceived += new InSimClient.InSimClient.InSimMessageDelegate(OnMessage);
			client.Start();
			client.RefreshConnections();

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				foreach (string piece in StringFormatter.FormatLFSText(line, false))
				{
					client.Send(piece);
					// Waits up to a second for the host to show it, so piped input is not cut off by Stop.
					shown.WaitOne(1000);
				}
			}
			client.Stop();
		}

		static void OnPlayerConnected(object sender, Player p)
		{
			Console.WriteLine("Connected: {0} ({1})", p.Username, p.Nickname);
		}

		static void OnPlayerJoined(object sender, Player p)
		{
			Console.WriteLine("Joined: {0} in {1}", p.Username, p.LastCarUsed);
		}

		static void OnMessage(object sender, Message m)
		{
			Console.WriteLine("Message: {0}", m.Text);
			shown.Set();
		}
	}
}
