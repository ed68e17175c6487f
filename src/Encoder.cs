/*
 * Builds outgoing InSim packets as fixed-size byte arrays: each method writes a three-letter ASCII
 * tag into bytes 0–2 and its fields at fixed offsets, and every byte not written stays zero from
 * array creation. Message text is capped at 63 characters or bytes, so the last byte of the
 * message area stays zero.
 */
using System;
using System.Text;

namespace InSimClient
{
	internal class Encoder
	{
		public static byte[] NPL( byte playerid ) 
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes( "NPL", 0, 3, buf, 0 );
			buf[7] = playerid;
			return buf;
		}

		public static byte[] MST(string msg)
		{		
			// For example, a 100-character msg keeps only characters 0–62, and a null msg throws
			// before any buffer is built.
			int len = (msg.Length>63) ? 63:msg.Length;			
			byte[] buf = new byte[68];
			Encoding.ASCII.GetBytes( "MST", 0, 3, buf, 0 );
			CodePage.GetBytes(msg, 0, len, buf, 4);
			return buf;
		}

		public static byte[] MST(byte[] msg)
		{
			byte[] buf = new byte[68];
			Encoding.ASCII.GetBytes("MST", 0, 3, buf, 0);
			Array.Copy(msg, 0, buf, 4, Math.Min(63, msg.Length));
			return buf;
		}

		public static byte[] MTC(byte connection, byte playerID, string msg)
		{
			int len = (msg.Length>63) ? 63:msg.Length;
			byte[] buf = new byte[72];
			Encoding.ASCII.GetBytes("MTC", 0, 3, buf, 0);
			buf[4] = connection;
			buf[5] = playerID;
			CodePage.GetBytes(msg, 0, len, buf, 8);
			return buf;
		}

		public static byte[] MTC(byte connection, byte playerID, byte[] msg)
		{
			byte[] buf = new byte[72];
			Encoding.ASCII.GetBytes("MTC", 0, 3, buf, 0);
			buf[4] = connection;
			buf[5] = playerID;
			Array.Copy(msg, 0, buf, 8, Math.Min(63, msg.Length));
			return buf;
		}
		
		public static byte[] VER()
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes("VER", 0, 3, buf, 0);
			return buf;
		}

		public static byte[] ACK(uint verifyID)
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes("ACK", 0, 3, buf, 0);
			// verifyID goes out least significant byte first, so 0x01020304 gives bytes 04 03 02
			// 01 at offsets 4–7.
			buf[4] = (byte) (verifyID & 0xFF);
			buf[5] = (byte) ((verifyID >> 8) & 0xFF);
			buf[6] = (byte) ((verifyID >> 16) & 0xFF);
			buf[7] = (byte) ((verifyID >> 24) & 0xFF);
			return buf;
		}

		public static byte[] ISC()
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes("ISC", 0, 3, buf, 0);
			return buf;
		}

		public static byte[] NLI(int interval)
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes("NLI", 0, 3, buf, 0);
			// BitConverter uses the machine's byte order, and its four bytes fill offsets 4–7
			// exactly.
			byte[] it = BitConverter.GetBytes(interval);
			Array.Copy(it, 0, buf, 4, it.Length);
			return buf;
		}

		public static byte[] ISI(string adminPass, int portNum, byte mciSeconds)
		{
			byte[] buf = new byte[24];
			Encoding.ASCII.GetBytes("ISI", 0, 3, buf, 0);
			// The port is stored low byte then high byte, so 29998 gives 46 and 117.
			buf[4] = (byte) (portNum%256);
			buf[5] = (byte) (portNum/256);
			buf[6] = 53;
			buf[7] = mciSeconds;
			// adminPass must fit in bytes 8–23, which is at most 16 characters, or GetBytes throws
			// ArgumentException.
			Encoding.ASCII.GetBytes(adminPass, 0, adminPass.Length, buf, 8);
			return buf;
		}

		public static byte[] VTC()
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes("VTC", 0, 3, buf, 0);
			return buf;
		}

		public static byte[] NCN(byte connection)
		{
			byte[] buf = new byte[8];
			Encoding.ASCII.GetBytes("NCN", 0, 3, buf, 0);
			buf[4] = connection;
			return buf;
		}
	}
}
