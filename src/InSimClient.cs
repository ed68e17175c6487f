using System;
using System.Collections;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace InSimClient
{
	/// <summary>
	/// Keeps one UDP socket for both sending to the server and receiving from it; Start must be
	/// called before any Send method, because the server endpoint is only set there.
	/// </summary>
	public class InSimClient: IDisposable
	{
		#region constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public InSimClient()
		{
			
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host">LFS host ip</param>
		/// <param name="adminPass">Administrator password</param>
		/// <param name="inSimPort">inSimPort for LFS connection</param>
		/// <param name="inSimListeningPort">the port to listen on</param>
		/// <param name="refreshInterval">automatic refresh period for players</param>
		public InSimClient(string host, string adminPass, int inSimPort, int inSimListeningPort, int refreshInterval)
		{
			// Only stores settings; nothing is resolved, bound or sent until Start.
			this.host = host;
			AdminPass = adminPass;
			InSimPort = inSimPort;
			ListeningPort = inSimListeningPort;
			RefreshStateInterval = refreshInterval;
		}
		#endregion

		#region private fields

		/// <summary>
		/// Entries are created only by NCN packets; NPL, MCI and the other handlers only update
		/// players already in this list and ignore unknown ones.
		/// </summary>
		Players _ConnectedPlayers = new Players();
				
		int ListeningPort = 29998;
		int InSimPort = 29999;
		string AdminPass = "";
		int RefreshStateInterval = 100;
		string host = "127.0.0.1";
		/// <summary>
		/// Created with the instance, so a client that is never started still owns a socket, and
		/// Dispose or Stop must be called to release it.
		/// </summary>
		Socket sock = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
		/// <summary>
		/// One shared receive buffer of 256 bytes; every decoder reads from it, so a packet must be
		/// fully handled before the next receive is posted.
		/// </summary>
		byte[] inb = new byte[256];
		IPEndPoint lep;
		EndPoint er;
		string _CurrentTrack = null;
		#endregion

		#region public fields

		#region connected players list

		public Players ConnectedPlayers
		{
			get
			{
				return _ConnectedPlayers;
			}
		}
		#endregion

		public string CurrentTrack
		{
			get
			{
				return _CurrentTrack;
			}
		}
		#endregion
		
		#region public events
		/// <summary>
		/// Player is null for events that are not about one driver, such as tracking updates, vote
		/// results and restarts.
		/// </summary>
		public delegate void InSimEventDelegate(object sender, Player p);
		public delegate void InSimMessageDelegate(object sender, Message m);

		/// <summary>
		/// Fired when a player connect to any cars either in the pits or on the track
		/// </summary>
		public event InSimEventDelegate PlayerJoinedRaceOrLeftPits;

		/// <summary>
		/// Fired when a player connected to LFS host
		/// </summary>
		public event InSimEventDelegate PlayerConnected;

		/// <summary>
		/// Fired when any player disconnected from server
		/// </summary>
		public event InSimEventDelegate PlayerDisconnected;

		/// <summary>
		/// Fired when car states updated
		/// </summary>
		public event InSimEventDelegate RaceTrackingUpdated;

		/// <summary>
		/// Fired when a player renamed nickname
		/// </summary>
		public event InSimEventDelegate PlayerRenamed;


		public event InSimEventDelegate PlayerVotedForRestart;
		public event InSimEventDelegate PlayerVotedForQualify;
		public event InSimEventDelegate PlayerVotedForEndRace;
		public event InSimEventDelegate VotedCancelled;
		public event InSimEventDelegate VoteForRestartSucceeded;
		public event InSimEventDelegate VoteForQualifySucceeded;
		public event InSimEventDelegate VoteForEndRaceSucceeded;
		public event InSimEventDelegate RaceRestarted;
		public event InSimEventDelegate QualificationsRestarted;
		public event InSimEventDelegate ReturnedToEntryScreen;
		public event InSimEventDelegate PlayerPitted;
		public event InSimEventDelegate PlayerSpectated;
		public event InSimEventDelegate PlayerChangedAids;
		public event InSimEventDelegate PlayerMakesSplitTime;
		public event InSimEventDelegate PlayerWroteMessage;
		public event InSimMessageDelegate HiddenMessageReceived;
		public event InSimEventDelegate PitstopFinished;
		public event InSimEventDelegate PlayerChangedCameraView;
		#endregion

		#region packet handlers
		/// <summary>
		/// Add new player when joined the race or the pits
		/// </summary>
		/// <param name="npl">New Player struct</param>
		private void OnNPL(Decoder.NPL npl)
		{
			// The player is found by user name, so an NPL that arrives before its NCN is dropped.
			Player p = _ConnectedPlayers.GetByUsername(npl.userName);
			if (p == null)
			{
				return;
			}
            
			p._PlayerID = npl.playerID;
			p._Flags = (ushort)npl.flags;
			p._LastCarUsed = npl.carName;
			p._DriverType = npl._DriverType;
			// Joining the track clears both the pitted and the spectated flags set by PLP and PLL.
			p._IsPitted = false;
			p._IsSpectated = false;

			if (PlayerJoinedRaceOrLeftPits != null)
			{
				PlayerJoinedRaceOrLeftPits(this, p);
			}
			
			// Raised on every join as well, because the NPL carries the driver's flags.
			if (PlayerChangedAids != null)
			{
				PlayerChangedAids(this, p);
			}	
		}
	
		/// <summary>
		/// Adds new player
		/// </summary>
		/// <param name="ncn">New Connection Struct</param>
		private void OnNCN(Decoder.NCN ncn)
		{
			Player p = new Player();
			p._Username = ncn.userName;
			p._Nickname = ncn.nickName;
			p._ConnectionNumber = ncn.connectionNumber;
			_ConnectedPlayers.Add(p);

			// fire event
			if (PlayerConnected != null)
			{
				PlayerConnected(this, p);            
			}			
		}

		/// <summary>
		/// Player disconnected
		/// </summary>
		/// <param name="cnl">Connection Leave struct</param>
		private void OnCNL(Decoder.CNL cnl)
		{
			// The lookup runs before the renumbering below, since after it this connection number
			// may belong to someone else; p can be null here and is still passed to the event.
			Player p = _ConnectedPlayers.GetByConnectionNumber(cnl.connectionNumber);

			_ConnectedPlayers.UpdateConnectionsNumbersOnLeave(cnl.connectionNumber, cnl.totalConnections);

			// fire event
			if (PlayerDisconnected != null)
			{
				PlayerDisconnected(this, p);
			}
            
		}

		/// <summary>
		/// Returns the gap between two headings in degrees, taking the short way round the circle;
		/// for example 350 and 10 give 20, not 340.
		/// </summary>
		public static double Angle(double x, double y)
		{
			double a = Math.Abs(x-y);
			// Results from 0 to 180 need no wrapping.
			if (a <= 180)
			{
				return a;
			}
			// Moves the larger value below zero so the difference crosses 0/360: x=10, y=350 gives
			// y=-10 and 10-(-10)=20.
			if (x < 180)
			{				
				y -= 360;
				return x - y;
			}
			else
			{
				x -= 360;
				return y - x;
			}
		}

		/// <summary>
		/// Plain straight-line distance in three dimensions, in whatever units the positions use.
		/// </summary>
		public static double Length(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			return Math.Sqrt(Math.Pow(x1-x2, 2) + Math.Pow(y1-y2, 2) + Math.Pow(z1-z2, 2));
		}

		
		/// <summary>
		/// Car status info
		/// </summary>
		/// <param name="mci">MultiCarInfo struct</param>
		private void OnMCI(Decoder.MCI mci)
		{
            
			// store the last MCI information of every known player
			Player p;
			foreach (Decoder.MCI.MCIPlayer pl in mci.Players)
			{
				// Cars whose player ID matches no known player are skipped, but the event below is
				// still raised once for the whole packet.
				p = _ConnectedPlayers.GetByID(pl.PlayerID);
				if (p != null)
				{
					p._LastCarPositionX = pl.X;
					p._LastCarPositionY = pl.Y;
					p._LastCarPositionZ = pl.Z;
					p._LastDirection = pl.Direction;
					p._LastHeading = pl.Heading;					
					p._LastSpeed = pl.Speed;
					p._LastAngularVelocity = pl.AngularVelocity;
				}
			}

			if (RaceTrackingUpdated != null)
			{
				RaceTrackingUpdated(this, null);
			}            
		}

		/// <summary>
		/// Player renamed
		/// </summary>
		/// <param name="cpr">CPR struct</param>
		private void OnCPR(Decoder.CPR cpr)
		{
			Player p = _ConnectedPlayers.GetByUsername(cpr.userName);
			if (p == null)
			{
				return;
			}
			p._Nickname = cpr.newNickName;

			if (PlayerRenamed != null)
			{
				PlayerRenamed(this, p);
			}

			Console.WriteLine("Player " + cpr.userName + " renamed from " + cpr.oldNickName + " to " + cpr.newNickName);
		}

		private void OnVTA(Decoder.VTA vta)
		{
			switch (vta.Action)
			{
				case Decoder.VoteAction.Restart:
					if (VoteForRestartSucceeded != null)
					{
						VoteForRestartSucceeded(this, null);
					}
					break;
				case Decoder.VoteAction.Qualify:
					if (VoteForQualifySucceeded != null)
					{
						VoteForQualifySucceeded(this, null);
					}
					break;
				case Decoder.VoteAction.EndRace:
					if (VoteForEndRaceSucceeded != null)
					{
						VoteForEndRaceSucceeded(this, null);
					}
					break;
				// Other vote actions raise nothing.
				default:
					break;
			}
		}

		private void OnVTN(Decoder.VTN vtn)
		{
			// Votes from unknown connections are ignored.
			Player p = _ConnectedPlayers.GetByConnectionNumber(vtn.Connection);
			if (p == null)
				return;
			switch (vtn.Action)
			{
				case Decoder.VoteAction.Restart:
					if (PlayerVotedForRestart != null)
					{
						PlayerVotedForRestart(this, p);
					}
					break;
				case Decoder.VoteAction.Qualify:
					if (PlayerVotedForQualify != null)
					{
						PlayerVotedForQualify(this, p);
					}
					break;
				case Decoder.VoteAction.EndRace:
					if (PlayerVotedForEndRace != null)
					{
						PlayerVotedForEndRace(this, p);
					}
					break;
			}
		}

		private void OnVTC(Decoder.VTC vtc)
		{
			
			if (VotedCancelled != null)
			{
				VotedCancelled(this, null);
			}
		}

		private void OnRST(Decoder.RST dec)
		{
			// Zero qualifying minutes is taken as a race restart; any other value counts as a
			// qualifying restart.
			if (dec.QualifyMinutes == 0)
			{
				if (RaceRestarted != null)
				{
					RaceRestarted(this, null);
				}
			}
			else
			{
				if (QualificationsRestarted != null)
				{
					QualificationsRestarted(this, null);
				}
			}
		}

		private void OnREN(Decoder.REN dec)
		{
			if (ReturnedToEntryScreen != null)
			{
				ReturnedToEntryScreen(this, null);
			}
		}

		private void OnSTA(Decoder.STA dec)
		{
			_CurrentTrack = dec.ShortTrackName;
		}

		private void OnPLP(Decoder.PLP dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
            
			p._IsPitted = true;

			if (PlayerPitted != null)
			{
				PlayerPitted(this, p);
			}
		}

		private void OnPLL(Decoder.PLL dec)
		{
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
            
			p._IsSpectated = true;

			if (PlayerSpectated != null)
			{
				PlayerSpectated(this, p);
			}
		}

		private void OnSPX(Decoder.SPX dec)
		{
			Player p = _ConnectedPlayers.GetByID(dec.playerID);
			if (p == null)
			{
				return;
			}

			// splitNum counts from 1 and is used as a 1-based index, so 0 or a number past the
			// array length is ignored instead of throwing.
			if (dec.splitNum < 1 || dec.splitNum > p._LastSplitTime.Length)
			{
				return;
			}

			p._LastSplitTime[dec.splitNum - 1] = dec.splitTime;
			p._LastSplitNumber = dec.splitNum;

			if (PlayerMakesSplitTime != null)
			{
				PlayerMakesSplitTime(this, p);
			}
		}

		private void OnPSF(Decoder.PSF dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}

			p._LastPitStopTime = dec.PitStopTime;
            
			// fire the event
			if (PitstopFinished != null)
			{
				PitstopFinished(this, p);
			}
		}

		private void OnPIT(Decoder.PIT dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
            
		}

		private void OnPEN(Decoder.PEN dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
            
		}

		private void OnFLG(Decoder.FLG dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
		}

		private void OnPFL(Decoder.PFL dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}

			p._Flags = dec.flags;

			if (PlayerChangedAids != null)
			{
				PlayerChangedAids(this, p);
			}
			
		}

		private void OnTOC(Decoder.TOC dec)
		{
            
			Player p = _ConnectedPlayers.GetByUsername(dec.oldUserName);
			Player p1 = _ConnectedPlayers.GetByUsername(dec.newUserName);
			if (p == null || p1 == null)
			{
				return;
			}
			// 255 marks the previous driver as having no car, so ID lookups no longer find them.
			p._PlayerID = 255;

			p1._PlayerID = dec.uniqueID;

			Console.WriteLine("Player" + dec.newUserName + " took over from " + dec.oldUserName);
		}

		private void OnPLA(Decoder.PLA dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
		}

		private void OnLAP(Decoder.LAP dec)
		{
            
			Player p = _ConnectedPlayers.GetByUsername(dec.userName);
			if (p == null)
			{
				return;
			}
		}

		private void OnMSO(Decoder.MSO dec)
		{
            
			if (HiddenMessageReceived != null)
			{
				HiddenMessageReceived(this, new Message(dec.Message));
			}

		}

		private void OnMSS(Decoder.MSS dec)
		{
            
			Player p = _ConnectedPlayers.GetByUsername(dec.UserName);
			if (p == null)
			{
				return;
			}
            
			p._LastWrittenMessage = dec.Message;

			if (PlayerWroteMessage != null)
			{
				PlayerWroteMessage(this, p);
			}
		}

		private void OnISM(Decoder.ISM dec)
		{
		}
		private void OnRES(Decoder.RES dec)
		{
		}

		private void OnCCH(Decoder.CCH dec)
		{
            
			Player p = _ConnectedPlayers.GetByID(dec.uniqueID);
			if (p == null)
			{
				return;
			}
            
			p._LastView = dec.camera;

			// fire the event
			if (PlayerChangedCameraView != null)
			{
				PlayerChangedCameraView(this, p);
			}
		}
		#endregion

		private void listener(IAsyncResult ar)
		{
			try
			{
				// A Close ends a pending receive as disposed or aborted; then no new receive is
				// posted and the loop ends.
				sock.EndReceiveFrom(ar, ref er);
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			catch (SocketException e)
			{
				if (e.SocketErrorCode == SocketError.OperationAborted)
					return;
				// Any other error, such as a reset from a server that is down, ends only this
				// receive: no packet is handled and the next receive is posted.
				goto receive;
			}

			// The first three bytes of every packet name its type, which picks the decoder below.
			string packet = Encoding.ASCII.GetString(inb, 0, 3);
			switch (packet)
			{
				case "ACK":	// acknowledged by LFS
					byte verify = inb[4];	// previously sent packet id
					// An ACK from the server is answered with an ACK that echoes the byte at
					// offset 4.
					sock.SendTo(Encoder.ACK(verify), lep);
					break;
				case "VER":	// response to version request			
					Decoder.VER d = new Decoder.VER(inb);
					Console.WriteLine("Product:{0} Version:{1} InSim:{2}", d.Product, d.Version, d.InSimVersion);
					break;
				case "NPL":
					OnNPL(new Decoder.NPL(inb));
					break;
				case "NCN":
					OnNCN(new Decoder.NCN(inb));
					break;
				case "CNL":
					OnCNL(new Decoder.CNL(inb));
					break;
				case "MCI":
					OnMCI(new Decoder.MCI(inb));
					break;
				case "CPR":
					OnCPR(new Decoder.CPR(inb));
					break;
				case "VTN":
					OnVTN(new Decoder.VTN(inb));
					break;
				case "VTA":
					OnVTA(new Decoder.VTA(inb));
					break;
				case "VTC":
					OnVTC(new Decoder.VTC(inb));
					break;
				case "RST":
					OnRST(new Decoder.RST(inb));
					break;
				case "RES":
					OnRES(new Decoder.RES(inb));
					break;
				case "ISM":
                    OnISM(new Decoder.ISM(inb));
					break;
				case "REN":
					OnREN(new Decoder.REN(inb));
					break;
				case "STA":
					OnSTA(new Decoder.STA(inb));
					break;
				case "PLP":
					OnPLP(new Decoder.PLP(inb));
					break;
				case "PLL":
					OnPLL(new Decoder.PLL(inb));
					break;
				case "SP1":
				case "SP2":
				case "SP3":
					OnSPX(new Decoder.SPX(inb));
					break;
				case "LAP":
					OnLAP(new Decoder.LAP(inb));
					break;
				case "MSO":
                    OnMSO(new Decoder.MSO(inb));
					break;
				case "MSS":
					OnMSS(new Decoder.MSS(inb));
					break;
				case "PSF":
					OnPSF(new Decoder.PSF(inb));
					break;
				case "PIT":
					OnPIT(new Decoder.PIT(inb));
					break;
				case "PEN":
					OnPEN(new Decoder.PEN(inb));
					break;
				case "TOC":
					OnTOC(new Decoder.TOC(inb));
					break;
				case "FLG":
					OnFLG(new Decoder.FLG(inb));
					break;
				case "PFL":
					OnPFL(new Decoder.PFL(inb));
					break;
				case "PLA":
					OnPLA(new Decoder.PLA(inb));
					break;
				case "CCH":
					OnCCH(new Decoder.CCH(inb));
					break;
				// MPE is accepted and ignored so it is not logged as unknown.
				case "MPE":
					break;
				default:
					Console.WriteLine("Unknown packet:" + packet);
					break;
			}

			// Posts the next receive only after this packet was handled; if a handler throws, the
			// loop stops and no more packets are read. A Close during the handling ends it too.
		receive:
			try
			{
				sock.BeginReceiveFrom(inb, 0, 256, SocketFlags.None, ref er, new AsyncCallback(listener), null );
			}
			catch (ObjectDisposedException)
			{
			}
		}
        
		void Initialize()
		{
			// The first address of the host is the server endpoint; the listening port is bound on
			// every local address, so a server on another machine works too.
			IPHostEntry myHost = Dns.Resolve(host);
			lep = new IPEndPoint(myHost.AddressList[0], InSimPort);
			IPEndPoint iep = new IPEndPoint(IPAddress.Any, ListeningPort);            
            
			er = iep;

			sock.Bind(er);
                        
			// Receiving is posted before ISI is sent, so replies to the handshake are not missed.
			sock.BeginReceiveFrom(inb, 0, 256, SocketFlags.None, ref er, new AsyncCallback(listener), null );
          
			// ISI must go first; the refresh interval and version requests follow it.
			byte[] p = Encoder.ISI(AdminPass, ListeningPort, 0);          
			sock.SendTo(p, lep);
						
			p = Encoder.NLI(RefreshStateInterval);
			sock.SendTo(p, lep);
			p = Encoder.VER();
			sock.SendTo(p, lep);
		}

		void Close()
		{
			byte[] p = Encoder.ISC();
			// Sending ISC after the socket was already closed is ignored, so Close can be called
			// from both Stop and Dispose; a client that was never started sends none.
			try
			{
				if (lep != null)
					sock.SendTo(p, lep);
			}
			catch (ObjectDisposedException)
			{				
			}
			sock.Close();
		}

		/// <summary>
		/// Send MST packet (macro string)
		/// </summary>
		/// <param name="action">action</param>
		public void Send(string action)
		{
			byte[] p =Encoder.MST(action);
			sock.SendTo(p, lep);
		}

		/// <summary>
		/// Send MTC packet (send message to specified connection)
		/// </summary>
		/// <param name="p">Player object</param>
		/// <param name="msg">message</param>
		public void SendMessageToPlayer(Player p, string msg)
		{
			// Player ID is passed as 0, so the message goes to the whole connection.
			byte[] b = Encoder.MTC(p._ConnectionNumber, 0, msg);
			sock.SendTo(b, lep);
		}

	   /// <summary>
	   /// Recheck controls of the players (ah, sh, shvh, etc)
	   /// </summary>
		public void RecheckPlayersControls()
		{
			ICollection c = _ConnectedPlayers.List;
			foreach (Player p in c)
			{
				// Asks again for the NPL of each listed player; the answers come back through
				// OnNPL and raise PlayerChangedAids.
				sock.SendTo(Encoder.NPL(p._PlayerID), lep);
			}
		}

		/// <summary>
		/// Cancels current voting
		/// </summary>
		public void CancelVoting()
		{
			sock.SendTo(Encoder.VTC(), lep);
		}

		/// <summary>
		/// Refreshes all players
		/// </summary>
		public void RefreshConnections()
		{
			// Asks for connection numbers 0 to 49 only; players on higher numbers are not
			// requested.
			for (byte i =0; i <50; ++i)
			{
				sock.SendTo(Encoder.NCN(i), lep);
			}			
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Same as Stop; a second call sends nothing.
			Close();			
		}

		#endregion

					
		/// <summary>
		/// Inits the client
		/// </summary>
		/// <remarks>Initializes server communication</remarks>
		public void Start()
		{			
			Initialize();
		} 

		/// <summary>
		/// Stops the client
		/// </summary>
		/// <remarks>Stops server communication</remarks>
		public void Stop()
		{
			Close();
		}
	}
}
