/*
 * Drives a real InSimClient against the Host helper to check its UDP handshake, ACK echo and
 * shutdown; the assertions fix the packet order ISI, NLI, VER.
 */
using System.Text;
using Xunit;

namespace InSimClient.Tests
{
	public class ConnectionTests
	{
		[Fact]
		public void StartHandshakesAnswersAckAndStopSendsIscOnce()
		{
			using (Host host = new Host("secret"))
			{
				host.Client.Start();
				byte[] isi = host.Expect("ISI");
				// The ISI carries the client's listen port low byte first in bytes 4 and 5, and
				// the admin password from byte 8.
				Assert.Equal(host.ClientPort, isi[4] + isi[5] * 256);
				Assert.Equal("secret", Encoding.ASCII.GetString(isi, 8, 6));
				Assert.Equal(100, host.Expect("NLI")[4]);
				host.Expect("VER");

				byte[] ver = Host.Text(Host.Text(Host.Packet("VER", 20), 4, "0.5Z"), 12, "S2");
				ver[18] = 4;
				host.Send(ver);
				Assert.True(Host.Prints("Product:S2 Version:0.5Z InSim:4"), Host.Printed());

				byte[] ack = Host.Packet("ACK", 8);
				ack[4] = 77;
				host.Send(ack);
				Assert.Equal(77, host.Expect("ACK")[4]);

				host.Client.Stop();
				host.Expect("ISC");
				// A second Stop and the Dispose must send nothing more, so Available stays zero.
				host.Client.Stop();
				host.Client.Dispose();
				Assert.Equal(0, host.Udp.Available);
			}
		}

		[Fact]
		public void DisposeSendsIscToo()
		{
			using (Host host = new Host())
			{
				host.Start();
				host.Client.Dispose();
				host.Expect("ISC");
			}
		}
	}
}
