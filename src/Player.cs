using System;

namespace InSimClient
{
	/// <summary>
	/// Stores the state of a player on the host.
	/// </summary>
	public class Player : EventArgs
	{
		private object _Data;

		internal string _Username;
		internal string _Nickname;
		internal byte _PlayerID;
		internal byte _ConnectionNumber;
				
		internal int _Flags;
		internal bool _IsSpectated=true;
		internal Decoder.NPL.DriverType _DriverType;
		
		internal bool _IsPitted;
		/// <summary>
		/// These default coordinates apply until the first position update, so area tests before
		/// that see this point.
		/// </summary>
		internal double _LastCarPositionX=200;
		internal double _LastCarPositionY=100;
		internal double _LastCarPositionZ;
		internal double _LastSpeed;
		internal double _LastHeading;
		internal double _LastDirection;
		internal double _LastAngularVelocity;
		internal string _LastCarUsed="";
		internal string _LastWrittenMessage="";
		internal int _LastSplitNumber;
		/// <summary>
		/// Holds three splits indexed from zero; entries stay null until a split time is stored.
		/// </summary>
		internal Time[] _LastSplitTime=new Time[3];
		internal Time _LastPitStopTime;
		internal ViewEnum _LastView=ViewEnum.Driver;
		
		/// <summary>
		/// A storage for variables
		/// </summary>
		public object Data
		{
			get { return _Data; }
			set { _Data=value; }
		}
		
		/// <summary>
		/// LFS account username
		/// </summary>
		public string Username
		{
			get { return _Username; }
		}

		/// <summary>
		/// Displayed name in the game
		/// </summary>
		public string Nickname
		{
			get { return _Nickname; }
		}
		
		/// <summary>
		/// Is the driver using the brake help
		/// </summary>
		public bool IsUsingBrakeHelp
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.HelpBrake)!=0;}
		}

		/// <summary>
		/// Is the driver using automatic clutch
		/// </summary>
		public bool IsUsingAutoClutch
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.AutoClutch)!=0;}
		}

		/// <summary>
		/// Is the driver using automatic shifter
		/// </summary>
		public bool IsUsingAutoGears
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.AutoGears)!=0;}
		}

		/// <summary>
		/// Is the driver using the mouse
		/// </summary>
		public bool IsUsingMouse
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.Mouse)!=0;}
		}

		/// <summary>
		/// Is the driver using the axis clutch
		/// </summary>
		public bool IsUsingAxisClutch
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.AxisClutch)!=0;}
		}

		/// <summary>
		/// Is the driver using keyboard stabilised
		/// </summary>
		public bool IsUsingKeyboardStabilised
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.KbStabilised)!=0;}
		}

		/// <summary>
		/// Is the driver using keyboard non stabilised
		/// </summary>
		public bool IsUsingKeyboardNonStabilised
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.KbNoHelp)!=0;}
		}

		/// <summary>
		/// Is the driver using throttle blip for gear changes
		/// </summary>
		public bool IsUsingThrottleBlipOnGearChange
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.GearChangeBlip)!=0;}
		}

		/// <summary>
		/// Is the driver using throttle cut for gear changes
		/// </summary>
		public bool IsUsingThrottleCutOnGearChange
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.GearChangeCut)!=0;}
		}

		/// <summary>
		/// Is it a right sided driver or a left sided one - swaper control flag
		/// </summary>
		public bool IsRightSidedDriver
		{
			get { return (_Flags & (int)Decoder.NPL.PlayerFlags.SwapSide)!=0;}
		}

		/// <summary>
		/// Is the driver pitted ?
		/// </summary>
		public bool IsPitted
		{
			get { return _IsPitted; }
		}

		/// <summary>
		/// Is the driver spectated ?
		/// </summary>
		public bool IsSpectated
		{
			get { return _IsSpectated; }
		}
		

		/// <summary>
		/// Is it a girl or a guy ...
		/// </summary>
		public bool IsFemale
		{
			get { return (_DriverType & Decoder.NPL.DriverType.Female)==Decoder.NPL.DriverType.Female; }
		}

		/// <summary>
		/// Is the driver an AI driver
		/// </summary>
		public bool IsAI
		{
			get { return (_DriverType & Decoder.NPL.DriverType.AI)==Decoder.NPL.DriverType.AI; }
		}

		/// <summary>
		/// Last car position X
		/// </summary>
		public double LastCarPositionX
		{
			get { return _LastCarPositionX; }
		}

		/// <summary>
		/// Last car position Y
		/// </summary>
		public double LastCarPositionY
		{
			get { return _LastCarPositionY; }
		}

		/// <summary>
		/// Last car position Z
		/// </summary>
		public double LastCarPositionZ
		{
			get { return _LastCarPositionZ; }
		}

		/// <summary>
		/// Last computed speed in Kmh
		/// </summary>
		public double LastSpeed
		{
			get { return _LastSpeed; }
		}

		/// <summary>
		/// Last heading
		/// </summary>
		public double LastHeading
		{
			get { return _LastHeading; }
		}
		
		/// <summary>
		/// Last direction
		/// </summary>
		public double LastDirection
		{
			get { return _LastDirection; }
		}

		/// <summary>
		/// Last car angular velocity
		/// </summary>
		public double LastAngularVelocity
		{
			get { return _LastAngularVelocity; }
		}

		/// <summary>
		/// Last car used. Contains the skin ORIGIN
		/// </summary>
		public string LastCarUsed
		{
			get { return _LastCarUsed; }
		}
		
		/// <summary>
		/// Last written message
		/// </summary>
		public string LastWrittenMessage
		{
			get { return _LastWrittenMessage; }
		}
		
		/// <summary>
		/// Last stored split number
		/// </summary>
		public int LastSplitNumber
		{
			get {return _LastSplitNumber;}
		}
		
		/// <summary>
		/// Returns the last time recorded on a split
		/// </summary>
		/// <param name="split">Split number, starting at 1</param>
		/// <returns>The last time recorded on the split</returns>
		public Time LastSplitTime(int split)
		{
			// Splits are numbered from 1, so split 1 reads slot 0; values outside 1..3 throw.
			return _LastSplitTime[split-1];
		}
		
		/// <summary>
		/// Last pit stop time
		/// </summary>
		public Time LastPitStopTime
		{
			get { return _LastPitStopTime; }
		}

		/// <summary>
		/// Last camera used
		/// </summary>
		public ViewEnum LastView
		{
			get { return _LastView; }
		}


		/// <summary>
		/// Tests if a player is within a circle
		/// </summary>
		/// <param name="x"> X position of the circle </param>
		/// <param name="y"> Y position of the circle </param>
		/// <param name="radius"> Radius in meters </param>
		/// <returns> True if the player is in within the specified circle </returns>
		public bool IsInCircle(double x, double y, double radius)
		{
			// The test is strict, so a player exactly on the radius is outside; only X and Y are
			// used.
			return Math.Sqrt(Math.Pow(LastCarPositionX-x,2)+Math.Pow(LastCarPositionY-y,2))<radius;
		}


		/// <summary>
		/// Tests if a player is within a sphere
		/// </summary>
		/// <param name="x"> X position of the circle </param>
		/// <param name="y"> Y position of the circle </param>
		/// <param name="z"> Z position of the circle </param>
		/// <param name="radius"> Radius in meters </param>
		/// <returns> True if the player is in within the specified sphere </returns>
		public bool IsInSphere(double x, double y, double z, double radius)
		{
			return Math.Sqrt(Math.Pow(LastCarPositionX-x,2)+Math.Pow(LastCarPositionY-y,2)+Math.Pow(LastCarPositionZ-z,2))<radius;
		}

		/// <summary>
		/// Tests if a player is within a rectangle
		/// </summary>
		/// <param name="xmin"> X = min X position in the rectangle</param>
		/// <param name="xmax"> X = max X position in the rectangle</param>
		/// <param name="ymin"> Y = min Y position in the rectangle</param>
		/// <param name="ymax"> Y = max Y position in the rectangle</param>
		/// <returns> True if the player is in within the specified rectangle</returns>
		public bool IsInRectangle(double xmin,double xmax,double ymin,double ymax)
		{
			Console.WriteLine("{0}<{1}<{2} {3}<{4}<{5}",xmin,LastCarPositionX,xmax,ymin,LastCarPositionY,ymax);
			// All bounds are exclusive, and xmin must be below xmax and ymin below ymax or the
			// result is always false.
			return ((LastCarPositionX>xmin)&&(LastCarPositionX<xmax)&&(LastCarPositionY>ymin)&&(LastCarPositionY<ymax));
		}

		/// <summary>
		/// Gets the distance between the two players
		/// </summary>
		/// <param name="p2">Another player</param>
		/// <returns>The distance</returns>
		public double Distance(Player p2)
		{
			// Distance is in the XY plane only; height differences are ignored.
			return Math.Sqrt(Math.Pow(LastCarPositionX-p2.LastCarPositionX,2)+Math.Pow(LastCarPositionY-p2.LastCarPositionY,2));
		}
	}
}
