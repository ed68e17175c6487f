using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace InSimClient.Tests
{
	/// <summary>
	/// Plays the game host's UDP side on 127.0.0.1 for one real InSimClient, on free ports.
	/// </summary>
	class Host : IDisposable
	{
		static readonly StringWriter printed = new StringWriter();
		static readonly TextWriter output = TextWriter.Synchronized(printed);
		static Host() { Console.SetOut(output); }

		public readonly UdpClient Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		public readonly InSimClient Client;
		readonly IPEndPoint client;

		public Host(string adminPass = "")
		{
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			client = (IPEndPoint)s.LocalEndPoint;
			s.Close();
			Udp.Client.ReceiveTimeout = 5000;
			Client = new InSimClient("127.0.0.1", adminPass, ((IPEndPoint)Udp.Client.LocalEndPoint).Port, client.Port, 100);
		}

		public int ClientPort { get { return client.Port; } }

		/// <summary>What the library printed so far, from all tests.</summary>
		public static string Printed()
		{
			lock (output) return printed.ToString();
		}

		public static bool Prints(string text)
		{
			return SpinWait.SpinUntil(() => Printed().Contains(text), 5000);
		}

		public void Start()
		{
			Client.Start();
			Expect("ISI");
			Expect("NLI");
			Expect("VER");
		}

		public byte[] Expect(string type)
		{
			IPEndPoint from = null;
			byte[] b = Udp.Receive(ref from);
			Assert.Equal(type, Encoding.ASCII.GetString(b, 0, 3));
			return b;
		}

		public void Send(byte[] pak)
		{
			Udp.Send(pak, pak.Length, client);
		}

		/// <summary>A zeroed packet of the given size with its type in the first three bytes.</summary>
		public static byte[] Packet(string type, int size)
		{
			byte[] b = new byte[size];
			Encoding.ASCII.GetBytes(type, 0, 3, b, 0);
			return b;
		}

		public static byte[] Text(byte[] pak, int off, string text)
		{
			Encoding.Latin1.GetBytes(text, 0, text.Length, pak, off);
			return pak;
		}

		/// <summary>Sends the packet and returns the player of the first event raised after it.</summary>
		public Player Raise(Action<InSimClient.InSimEventDelegate> subscribe, byte[] pak)
		{
			Player seen = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			subscribe((sender, p) => { seen = p; done.Set(); });
			Send(pak);
			Assert.True(done.Wait(5000), "no event after " + Encoding.ASCII.GetString(pak, 0, 3));
			return seen;
		}

		/// <summary>Sends the packet, then a VTC, and waits for VotedCancelled: the packet was handled.</summary>
		public void Handled(byte[] pak)
		{
			Send(pak);
			Raise(h => Client.VotedCancelled += h, Packet("VTC", 8));
		}

		public Player Connect(string user, string nick, byte connection)
		{
			byte[] ncn = Text(Text(Packet("NCN", 60), 4, user), 28, nick);
			ncn[56] = connection;
			return Raise(h => Client.PlayerConnected += h, ncn);
		}

		public static byte[] Npl(string user, byte id, string car, ushort flags, byte driverType)
		{
			byte[] npl = Text(Text(Packet("NPL", 96), 4, user), 60, car);
			npl[92] = (byte)flags;
			npl[93] = (byte)(flags >> 8);
			npl[94] = driverType;
			npl[95] = id;
			return npl;
		}

		/// <summary>Waits for PlayerChangedAids, the last event an NPL raises.</summary>
		public Player Join(string user, byte id)
		{
			return Raise(h => Client.PlayerChangedAids += h, Npl(user, id, "XFG", 0, 0));
		}

		public void Dispose()
		{
			Client.Dispose();
			Udp.Dispose();
		}
	}
}
