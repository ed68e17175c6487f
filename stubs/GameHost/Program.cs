// A plain stand-in for the game host's UDP side, not the game: it answers the few InSim packets
// that the example sends (ISI, VER, NCN, MST, ISC) from a roster given on its command line.
// Usage: GameHost [PORT] USER:NICK[:CAR] ...
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GameHost
{
	class Program
	{
		static UdpClient udp;
		static IPEndPoint client;

		static void Main(string[] args)
		{
			int port;
			int first = 1;
			if (args.Length == 0 || !Int32.TryParse(args[0], out port))
			{
				port = 29999;
				first = 0;
			}
			// Connection n is the n-th USER:NICK[:CAR]; a player ID is given to each one with a car.
			string[][] roster = new string[args.Length - first][];
			byte[] playerIDs = new byte[roster.Length];
			byte nextID = 1;
			for (int i = 0; i < roster.Length; i++)
			{
				roster[i] = args[first + i].Split(':');
				if (roster[i].Length > 2)
					playerIDs[i] = nextID++;
			}

			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
			Console.WriteLine("Stand-in game host on 127.0.0.1:{0} with {1} connections", port, roster.Length);
			while (true)
			{
				IPEndPoint from = null;
				byte[] pak = udp.Receive(ref from);
				string type = Encoding.ASCII.GetString(pak, 0, 3);
				Console.WriteLine(type);
				switch (type)
				{
					case "ISI":
						// The reply port is written low byte first.
						client = new IPEndPoint(from.Address, pak[4] + pak[5] * 256);
						break;
					case "ISC":
						client = null;
						break;
					case "VER":
						byte[] ver = Text(Text(Packet("VER", 20), 4, "0.1"), 12, "STUB");
						ver[18] = 4;
						Reply(ver);
						break;
					case "NCN":
						int n = pak[4];
						if (n < 1 || n > roster.Length)
							break;
						string[] c = roster[n - 1];
						byte[] ncn = Text(Text(Packet("NCN", 60), 4, c[0]), 28, c[1]);
						ncn[56] = (byte)n;
						Reply(ncn);
						if (playerIDs[n - 1] != 0)
						{
							byte[] npl = Text(Text(Text(Packet("NPL", 96), 4, c[0]), 28, c[1]), 60, c[2]);
							npl[95] = playerIDs[n - 1];
							Reply(npl);
						}
						break;
					case "MST":
						// The host shows the message: its text bytes go back as they came.
						byte[] mso = Packet("MSO", 132);
						Array.Copy(pak, 4, mso, 4, Math.Min(64, pak.Length - 4));
						Reply(mso);
						break;
				}
			}
		}

		static byte[] Packet(string type, int size)
		{
			byte[] b = new byte[size];
			Encoding.ASCII.GetBytes(type, 0, 3, b, 0);
			return b;
		}

		static byte[] Text(byte[] pak, int off, string text)
		{
			Encoding.Latin1.GetBytes(text, 0, text.Length, pak, off);
			return pak;
		}

		static void Reply(byte[] pak)
		{
			if (client != null)
				udp.Send(pak, pak.Length, client);
		}
	}
}
