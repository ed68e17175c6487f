using System;

namespace InSimClient
{
	/// <summary>
	/// Class that encapsulates a LFS like mm:ss.tt time and provides storage
	/// and comparison functions.
	/// </summary>
	public class Time
	{
		/// <summary>
		/// Minutes
		/// </summary>
		public int min;

		/// <summary>
		/// Seconds
		/// </summary>
		public int sec;

		/// <summary>
		/// Hundreths
		/// </summary>
		public int hun;


		/// <summary>
		/// Computes the total time in hundreths
		/// </summary>
		/// <param name="m"> Minutes </param>
		/// <param name="s"> Seconds </param>
		/// <param name="h"> Hundreths </param>
		/// <returns> Total time in hundreths </returns>
		private static int ToHundreths (int m,int s,int h)
		{
			// Flattens m:s.h into hundredths so times compare as plain integers, e.g. 1:23.45
			// gives (60+23)*100+45 = 8345.
			return (m * 60 + s) * 100 + h;
		}

		/// <summary>
		/// Gets the time as total of hundreths
		/// </summary>
		/// <value> Total of hundreths </value>
		public int TotalHundreths
		{
			// Computed on every read from the three public fields, so it follows any direct change
			// to min, sec or hun.
			get { return ToHundreths(min,sec,hun); }
		}


		/// <summary>
		/// Initializes a new instance of the Time class, and sets it minutes,
		/// seconds and hundreths based on a LFS like time represented in 3 bytes
		/// at a given offset of a byte array.
		/// </summary>
		/// <param name="pak">Byte array</param>
		/// <param name="off">time offset</param>
		public Time(byte[] pak, int off)
		{
			// Reads three consecutive single bytes in minute, second, hundredth order; off+2 must
			// lie inside pak or the index throws.
			min = pak[off]; // M S H
			sec = pak[off + 1];
			hun = pak[off + 2];
		}

		/// <summary>
		/// Initializes a new instance of the Time class, ant sets it to 0.
		/// </summary>
		public Time()
		{
		}

		/// <summary>
		/// Initializes a new instance of the Time class, and sets it with pre-computed values
		/// </summary>
		/// <param name="m"> Minutes </param>
		/// <param name="s"> Seconds </param>
		/// <param name="h"> Hundreths </param>
		public Time(int m, int s, int h)
		{
			min = m;
			sec = s;
			hun = h;
		}

		/// <summary>
		/// Initializes a new instance of the Time class, and sets it to a string representing the time.
		/// </summary>
		/// <param name="stime">String representation</param>
		public Time(string stime)
		{
			// Expects exactly the dotted form Serialize writes, "m.ss.hh"; a colon form from Get,
			// fewer than three parts or non-numeric text throws.
			string[] times = stime.Split(new char[1]{'.'});
			min = Int32.Parse(times[0]);
			sec = Int32.Parse(times[1]);
			hun = Int32.Parse(times[2]);
		}

		/// <summary>
		/// Returns a simpler versions of the time, for seralization usage
		/// </summary>
		/// <returns> Simple representation </returns>
		public string Serialize()
		{
			// Uses dots rather than a colon so the string constructor can split it back, e.g.
			// 1:05.07 becomes "1.05.07".
			return String.Format("{0}.{1,2:D2}.{2,2:D2}",min,sec,hun);
		}

		/// <summary>
		/// Returns a LFS like time
		/// </summary>
		/// <returns> LFS like time </returns>
		public string Get()
		{
			// Seconds and hundredths are zero-padded to two digits, so 1 min 5 s 7 h prints as
			// "1:05.07".
			return String.Format("{0}:{1,2:D2}.{2,2:D2}",min,sec,hun);
		}


		/// <summary>
		/// Test if this is higher than t. t -> Time t
		/// </summary>
		/// <param name="t"> Time t </param>
		/// <returns> true if this is higher than t </returns>
		public bool HigherThan (Time t)
		{
			// Comparison goes through the total hundredths, so unnormalised fields such as 0:75.00
			// and 1:15.00 compare as equal.
			return ToHundreths(min,sec,hun) > ToHundreths(t.min,t.sec,t.hun);
		}


		/// <summary>
		/// Test if this is equal to t. t -> Time t
		/// </summary>
		/// <param name="t"> Time t </param>
		/// <returns> true if this is equal to t </returns>
		public bool EqualThan (Time t)
		{
			return ToHundreths(min,sec,hun) == ToHundreths(t.min,t.sec,t.hun);
		}

		/// <summary>
		/// Test if this is lower than t. t -> Time t
		/// </summary>
		/// <param name="t"> Time t </param>
		/// <returns> true if this is lower than t </returns>
		public bool LowerThan (Time t)
		{
			return ToHundreths(min,sec,hun) < ToHundreths(t.min,t.sec,t.hun);
		}
	}
}
