/*
 * Tests CodePage conversion, StringFormatter line splitting, and Players renumbering and
 * colourless lookup directly, without a network. A live check through Host then confirms that
 * packets naming unknown players raise no events.
 */
using System;
using Xunit;

namespace InSimClient.Tests
{
	public class RuleTests
	{
		static byte[] Bytes(string text)
		{
			return System.Text.Encoding.Latin1.GetBytes(text);
		}

		[Fact]
		public void CodePageSwitchesOnLettersKeepsColoursAndStopsAtZero()
		{
			// ^C and ^L switch the code page and vanish from the text, so the same byte C0 reads
			// as C0, then U+0410, then C0 again. The count 7 covers all input bytes.
			Assert.Equal("\u00C0\u0410\u00C0", CodePage.GetString(Bytes("\u00C0^C\u00C0^L\u00C0"), 0, 7));
			// A zero byte ends decoding even within the count, and colour codes such as ^1 are
			// kept.
			Assert.Equal("^1a\u0410", CodePage.GetString(Bytes("^1a^C\u00C0\0zz"), 0, 9));
			// Encoding picks each character's byte from the page chosen by the preceding switch
			// code, and keeps the switch codes in the output.
			Assert.Equal(Bytes("x^C\u00C0^L\u00C0"), CodePage.GetBytes("x^C\u0410^L\u00C0"));
			Assert.Equal(Bytes("^J\u0093\u00FA\u0096\u007Ba"), CodePage.GetBytes("^J\u65E5\u672Ca"));
			// GetBytes2 gives the same bytes as GetBytes for double-byte text.
			Assert.Equal(Bytes("^J\u0093\u00FA\u0096\u007Ba"), CodePage.GetBytes2("^J\u65E5\u672Ca"));
			byte[] b = new byte[4];
			// The offset form writes three characters into b from index 1, leaving b[0] zero.
			CodePage.GetBytes("^C\u0410", 0, 3, b, 1);
			Assert.Equal(Bytes("\0^C\u00C0"), b);
		}

		[Fact]
		public void FormatterRepeatsCommandCarriesColourBreaksAtSpacesAndQuietAddsColon()
		{
			string words = "one two three four five six seven eight nine ten eleven twelve thirteen";
			// With quiet set, each line repeats /o followed by a colon. The text splits at a
			// space, and the first line stays within 60 characters.
			string[] lines = StringFormatter.FormatLFSText("/o " + words, true);
			Assert.Equal(2, lines.Length);
			Assert.StartsWith("/o :one two", lines[0]);
			Assert.Equal(words, lines[0].Substring(4) + " " + lines[1].Substring(4));
			Assert.True(lines[0].Length <= 60);

			lines = StringFormatter.FormatLFSText("^2" + words, false);
			// A leading colour code is carried to the next line, and it does not reappear within
			// that line's text.
			Assert.Equal("^2", lines[1].Substring(0, 2));
			Assert.DoesNotContain("^2", lines[1].Substring(2));
			// Short text comes back as one unchanged line, and empty text as no lines.
			Assert.Single(StringFormatter.FormatLFSText("short", false), "short");
			Assert.Empty(StringFormatter.FormatLFSText("", false));
		}

		/// <summary>
		/// Builds a Player through its underscore fields, with no client or packets involved.
		/// </summary>
		static Player With(string nick, byte connection)
		{
			Player p = new Player();
			p._Nickname = nick;
			p._ConnectionNumber = connection;
			return p;
		}

		[Fact]
		public void LeaveMovesOnlyAHigherConnectionDownAndColourlessSearchStripsDigitsOnly()
		{
			Players list = new Players();
			Player a = With("^9Al^2ice", 1), b = With("Bob", 2), c = With("Carl", 3);
			list.Add(a);
			list.Add(b);
			list.Add(c);
			// Connection 3 leaves with 2 remaining: c goes and nobody moves. Then connection 1
			// leaves with 1 remaining: a goes and b moves from 2 to 1.
			list.UpdateConnectionsNumbersOnLeave(3, 2);
			Assert.Equal(new Player[] { a, b }, list.List);
			Assert.Equal(2, b._ConnectionNumber);
			list.UpdateConnectionsNumbersOnLeave(1, 1);
			Assert.Equal(new Player[] { b }, list.List);
			Assert.Equal(1, b._ConnectionNumber);

			list.Add(a);
			// The stored ^9Al^2ice is found by ^9Alice but not by Alice, so ^2 is stripped while
			// ^9 is not.
			Assert.Same(a, list.GetByColorlessNickname("^9Alice"));
			Assert.Null(list.GetByColorlessNickname("Alice"));
		}

		[Fact]
		public void PacketsAboutUnknownPlayersRaiseNothingButAnUnknownLeaveStillReports()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				host.Join("alice", 1);
				int events = 0;
				host.Client.PlayerJoinedRaceOrLeftPits += (s, p) => events++;
				host.Client.PlayerVotedForRestart += (s, p) => events++;
				host.Client.PlayerPitted += (s, p) => events++;
				host.Client.PlayerWroteMessage += (s, p) => events++;
				host.Client.PlayerRenamed += (s, p) => events++;

				// Each packet names a user, connection 7 or ID 9 that no player holds. Handled
				// confirms each was read, yet none may raise an event or change the list.
				host.Handled(Host.Npl("nobody", 9, "FZR", 8, 0));
				byte[] vtn = Host.Packet("VTN", 8);
				vtn[4] = 7;
				vtn[5] = 2;
				host.Handled(vtn);
				byte[] plp = Host.Packet("PLP", 53);
				plp[52] = 9;
				host.Handled(plp);
				host.Handled(Host.Text(Host.Text(Host.Packet("MSS", 116), 4, "nobody"), 52, "hi"));
				host.Handled(Host.Text(Host.Text(Host.Packet("CPR", 85), 4, "nobody"), 52, "Nick"));
				Assert.Equal(0, events);
				Assert.Equal(new Player[] { alice }, host.Client.ConnectedPlayers.List);
				Assert.Null(host.Client.ConnectedPlayers.GetByID(9));
				Assert.False(alice.IsPitted);

				// A CNL for the unknown connection 5 still raises PlayerDisconnected, with a null
				// player, and leaves alice in place.
				byte[] cnl = Host.Packet("CNL", 54);
				cnl[52] = 5;
				Assert.Null(host.Raise(h => host.Client.PlayerDisconnected += h, cnl));
				Assert.Equal(new Player[] { alice }, host.Client.ConnectedPlayers.List);
			}
		}
	}
}
