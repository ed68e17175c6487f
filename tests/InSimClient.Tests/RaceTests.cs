/*
 * Feeds race packets to the client through the Host helper and checks what the players and events
 * hold afterwards. This covers car position and motion from MCI, the geometry helpers, votes,
 * restarts, the track name, pit and spectate flags, pit-stop and split times, and the camera view.
 * Players are connected and joined first so that the packets' player IDs resolve.
 */
using System;
using Xunit;

namespace InSimClient.Tests
{
	public class RaceTests
	{
		/// <summary>
		/// Writes car record i of an MCI. Records are 24 bytes after a 12-byte header, with the
		/// player ID at offset 3. Position follows as three 32-bit values in whole units times
		/// 65536, then speed, direction, heading and angular velocity as 16-bit values.
		/// </summary>
		static void Car(byte[] mci, int i, byte id, int x, int y, int z, ushort speed, ushort direction, ushort heading, short angvel)
		{
			int o = 12 + 24 * i;
			mci[o + 3] = id;
			BitConverter.GetBytes(x * 65536).CopyTo(mci, o + 4);
			BitConverter.GetBytes(y * 65536).CopyTo(mci, o + 8);
			BitConverter.GetBytes(z * 65536).CopyTo(mci, o + 12);
			BitConverter.GetBytes(speed).CopyTo(mci, o + 16);
			BitConverter.GetBytes(direction).CopyTo(mci, o + 18);
			BitConverter.GetBytes(heading).CopyTo(mci, o + 20);
			BitConverter.GetBytes(angvel).CopyTo(mci, o + 22);
		}

		[Fact]
		public void MultiCarInfoStoresEachKnownCarOncePerPacketAndGeometryWorksOnIt()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				Player bob = host.Connect("bob", "Bob", 2);
				host.Join("alice", 3);
				host.Join("bob", 4);
				int updates = 0;
				host.Client.RaceTrackingUpdated += (s, p) => updates++;

				byte[] mci = Host.Packet("MCI", 12 + 24 * 3);
				// Byte 8 holds the number of car records.
				mci[8] = 3;
				Car(mci, 0, 3, 10, 20, 1, 32768, 16384, 32768, -8192);
				// ID 9 belongs to no joined player, so this record is skipped.
				Car(mci, 1, 9, 0, 0, 0, 0, 0, 0, 0);
				Car(mci, 2, 4, 13, 24, 1, 0, 0, 0, 0);
				host.Raise(h => host.Client.RaceTrackingUpdated += h, mci);
				// The VTC round trip ensures no later RaceTrackingUpdated from the same MCI is
				// still pending. That way, updates being 1 proves a single event per packet.
				host.Handled(Host.Packet("VTC", 8));
				Assert.Equal(1, updates);

				Assert.Equal(10, alice.LastCarPositionX);
				Assert.Equal(20, alice.LastCarPositionY);
				Assert.Equal(1, alice.LastCarPositionZ);
				// Worked numbers: speed 32768 reads as 360, direction 16384 as 90, heading 32768
				// as 180 and angular velocity -8192 as -180.
				Assert.Equal(360, alice.LastSpeed, 6);
				Assert.Equal(90, alice.LastDirection);
				Assert.Equal(180, alice.LastHeading);
				Assert.Equal(-180, alice.LastAngularVelocity);

				// Alice sits at (10, 20, 1). A radius-1 circle around (10.5, 20) holds her and one
				// around (12, 20) does not. The sphere checks add z: 0.5 away is inside, 2 away is
				// not.
				Assert.True(alice.IsInCircle(10.5, 20, 1));
				Assert.False(alice.IsInCircle(12, 20, 1));
				Assert.True(alice.IsInSphere(10, 20, 1.5, 1));
				Assert.False(alice.IsInSphere(10, 20, 3, 1));
				// The arguments read as two x bounds, then two y bounds. She is outside when the x
				// range 11 to 12 misses 10, or when the y range 19 to 19.5 misses 20.
				Assert.True(alice.IsInRectangle(9, 11, 19, 21));
				Assert.False(alice.IsInRectangle(11, 12, 19, 21));
				Assert.False(alice.IsInRectangle(9, 11, 19, 19.5));
				// Bob is at (13, 24, 1), a 3-4-5 triangle from alice, so the distance is 5.
				Assert.Equal(5, alice.Distance(bob));
				// Angle gives the smaller gap between two headings in degrees, across 0 in either
				// order. Length is the 3D distance: sqrt(4 + 9 + 36) = 7.
				Assert.Equal(20, InSimClient.Angle(350, 10));
				Assert.Equal(20, InSimClient.Angle(10, 350));
				Assert.Equal(30, InSimClient.Angle(40, 10));
				Assert.Equal(7, InSimClient.Length(0, 0, 0, 2, 3, 6));
			}
		}

		[Fact]
		public void VotesAreReportedAndCancelled()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				// VTN holds the connection number at byte 4 and the vote action at byte 5. Actions
				// 2, 3 and 1 raise the restart, qualify and end-race events.
				byte[] vtn = Host.Packet("VTN", 8);
				vtn[4] = 1;
				vtn[5] = 2;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerVotedForRestart += h, vtn));
				vtn[5] = 3;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerVotedForQualify += h, vtn));
				vtn[5] = 1;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerVotedForEndRace += h, vtn));

				byte[] vta = Host.Packet("VTA", 8);
				// VTA carries only the action, at byte 4, and names no player.
				vta[4] = 2;
				host.Raise(h => host.Client.VoteForRestartSucceeded += h, vta);
				vta[4] = 3;
				host.Raise(h => host.Client.VoteForQualifySucceeded += h, vta);
				vta[4] = 1;
				host.Raise(h => host.Client.VoteForEndRaceSucceeded += h, vta);
				host.Raise(h => host.Client.VotedCancelled += h, Host.Packet("VTC", 8));

				// CancelVoting sends a VTC to the host.
				host.Client.CancelVoting();
				host.Expect("VTC");
			}
		}

		[Fact]
		public void RaceStateRestartsEndsAndSetsTheTrack()
		{
			using (Host host = new Host())
			{
				host.Start();
				byte[] rst = Host.Packet("RST", 16);
				host.Raise(h => host.Client.RaceRestarted += h, rst);
				// With byte 5 set to 10, the same RST raises QualificationsRestarted.
				rst[5] = 10;
				host.Raise(h => host.Client.QualificationsRestarted += h, rst);
				host.Raise(h => host.Client.ReturnedToEntryScreen += h, Host.Packet("REN", 8));
				// STA holds the track name from byte 20.
				host.Handled(Host.Text(Host.Packet("STA", 28), 20, "BL1"));
				Assert.Equal("BL1", host.Client.CurrentTrack);
			}
		}

		[Fact]
		public void PitsSpectatingAndPitStopTimeAreStoredAndJoiningClearsThem()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				host.Join("alice", 2);
				// PLP and PLL carry the player ID at byte 52.
				byte[] plp = Host.Packet("PLP", 53);
				plp[52] = 2;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerPitted += h, plp));
				Assert.True(alice.IsPitted);
				byte[] pll = Host.Packet("PLL", 53);
				pll[52] = 2;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerSpectated += h, pll));
				Assert.True(alice.IsSpectated);

				// Bytes 4 to 6 read as minutes, seconds and hundredths, so 0, 25 and 50 give
				// 0:25.50. Byte 13 is the player ID.
				byte[] psf = Host.Packet("PSF", 14);
				psf[5] = 25;
				psf[6] = 50;
				psf[13] = 2;
				Assert.Same(alice, host.Raise(h => host.Client.PitstopFinished += h, psf));
				Assert.Equal("0:25.50", alice.LastPitStopTime.Get());

				// A fresh NPL for the same player clears both the pitted and the spectated flag.
				host.Join("alice", 2);
				Assert.False(alice.IsPitted);
				Assert.False(alice.IsSpectated);
			}
		}

		[Fact]
		public void SplitTimesAreStoredUnderTheirNumber()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				host.Join("alice", 6);
				// Minutes, seconds and hundredths sit in bytes 4 to 6, so 1, 2, 3 gives 1:02.03,
				// and SP3 with only byte 4 set to 2 gives 2:00.00. Byte 9 is the player ID.
				byte[] sp2 = Host.Packet("SP2", 12);
				sp2[4] = 1;
				sp2[5] = 2;
				sp2[6] = 3;
				sp2[9] = 6;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerMakesSplitTime += h, sp2));
				byte[] sp3 = Host.Packet("SP3", 12);
				sp3[4] = 2;
				sp3[9] = 6;
				host.Raise(h => host.Client.PlayerMakesSplitTime += h, sp3);
				Assert.Equal(3, alice.LastSplitNumber);
				Assert.Equal("1:02.03", alice.LastSplitTime(2).Get());
				Assert.Equal("2:00.00", alice.LastSplitTime(3).Get());
				// Split 1 was never set, so LastSplitTime(1) returns null.
				Assert.Null(alice.LastSplitTime(1));
			}
		}

		[Fact]
		public void CameraChangeSetsTheView()
		{
			using (Host host = new Host())
			{
				host.Start();
				Player alice = host.Connect("alice", "Alice", 1);
				host.Join("alice", 4);
				byte[] cch = Host.Packet("CCH", 10);
				// CCH holds the view at byte 4 and the player ID at byte 9.
				cch[4] = (byte)ViewEnum.Heli;
				cch[9] = 4;
				Assert.Same(alice, host.Raise(h => host.Client.PlayerChangedCameraView += h, cch));
				Assert.Equal(ViewEnum.Heli, alice.LastView);
			}
		}
	}
}
