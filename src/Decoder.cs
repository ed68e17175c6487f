using System;
using System.Collections;

namespace InSimClient
{
	/// <summary>
	/// Container for all packet decoders
	/// </summary>
	class Decoder
	{
		#region VER

		/// <summary>
		/// Version packet
		/// </summary>
		public class VER
		{
			/// <summary>
			/// Game version, as a string(eg: 0.2X8)
			/// </summary>
			public readonly string Version;

			/// <summary>
			/// Product name(always DEMO for demo, S1 for full)
			/// </summary>
			public readonly string Product;

			/// <summary>
			/// InSim version
			/// </summary>
			public readonly int InSimVersion;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="packet"> The packet </param>
			public VER(byte[] packet)
			{
				// Fixed-width text fields are read at set offsets; the packet must be at least 20
				// bytes for the InSim version read.
				Version = CodePage.GetString(packet,4,8);
				Product = CodePage.GetString(packet,12,6);
				// Read as a little-endian 16-bit value on the usual platforms, so two bytes at
				// offsets 18 and 19 are consumed.
				InSimVersion = BitConverter.ToInt16(packet,18);
			}
		}

		#endregion

		#region VTN

		/// <summary>
		/// All possible vote actions
		/// </summary>
		public enum VoteAction
		{
			/// <summary>
			/// No action
			/// </summary>
			None=0,

			/// <summary>
			/// End Race action
			/// </summary>
			EndRace=1,

			/// <summary>
			/// Restart Race action
			/// </summary>
			Restart=2,

			/// <summary>
			/// Qualify action
			/// </summary>
			Qualify=3
		}
		
		/// <summary>
		/// VTN (VoTe Notify) Packet. Raised when a player on host vited to perform an
		/// action(end race,restart etc...)
		/// </summary>
		public class VTN
		{
			/// <summary>
			/// ID of the player who voted
			/// (255 for AutoEngineer restart)
			/// </summary>
			private byte _Connection;
			
			/// <summary>
			/// ID of the player who voted
			/// (255 for AutoEngineer restart)
			/// </summary>
			public byte Connection
			{
				get
				{
					return _Connection;
				}
			}
			
			/// <summary>
			/// The action voted (see VoteAction)
			/// </summary>
			private VoteAction _Action;

			/// <summary>
			/// The action voted (see VoteAction)
			/// </summary>
			public VoteAction Action
			{
				get
				{
					return _Action;
				}
			}
			
			/// <summary>
			/// Reconstructs the packet from a byte array input.
			/// </summary>
			/// <param name="packet">Packet</param>
			public VTN(byte[] packet)
			{
				_Connection = packet[4];
				// The byte is cast without a range check, so a value above 3 gives an unnamed
				// VoteAction.
				_Action =(VoteAction)packet[5];
			}
		}
		#endregion

		#region VTA

		/// <summary>
		/// VTA(VoTe Action) packet. Raised when an action has finished succesfully -
		/// eg:the race has restarted or the duel option is now on.
		/// </summary>
		public class VTA
		{
			/// <summary>
			/// The action voted (see VoteAction)
			/// </summary>
			private VoteAction _Action;

			/// <summary>
			/// The action voted (see VoteAction)
			/// </summary>
			public VoteAction Action
			{
				get
				{
					return _Action;
				}
			}

			/// <summary>
			/// Reconstructs the packet from a byte array input.
			/// </summary>
			/// <param name="packet">Packet</param>
			public VTA(byte[] packet)
			{
				_Action =(VoteAction)packet[4];
			}
		}
		#endregion

		#region VTC

		/// <summary>
		/// VTC(VoTe Cancel) packet. Raised when our vote was cancelled(several
		/// people voted for different actions)
		/// </summary>
		public class VTC
		{
			/// <summary>
			/// Reconstructs the packet
			/// </summary>
			/// <param name="packet"> The raw packet </param>
			public VTC(byte[] packet) { }
		}
		#endregion

		#region MCI

		/// <summary>
		/// MCI packet(Multi Car Info).
		/// </summary>
		public class MCI
		{
			private ArrayList _Players = new ArrayList();
			/// <summary>
			/// List of MCIPlayers that were updated in this packet(max
			/// 8)
			/// </summary>
			public MCIPlayer[] Players
			{
				get
				{
					// Returns a fresh array on each read, so changing that array does not alter
					// the stored list.
					return (MCIPlayer[])_Players.ToArray(typeof(MCIPlayer));
				}
			}

			/// <summary>
			/// Reconstructs the MCI packet from an array of bytes.
			/// </summary>
			public MCI(byte[] packet)
			{
				// Byte 8 gives the car count, but at most 8 blocks of 24 bytes from offset 12 are
				// read, so the packet needs 12+24*n bytes.
				int numpaks = packet[8];
				// Capping at 8 keeps reads inside the fixed block area even if the count byte is
				// larger.
				for(int i=0; i<Math.Min(8,numpaks); i++)
				{
					// The player ID sits at byte 3 inside each 24-byte block; bytes 0 to 2 of the
					// block are skipped.
					byte playerID = packet[ 12+24*i+3];

					int xrel = BitConverter.ToInt32(packet,12+24*i+4);
					int yrel = BitConverter.ToInt32(packet,12+24*i+8);
					int zrel = BitConverter.ToInt32(packet,12+24*i+12);
					ushort speed = BitConverter.ToUInt16(packet,12+24*i+16);

					ushort direction = BitConverter.ToUInt16(packet,12+24*i+18);
					ushort heading = BitConverter.ToUInt16(packet,12+24*i+20);
					short angvel = BitConverter.ToInt16(packet,12+24*i+22);
				
					// Positions are fixed-point with 16 fraction bits, so a raw 65536 gives 1.0
					// and a raw 131072 gives 2.0.
					double x = xrel / 65536.0;
					double y = yrel / 65536.0;
					double z = zrel / 65536.0;
					// Raw speed divided by 327.68 gives metres per second and times 3.6 gives
					// km/h, e.g. 32768 gives 100 m/s or 360 km/h.
					double speed2 = (speed / 327.68) * 3.6;
					// 32768 raw units equal 180 degrees, so the unsigned 0..65535 range maps to 0
					// up to just under 360 degrees.
					double direction2 = (direction * 180) / 32768.0;
					double heading2 = (heading * 180) / 32768.0;
					// Angular velocity is signed and 8192 raw units give 180, so -8192 yields
					// -180.
					double angvel2 = (angvel * 180) / 8192.0;
					
					_Players.Add( new MCIPlayer(playerID,x,y,z,speed2,direction2,heading2,angvel2) );
				}
			}

			/// <summary>
			/// Contains the data required by MCI Packet for a single player.
			/// </summary>
			public class MCIPlayer
			{
				private byte _PlayerID;

				private double _x;
				private double _y;
				private double _z;

				private double _speed;
				private double _direction;
				private double _heading;
				private double _angvel;

				/// <summary>
				/// Unique player id on the host
				/// </summary>
				public byte PlayerID
				{
					get
					{
						return _PlayerID;
					}
				}

				/// <summary>
				/// X position of the car
				/// </summary>
				public double X
				{
					get
					{
						return _x;
					}
				}

				/// <summary>
				/// Y position of the car
				/// </summary>
				public double Y
				{
					get
					{
						return _y;
					}
				}


				/// <summary>
				/// Z positionof the car
				/// </summary>
				public double Z
				{
					get
					{
						return _z;
					}
				}

				/// <summary>
				/// Speed in kmh
				/// </summary>
				public double Speed
				{
					get 
					{
						return _speed;
					}
				}

				/// <summary>
				/// Direction in degrees
				/// </summary>
				public double Direction
				{
					get
					{
						return _direction;
					}
				}


				/// <summary>
				/// Heading of the car in degree
				/// </summary>
				public double Heading
				{
					get
					{
						return _heading;
					}
				}

				/// <summary>
				/// Angular velocity of the car
				/// </summary>
				public double AngularVelocity
				{
					get
					{
						return _angvel;
					}
				}


				/// <summary>
				/// Creates the object
				/// </summary>
				/// <param name="playerID">Unique player id on the host</param>
				/// <param name="x">X position of the car</param>
				/// <param name="y">Y position of the car</param>
				/// <param name="z">Z position of the car</param>
				/// <param name="speed">Speed in kmh</param>
				/// <param name="direction">Direction in degrees</param>
				/// <param name="heading">Heading of the car in degree</param>
				/// <param name="angvel">Angular velocity of the car</param>
				internal MCIPlayer(byte playerID,double x,double y,double z, double speed, double direction, double heading, double angvel)
				{
					_PlayerID=playerID;

					_x=x;
					_y=y;
					_z=z;
			
					_speed=speed;
					_direction=direction;
					_heading=heading;
					_angvel=angvel;
				}
			}
		}
		#endregion

		#region NLP

		/// <summary>
		/// NLP packet(Nodelap PaKet)
		/// </summary>
		public class NLP {
			/// <summary>
			/// Reconstructs the packet
			/// </summary>
			/// <param name="packet"> The raw packet </param>
			public NLP(byte[] packet) { }
		}
		#endregion

		#region ISM

		/// <summary>
		/// ISM packet(Insim MultiPlayer). Raised every time this client joins
		/// or leaves a host, or when you create or leave a local host.
		/// Can be used to reset your player amount counter, etc. etc.
		/// </summary>
		public class ISM
		{
			private string _HostName;
			private bool host;

			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="packet"> Raw packet </param>
			public ISM(byte[] packet)
			{
				// Only the exact value 1 counts as host; any other byte reads as false.
				host = packet[4] == 1;
				// Host name comes from a 32-byte field at offset 8, so the packet must be at least
				// 40 bytes long.
				_HostName = CodePage.GetString(packet,8,32);
			}
		}
		#endregion

		#region RES

		/// <summary>
		/// RES packet(qualifying RESults)
		/// </summary>
		public class RES {
			/// <summary>
			/// Reconstructs the packet
			/// </summary>
			/// <param name="packet"> The raw packet </param>
			public RES(byte[] packet) { }
		}
		#endregion

		#region STA

		/// <summary>
		/// STA packet (STAte)
		/// </summary>
		public class STA {
			/// <summary>
			/// Short name of the track
			/// </summary>
			public readonly string ShortTrackName;

			/// <summary>
			/// Reconstructs the packet
			/// </summary>
			/// <param name="packet"> The raw packet </param>
			public STA(byte[] packet) {
				// Track name is the 6-byte field at offset 20, so the packet needs at least 26
				// bytes.
				ShortTrackName=CodePage.GetString(packet,20,6);
			}
		}
		#endregion

		#region MSS Message
		
		/// <summary>
		/// MSS packet(MeSSage)
		/// </summary>
		public class MSS
		{
			/// <summary>
			/// UserName which sent the message
			/// </summary>
			public readonly string UserName;
			
			/// <summary>
			/// The user's nick
			/// </summary>
			public readonly string PlayerName;
			
			/// <summary>
			/// The message itself(max 64 chars)
			/// </summary>
			public readonly string Message;

			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="packet"> The packet </param>
			public MSS(byte[] packet)
			{
				UserName=CodePage.GetString(packet,4,24);
				PlayerName=CodePage.GetString(packet,28,24);
				// The three text fields are consecutive at offsets 4, 28 and 52, so the packet
				// needs at least 116 bytes.
				Message=CodePage.GetString(packet,52,64);
			}
		}
		#endregion


		#region MSO UserMessage

		/// <summary>
		/// MSO packet(MeSsage Out)
		/// </summary>
		public class MSO
		{
			/// <summary>
			/// The user message(128 chars max, 8 lines of 64)
			/// </summary>
			public readonly string Message;

			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="packet"> The packet </param>
			public MSO(byte[] packet)
			{
				// Reads a single 128-byte text field from offset 4, so the packet must hold at
				// least 132 bytes.
				Message=CodePage.GetString(packet,4,128);
			}
		}

		#endregion

		#region NPL
		/// <summary>
		/// NPL packet(New PLayer)
		/// </summary>
		public class NPL
		{
			/// <summary>
			/// Driver flags controlling the way the player connects and drives
			/// </summary>
			[Flags]
			public enum PlayerFlags : ushort
			{
				/// <summary>
				/// Player swapped car left-right
				/// </summary>
				SwapSide=1,
				/// <summary>
				/// Player uses throttle cut for gear changes
				/// </summary>
				GearChangeCut=2,
				/// <summary>
				/// Player uses throttle blip for gear changes
				/// </summary>
				GearChangeBlip=4,
				/// <summary>
				/// Player uses automatic gears
				/// </summary>
				AutoGears=8,
				/// <summary>
				/// Player uses steering shifter
				/// </summary>
				Shifter=16,
				/// <summary>
				/// UNUSED
				/// </summary>
				Reserved_1=32,
				/// <summary>
				/// Player is using brake help
				/// </summary>
				HelpBrake=64,
				/// <summary>
				/// Player is using axis clutch
				/// </summary>
				AxisClutch=128,
				/// <summary>
				/// UNUSED
				/// </summary>
				Reserved2=256,
				/// <summary>
				/// Player is using automatic clutch
				/// </summary>
				AutoClutch=512,
				/// <summary>
				/// Player is using the mouse to drive
				/// </summary>
				Mouse=1024,
				/// <summary>
				/// Player is using keyboard(no help)
				/// </summary>
				KbNoHelp=2048,
				
				/// <summary>
				/// Player is using keybaord(stabilized)
				/// </summary>
				KbStabilised=4096,
				/// <summary>
				/// Player has a custom skin view
				/// </summary>
				CustomView=8192
			}
			
			/// <summary>
			/// Settings the driver has concerning his "type"
			/// </summary>
			[Flags]
			public enum DriverType : int
			{
				/// <summary>
				/// Driver is using the female skin
				/// </summary>
				Female=1,
				/// <summary>
				/// Driver is an AI driver
				/// </summary>
				AI=2
			}
				
			/// <summary>
			/// The username on lfs.net
			/// </summary>
			public readonly string userName;
			
			/// <summary>
			/// The player nick
			/// </summary>
			public readonly string nickName;

			/// <summary>
			/// Abbreviation of the car being used(_carName_ etc)
			/// </summary>
			public readonly string carName;
			
			/// <summary>
			/// Assigned playerselect ID
			/// </summary>
			public readonly byte playerID;
			
			/// <summary>
			/// Flags controlling the driver's profile
			/// </summary>
			public readonly PlayerFlags flags;
			
			/// <summary>
			/// Driver type
			/// </summary>
			public readonly DriverType _DriverType;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public NPL(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				nickName = CodePage.GetString(pak,28,24);
				carName = CodePage.GetString(pak,60,4);
				
				// The two flag bytes are joined low byte first, e.g. pak[92]=0x08 and pak[93]=0x02
				// give 0x0208, AutoGears plus AutoClutch.
				flags = (PlayerFlags)(pak[92] | (pak[93]<<8));
				
				// Only one byte is used, so only the lowest eight DriverType bits can ever be set.
				_DriverType = (DriverType)pak[94];
				playerID=pak[95];
			}	
		}
		#endregion

		#region LAP (Lap Time)
		/// <summary>
		///  LAP packet (LAP Time)
		/// </summary>
		public class LAP
		{
			/// <summary>
			/// The username on lfs.net
			/// </summary>
			public readonly string userName;

			/// <summary>
			/// The player nick
			/// </summary>
			public readonly string nickName;

			/// <summary>
			/// Abbreviation of the car being used(_carName_ etc)
			/// </summary>
			public readonly string carName;

			/// <summary>
			/// Player number
			/// </summary>
			public readonly int playerNumber;

			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly int playerID;

			/// <summary>
			/// Player's best lap so far
			/// </summary>
			public readonly Time lapTime;

			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public LAP(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				nickName = CodePage.GetString(pak,28,24);
				carName = CodePage.GetString(pak,52,4);	
				
				// The time takes three bytes at offsets 84 to 86; byte 87 is skipped before the
				// player bytes.
				lapTime = new Time(pak,84);
				
				playerNumber=pak[88];
				playerID=pak[89];
			}
		}

		#endregion

		#region SPX (Sector Passed)
		
		/// <summary>
		/// SPX packet (Sector Passed) 
		/// </summary>
		public class SPX
		{
			/// <summary>
			/// Split number
			/// </summary>
			public readonly int splitNum;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly int playerNumber;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly int playerID;
			
			/// <summary>
			/// Lap time
			/// </summary>
			public readonly Time splitTime;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public SPX(byte[] pak)
			{
				// Byte 2 is read as an ASCII digit, so '1' (49) becomes split 1; any other
				// character gives an out-of-range number.
				splitNum = pak[2] - 48;
				// The split time occupies bytes 4 to 6, with player number and ID following at 8
				// and 9.
				splitTime = new Time(pak,4);
				
				playerNumber=pak[8];
				playerID=pak[9];
			}		
		}
		#endregion

		#region RST (Race Start)
		
		/// <summary>
		/// RST (Race Start) packet
		/// </summary>
		public class RST
		{
			private int _QualifyMinutes;

			/// <summary>
			/// Race length(time in minutes)
			/// </summary>
			public int QualifyMinutes
			{
				get
				{
					return _QualifyMinutes;
				}
			}


			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public RST(byte[] pak)
			{
				// Only _QualifyMinutes is kept; the other values are read into locals and dropped
				// when the constructor ends.
				int reqint = pak[4];			// request echo if not 0
				_QualifyMinutes = pak[5];		// qualify time in minutes
				int numlaps = pak[6];			// number of laps( 4-135 ) ? - if qualifying 0 means unlimited
				string trackName = CodePage.GetString(pak,8,6);	// short track name
				int weatherNo = pak[14];		// weather (0,1,2 for S1-S3)
				int wind = pak[15];				// wind (0-off 1-weak 2-strong)
			}
		}
		#endregion

		#region REN (Race End)
		
		/// <summary>
		/// REN package (Race End)
		/// </summary>
		public class REN {
			/// <summary>
			/// Reconstructs the packet
			/// </summary>
			/// <param name="pak"> The raw packet </param>
			public REN(byte[] pak) { }
		}
		#endregion

		#region NCN (New CoNnection)
		
		/// <summary>
		/// NCN packet (New CoNnection)
		/// </summary>
		public class NCN
		{
			/// <summary>
			/// Username on lfs.net
			/// </summary>
			public readonly string userName;
			
			/// <summary>
			/// Player nick
			/// </summary>
			public readonly string nickName;
			
			/// <summary>
			/// Connection's ID
			/// </summary>
			public readonly byte connectionNumber;
		
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public NCN(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				nickName = CodePage.GetString(pak,28,24);
				// The connection number is at offset 56, leaving bytes 52 to 55 unread between the
				// nickname and it.
				connectionNumber=pak[56];
			}
		}
		#endregion

		#region CNL (ConNection Left)
		
		/// <summary>
		/// CNL packet (ConNection Left)
		/// </summary>
		public class CNL
		{
			/// <summary>
			/// Username on lfs.net
			/// </summary>
			public readonly string userName;
			
			/// <summary>
			/// Nick on host
			/// </summary>
			public readonly string nickName;
			
			/// <summary>
			/// ConnectionNumber of the player
			/// </summary>
			public readonly byte connectionNumber;
			
			/// <summary>
			/// Connection left out of total
			/// </summary>
			public readonly byte totalConnections;
		
			/// <summary>
			/// Reconstructs the packet from the byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public CNL(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				nickName = CodePage.GetString(pak,28,24);
				connectionNumber=pak[52];
				// The count byte sits right after the connection number, so the packet must be at
				// least 54 bytes.
				totalConnections=pak[53];
			}
		}
		#endregion

		#region CPR (Client ProfileR)
		
		/// <summary>
		/// CPR packet (Client ProfileR)
		/// </summary>
		public class CPR
		{
			/// <summary>
			/// Username on lfs.net
			/// </summary>
			public readonly string userName;
			
			/// <summary>
			/// Old nick on host
			/// </summary>
			public readonly string oldNickName;
			
			/// <summary>
			/// New nick on host
			/// </summary>
			public readonly string newNickName;
			
			/// <summary>
			/// Number plate
			/// </summary>
			public readonly string plate;
			
			/// <summary>
			/// Unique player ID
			/// </summary>
			public readonly byte uniqueID;
		
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The raw packet </param>
			public CPR(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				oldNickName = CodePage.GetString(pak,28,24);
				newNickName = CodePage.GetString(pak,52,24);
				plate = CodePage.GetString(pak,76,8);
				// The plate is an 8-byte text field from offset 76, with the unique ID directly
				// after it at 84.
				uniqueID=pak[84];
			}
		}
		#endregion

		#region PLP (PLayer Pits)
		
		/// <summary>
		/// PLP packet (PLayer Pits)
		/// </summary>
		public class PLP
		{
			/// <summary>
			/// Username on lfs.net
			/// </summary>
			public readonly string userName;
			
			/// <summary>
			/// Player nick
			/// </summary>
			public readonly string nickName;
			
			/// <summary>
			/// ID of the player
			/// </summary>
			public readonly byte uniqueID;
		
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public PLP(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				nickName = CodePage.GetString(pak,28,24);
				uniqueID=pak[52];
			}
		}
		#endregion

		#region PLL (Player LeaveL)
		
		/// <summary>
		/// PLL packet (Player LeaveL)
		/// </summary>
		public class PLL
		{
			/// <summary>
			/// Username on lfs.net
			/// </summary>
			public readonly string userName;
			
			/// <summary>
			/// Player nick
			/// </summary>
			public readonly string nickName;
			
			/// <summary>
			/// Player ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public PLL(byte[] pak)
			{
				userName = CodePage.GetString(pak,4,24);
				nickName = CodePage.GetString(pak,28,24);
				uniqueID=pak[52];
			}
		}
		#endregion

		#region PSF (Pit Stop Finish)
		
		/// <summary>
		/// PSF Packet (Pit Stop Finish)
		/// </summary>
		public class PSF
		{
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Time spent doing pit stop
			/// </summary>
			public readonly Time PitStopTime;
			
			private byte playerNum;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public PSF(byte[] pak)
			{
				// Time is read from bytes 4 to 6 and the player bytes come at 12 and 13, so the
				// packet needs 14 bytes.
				PitStopTime = new Time(pak,4);
				playerNum = pak[12];
				uniqueID=pak[13];
			}
		}
		#endregion

		#region PIT (Pitted)
		
		/// <summary>
		/// PIT packet (PIT)
		/// </summary>
		public class PIT
		{
			/// <summary>
			/// Laps done
			/// </summary>
			public readonly int lapsDone;
			
			/// <summary>
			/// Player flags
			/// </summary>
			public readonly int playerFlags;
			
			/// <summary>
			/// Penalty value
			/// </summary>
			public readonly byte penaltyValue;
			
			/// <summary>
			/// Number of pit stops
			/// </summary>
			public readonly byte numberOfPitStops;
			
			/// <summary>
			/// An array of 4 tyres changed
			/// </summary>
			public readonly byte[] tyreChanged;
			
			/// <summary>
			/// Work done in the pits
			/// </summary>
			public readonly int work;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte playerNum;

			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet</param>
			public PIT(byte[] pak)
			{
				// Both 16-bit fields are widened into int, so they can never turn negative.
				lapsDone = BitConverter.ToUInt16(pak,4);
				playerFlags = BitConverter.ToUInt16(pak,6);
				penaltyValue = pak[8];
				numberOfPitStops = pak[9];
				// A new 4-byte array per packet, so callers holding tyreChanged never see it
				// change later.
				tyreChanged = new byte[4];
				tyreChanged[0]=pak[12];
				tyreChanged[1]=pak[13];
				tyreChanged[2]=pak[14];
				tyreChanged[3]=pak[15];
				// Only the single byte at offset 16 is stored for work, so values above 255 cannot
				// be shown.
				work=pak[16];
				playerNum=pak[24];
				uniqueID=pak[25];
			}
		}
		#endregion

		#region PEN (PENalty given or cleared)
		
		/// <summary>
		/// PEN packet (PENalty)
		/// </summary>
		public class PEN
		{
			/// <summary>
			/// Old penalty applied(when penalty places this byte is set?)
			/// </summary>
			public readonly byte oldPenalty;
			
			/// <summary>
			/// New penalty
			/// </summary>
			public readonly byte newPenalty;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte playerNum;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public PEN(byte[] pak)
			{
				oldPenalty=pak[4];
				newPenalty=pak[5];
				playerNum=pak[8];
				uniqueID=pak[9];
			}
		}
		#endregion

		#region FLG (Trackflag)
		
		/// <summary>
		/// FLG packet (FLaGs on track)
		/// </summary>
		public class FLG
		{
			/// <summary>
			/// Is the flag on or off ?
			/// </summary>
			public readonly byte offOn;

			/// <summary>
			/// the flags
			/// </summary>
			public readonly byte flag;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte playerNum;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public FLG(byte[] pak)
			{
				offOn=pak[4];
				flag=pak[5];
				playerNum=pak[8];
				uniqueID=pak[9];
			}
		}
		#endregion

		#region TOC (Take Over Car)
		
		/// <summary>
		/// TOC packet (Take Over Car)
		/// </summary>
		public class TOC
		{
			/// <summary>
			/// Old username
			/// </summary>
			public readonly string oldUserName;
			
			/// <summary>
			/// Old player nick
			/// </summary>
			public readonly string oldNickName;
			
			/// <summary>
			/// New username
			/// </summary>
			public readonly string newUserName;
			
			/// <summary>
			/// New player nick
			/// </summary>
			public readonly string newNickName;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte playerNum;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet</param>
			public TOC(byte[] pak)
			{
				oldUserName = CodePage.GetString(pak,4,24);
				oldNickName = CodePage.GetString(pak,28,24);
				newUserName = CodePage.GetString(pak,52,24);
				newNickName = CodePage.GetString(pak,76,24);
				// Player number and ID follow four consecutive 24-byte name fields, so the packet
				// needs at least 102 bytes.
				playerNum=pak[100];
				uniqueID=pak[101];
			}
		}
		#endregion
	
		#region PFL (Player FLags)
		
		/// <summary>
		/// PFL packet (Player FLags)
		/// </summary>
		public class PFL
		{
			/// <summary>
			/// Player flags
			/// </summary>
			public readonly int flags;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte playerNum;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public PFL(byte[] pak)
			{
				flags = BitConverter.ToUInt16(pak,4);
				playerNum=pak[8];
				uniqueID=pak[9];
			}
		}
		#endregion

		#region PLA (Pit Leave Area)
		
		/// <summary>
		/// PLA packet (Pit Leave Area)
		/// </summary>
		public class PLA
		{
			/// <summary>
			/// Signify if the car is leaving or entering pit lane
			/// </summary>
			public readonly byte  fact;
			
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte  playerNum;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte  uniqueID;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public PLA(byte[] pak)
			{
				fact=pak[4];
				playerNum=pak[8];
				uniqueID=pak[9];
			}
		}
		#endregion

		#region CCH (Camera CHange)
		
		/// <summary>
		/// CCH packet (camera change)
		/// </summary>
		public class CCH
		{
			/// <summary>
			/// Player number
			/// </summary>
			public readonly byte playerNum;
			
			/// <summary>
			/// Player's ID
			/// </summary>
			public readonly byte uniqueID;
			
			/// <summary>
			/// Camera view
			/// </summary>
			public readonly ViewEnum camera;
			
			/// <summary>
			/// Reconstructs the packet from a byte array
			/// </summary>
			/// <param name="pak"> The packet </param>
			public CCH(byte[] pak)
			{
				// The byte is cast to ViewEnum without a range check, so unknown values pass
				// through unnamed.
				camera=(ViewEnum)pak[4];
				playerNum=pak[8];
				uniqueID=pak[9];
			}			
	  	}
		#endregion
	}
}
