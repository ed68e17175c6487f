/*
 * Converts between car display names and three-letter car codes through two static switch lookups
 * that mirror each other, so a car added to one method must also be added to the other. Matching
 * is exact and case-sensitive, and an unmatched or null input returns a fixed text rather than
 * null.
 */
namespace InSimClient
{
	class Cars
	{
		public Cars()
		{
		}

		/// <summary>
		/// Gets the short name of the car
		/// </summary>
		/// <param name="longName">car long name</param>
		/// <returns>car short name</returns>
		public static string GetShortName(string longName)
		{
			// A null longName matches no case and reaches default; lower case or extra spaces also
			// miss.
			switch (longName)
			{
				case "UF 1000":
					return "UF1";
				case "XF GTI":					
					return "XFG";
				case "XR GT":					
					return "XRG";
				case "XR GT TURBO":					
					return "XRT";
				case "RB4 GT":					
					return"RB4";
				case "FXO TURBO":					
					return"FXO";
				case "LX4":					
					return "LX4";
				case "LX6":					
					return "LX6";
				// Codes cannot be derived by cutting the name short: RA gives RAC, and FZ50 GTR
				// gives FZR, not FZ5.
				case "RA":					
					return "RAC";
				case "FZ50":					
					return "FZ5";
				case "MRT5":					
					return "MRT";
				case "XF GTR":					
					return "XFR";
				case "UF GTR":					
					return "UFR";
				case "FORMULA XR":					
					return "FOX";
				case "FORMULA V8":
					return "FO8";
				case "FXO GTR":					
					return"FXR";
				case "XR GTR":					
					return "XRR";
				case "FZ50 GTR":					
					return "FZR";
				case "BMW SAUBER":					
					return "BF1";
				// Callers can detect a miss only by comparing against this exact text, which
				// differs from the text GetLongName returns.
				default:			
					return "Unknown short car name";
			}
		}

		/// <summary>
		/// Gets the long name of the car
		/// </summary>
		/// <param name="shortName">The car short name</param>
		/// <returns>car long name</returns>
		public static string GetLongName(string shortName)
		{
			switch (shortName)
			{
				case "UF1":
					return "UF 1000";
				case "XFG":					
					return "XF GTI";
				case "XRG":					
					return "XR GT";
				case "XRT":					
					return "XR GT TURBO";
				case "RB4":					
					return"RB4 GT";
				case "FXO":					
					return"FXO TURBO";
				case "LX4":					
					return "LX4";
				case "LX6":					
					return "LX6";
				case "RAC":					
					return "RA";
				case "FZ5":					
					return "FZ50";
				case "MRT":					
					return "MRT5";
				case "XFR":					
					return "XF GTR";
				case "UFR":					
					return "UF GTR";
				case "FOX":					
					return "FORMULA XR";
				case "FO8":
					return "FORMULA V8";
				case "FXR":					
					return"FXO GTR";
				case "XRR":					
					return "XR GTR";
				case "FZR":					
					return "FZ50 GTR";
				case "BF1":					
					return "BMW SAUBER";
				default:			
					return "Unknown long car name";
			}
		}
	}
}
