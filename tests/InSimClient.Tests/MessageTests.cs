/*
 * Checks message text in both directions. Incoming MSS and MSO bytes are decoded with their
 * code-page switches, and outgoing Send and SendMessageToPlayer text is encoded and cut to fit the
 * packet. Packets that raise none of the counted events are read without stopping the client's
 * reading. Each test waits either on an event or on the next packet at the Host's socket.
 */
using System;
using System.Text;
using System.Threading;
using Xunit;

namespace InSimClient.Tests
{
	public class MessageTests
	{
		[Fact]
		public void WrittenAndHiddenMessagesAreDecodedWithTheirCodePage()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				// MSS text starts at byte 52. After ^C the byte C0 decodes to U+0410, and after ^J
				// the pairs 93 FA and 96 7B decode to one character each. The switch codes are
				// dropped, while the colour code ^1 stays.
				byte[] mss = Host.Text(Host.Text(Host.Packet("MSS", 116), 4, "alice"), 52, "^1hi ^C\u00C0^J\u0093\u00FA\u0096\u007B");
				Assert.Same(alice, host.Raise(h => host.Client.PlayerWroteMessage += h, mss));
				Assert.Equal("^1hi \u0410\u65E5\u672C", alice.LastWrittenMessage);

				string text = null;
				ManualResetEventSlim done = new ManualResetEventSlim();
				host.Client.HiddenMessageReceived += (s, m) => { text = m.Text; done.Set(); };
				string dots = new string('.', 60);
				// MSO text starts at byte 4. The ^E switch makes the final byte 8C read as U+015A,
				// and the 60 dots show that an incoming message longer than 63 characters arrives
				// whole.
				host.Send(Host.Text(Host.Packet("MSO", 132), 4, "^Eserver " + dots + "\u008C"));
				Assert.True(done.Wait(5000));
				Assert.Equal("server " + dots + "\u015A", text);
			}
		}

		[Fact]
		public void SentTextGoesOutAsCodePageBytesCutTo63AndToAPlayersConnection()
		{
			using (Host host = new Host())
			{
				host.Start();
				host.Client.Send("/msg ^C\u0410");
				byte[] mst = host.Expect("MST");
				// An MST is 68 bytes, 4 of header and 64 of text, and after ^C the character
				// U+0410 goes out as byte C0.
				Assert.Equal(68, mst.Length);
				Assert.Equal("/msg ^C\u00C0", Encoding.Latin1.GetString(mst, 4, 8));

				host.Client.Send("^J\u65E5" + new string('\u672C', 40));
				mst = host.Expect("MST");
				// Each repeated character takes two bytes. So ^J (2 bytes), the first character
				// (2) and 29 pairs (58) make 62 bytes, and a 30th pair would reach 64, past the
				// 63-byte limit.
				string twoByteCharacters = String.Concat(System.Linq.Enumerable.Repeat("\u0096\u007B", 29));
				Assert.Equal("^J\u0093\u00FA" + twoByteCharacters, Encoding.Latin1.GetString(mst, 4, 64).TrimEnd('\0'));

				host.Client.Send(new string('x', 100));
				mst = host.Expect("MST");
				Assert.Equal(new string('x', 63), Encoding.Latin1.GetString(mst, 4, 64).TrimEnd('\0'));

				Player bob = host.Connect("bob", "Bob", 3);
				host.Client.SendMessageToPlayer(bob, "hi");
				byte[] mtc = host.Expect("MTC");
				// MTC takes the target's connection number at byte 4 and its text from byte 8.
				Assert.Equal(3, mtc[4]);
				Assert.Equal("hi", Encoding.Latin1.GetString(mtc, 8, 64).TrimEnd('\0'));

				// The split falls at the space between the runs, and '/say ^3' is repeated on each
				// line. The first line keeps its own ^3 after the carried one, so the colour
				// appears twice.
				string[] lines = StringFormatter.FormatLFSText("/say ^3" + new string('a', 50) + " " + new string('b', 50), false);
				Assert.Equal(new string[] { "/say ^3^3" + new string('a', 50), "/say ^3" + new string('b', 50) }, lines);
			}
		}

		[Fact]
		public void OtherAndUnknownPacketsAreReadWithoutEventAndReadingGoesOn()
		{
			using (Host host = new Host())
			{
				host.Start();
				host.Connect("alice", "Alice", 1);
				host.Join("alice", 1);
				int events = 0;
				host.Client.PlayerChangedAids += (s, p) => events++;
				host.Client.PlayerPitted += (s, p) => events++;
				host.Client.PlayerSpectated += (s, p) => events++;
				host.Client.PlayerDisconnected += (s, p) => events++;
				// Handled follows each packet with a VTC and waits for VotedCancelled, so the
				// packet has been read by the time it returns.
				host.Handled(Host.Text(Host.Text(Host.Packet("LAP", 90), 4, "alice"), 52, "XFG"));
				host.Handled(Host.Packet("PIT", 26));
				host.Handled(Host.Packet("PEN", 10));
				host.Handled(Host.Packet("FLG", 10));
				host.Handled(Host.Packet("PLA", 10));
				host.Handled(Host.Text(Host.Packet("ISM", 40), 8, "A host"));
				host.Handled(Host.Packet("RES", 8));
				host.Handled(Host.Packet("MPE", 8));
				host.Handled(Host.Packet("QQQ", 8));
				Assert.Equal(0, events);
				// QQQ is printed as unknown, while MPE, which raises nothing, is still recognised.
				Assert.Contains("Unknown packet:QQQ", Host.Printed());
				Assert.DoesNotContain("Unknown packet:MPE", Host.Printed());
			}
		}
	}
}
