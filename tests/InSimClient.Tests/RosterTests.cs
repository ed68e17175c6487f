/*
 * Checks how the client's player list follows NCN, NPL, CNL, PFL, TOC and CPR packets. Players are
 * added, looked up, removed, renumbered, moved between cars and renamed. The tests also check
 * which requests the client sends for a refresh or a recheck.
 */
using System;
using Xunit;

namespace InSimClient.Tests
{
	public class RosterTests
	{
		[Fact]
		public void ConnectionsAreAddedRemovedRenumberedRefreshedAndFound()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "^1Alice", 1);
				// Nicknames are decoded too: B, ^C and byte C0 are stored as B and U+0410, with
				// the switch code dropped.
				Player bob = host.Connect("bob", "B^C\u00C0", 2);
				Player carl = host.Connect("carl", "Carl", 3);
				Assert.Equal("alice", alice.Username);
				Assert.Equal("B\u0410", bob.Nickname);
				host.Join("bob", 7);

				Players list = host.Client.ConnectedPlayers;
				Assert.Same(alice, list.GetByUsername("alice"));
				// The colourless lookup finds the stored ^1Alice under Alice.
				Assert.Same(alice, list.GetByNickname("^1Alice"));
				Assert.Same(alice, list.GetByColorlessNickname("Alice"));
				Assert.Same(bob, list.GetByID(7));
				Assert.Same(carl, list.GetByConnectionNumber(3));

				// Connection 1 leaves with 2 remaining, so carl, who held 3, takes number 1.
				byte[] cnl = Host.Packet("CNL", 54);
				cnl[52] = 1;
				cnl[53] = 2;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerDisconnected += h, cnl));
				Assert.Null(list.GetByUsername("alice"));
				Assert.Same(carl, list.GetByConnectionNumber(1));

				// RefreshConnections sends one NCN per number, 0 through 49, in order.
				host.Client.RefreshConnections();
				for (int i = 0; i < 50; i++)
				{
					Assert.Equal(i, host.Expect("NCN")[4]);
				}
			}
		}

		[Fact]
		public void NewPlayerSetsCarAndAidsThatFlagsChangeRecheckAndTakeOverMove()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "A^C\u00C0", 1);
				Player bob = host.Connect("bob", "Bob", 2);
				bool joined = false;
				host.Client.PlayerJoinedRaceOrLeftPits += (s, p) => joined = true;
				// Flags 0x0208 turn on auto gears and auto clutch, and driver type 1 sets
				// IsFemale. The same NPL has already raised PlayerJoinedRaceOrLeftPits when
				// PlayerChangedAids arrives.
				Player p1 = host.Raise(h => host.Client.PlayerChangedAids += h, Host.Npl("alice", 5, "XFG", 0x0208, 1));
				Assert.True(joined);
				Assert.Same(alice, p1);
				Assert.Equal("XFG", alice.LastCarUsed);
				Assert.True(alice.IsUsingAutoGears);
				Assert.True(alice.IsUsingAutoClutch);
				Assert.False(alice.IsUsingMouse);
				Assert.True(alice.IsFemale);
				Assert.False(alice.IsAI);
				Assert.False(alice.IsSpectated);

				byte[] pfl = Host.Packet("PFL", 10);
				// PFL byte 5 is the flags' high byte, so 1024 turns the mouse on and, with its
				// other bits clear, auto gears off. Byte 9 is the player ID.
				pfl[5] = 1024 >> 8;
				pfl[9] = 5;
				host.Raise(h => host.Client.PlayerChangedAids += h, pfl);
				Assert.True(alice.IsUsingMouse);
				Assert.False(alice.IsUsingAutoGears);

				// One NPL request goes out per player in list order, with the ID at byte 7: 5 for
				// alice, then 0 for bob, who has none.
				host.Client.RecheckPlayersControls();
				Assert.Equal(5, host.Expect("NPL")[7]);
				Assert.Equal(0, host.Expect("NPL")[7]);

				// TOC moves car ID 5 from alice to bob, and alice is then found under ID 255.
				byte[] toc = Host.Text(Host.Text(Host.Packet("TOC", 102), 4, "alice"), 52, "bob");
				toc[101] = 5;
				host.Handled(toc);
				Assert.Same(bob, host.Client.ConnectedPlayers.GetByID(5));
				Assert.Same(alice, host.Client.ConnectedPlayers.GetByID(255));
			}
		}

		[Fact]
		public void RenameChangesTheNickname()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				// CPR holds the username at 4, the old nickname at 28 and the new one at 52.
				byte[] cpr = Host.Text(Host.Text(Host.Text(Host.Packet("CPR", 85), 4, "alice"), 28, "Alice"), 52, "^2Ally");
				Assert.Same(alice, host.Raise(h => host.Client.PlayerRenamed += h, cpr));
				Assert.Equal("^2Ally", alice.Nickname);
			}
		}
	}
}
