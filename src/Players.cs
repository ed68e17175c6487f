using System;
using System.Collections;

namespace InSimClient
{
	/// <summary>
	/// Class that stores all players data
	/// </summary>
	public class Players
	{
		private ArrayList players = new ArrayList();

		/// <summary>
		/// Gets the list with players that where added
		/// </summary>
		/// <value> An array of Player </value>
		public Player[] List
		{
			get { return (Player[])players.ToArray(typeof(Player)); }
		}

		/// <summary>
		/// Updates all connections numbers.
		/// </summary>
		/// <param name="connectionNumber">Connection with a driver who left. Number will no longer be used.</param>
		/// <param name="totalConnections">Number of connections after the removal</param>
		public void UpdateConnectionsNumbersOnLeave(byte connectionNumber,int totalConnections)
		{
			// Removes at most the first player with that connection number; the break stops the
			// loop before changing the list being enumerated throws.
			foreach(Player item in players)
			{
				if (item._ConnectionNumber==connectionNumber)
				{
					players.Remove(item);
					break;
				}
			}
			// Moves the player with the highest connection number into the freed slot, keeping
			// numbers compact after a leave.
			int max=0;
			Player pmax=null;
			foreach(Player item in players)
			{
				if (item._ConnectionNumber>max)
				{
					max=item._ConnectionNumber;
					pmax=item;
				}
			}
			// The move happens only when the freed number is lower; totalConnections is not used.
			if ((pmax!=null)&&(connectionNumber<pmax._ConnectionNumber))
				pmax._ConnectionNumber=connectionNumber;
		}

		
		/// <summary>
		/// Adds a new Player to the collection
		/// </summary>
		/// <param name="p"> A new instance of Player class </param>
		public void Add(Player p)
		{
			players.Add(p);
		}

		/// <summary>
		/// Selects a player by his username.
		/// </summary>
		/// <param name="username">Username</param>
		/// <returns>Player object or null</returns>
		public Player GetByUsername(string username)
		{
			foreach (Player p in players)
				if (p._Username==username)
					return p;
			return null;
		}
		
		
		/// <summary>
		/// Selects a player by his nick.
		/// </summary>
		/// <param name="nickname">Nickname</param>
		/// <returns>Player object or null</returns>
		public Player GetByNickname(string nickname)
		{
			foreach (Player p in players)
				if (p._Nickname==nickname)
					return p;
			return null;
		}
		
		private static string StripColors(string text)
		{
			// Strips only ^0 to ^8; other ^ codes stay, so the name passed in must still contain
			// them to match.
			return text.Replace("^0","").Replace("^1","").Replace("^2","").Replace("^3","").Replace("^4","").Replace("^5","").Replace("^6","").Replace("^7","").Replace("^8","");
		}
		
		/// <summary>
		/// Selects a player by his nick, removing the color codes first.
		/// </summary>
		/// <param name="nickname">Colorless Nickname</param>
		/// <returns>Player object or null</returns>
		public Player GetByColorlessNickname(string nickname)
		{
			foreach (Player p in players)
				if (StripColors(p._Nickname)==nickname)
					return p;
			return null;
		}

		/// <summary>
		/// Selects a player by his ID.
		/// </summary>
		/// <param name="ID"> A player ID </param>
		/// <returns>Player object or null</returns>
		public Player GetByID(int ID)
		{
			foreach (Player p in players)
				if (p._PlayerID==ID)
					return p;
			return null;
		}
		
		/// <summary>
		/// Selects a player by his connection number.
		/// </summary>
		/// <param name="connectionNumber"> A connection ID </param>
		/// <returns>Player object or null</returns>
		public Player GetByConnectionNumber(int connectionNumber)
		{
			foreach (Player p in players)
				if (p._ConnectionNumber==connectionNumber)
					return p;
			return null;
		}
	}
}
