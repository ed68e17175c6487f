namespace InSimClient
{
	using System.Text;
	using System.Collections;


	/// <summary>
	/// Converts between strings and byte text where "^" plus a letter switches the code page for
	/// the bytes that follow; each method starts in code page 1252.
	/// </summary>
	class CodePage
	{
		static CodePage() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }

		// convert cp1252+LFS color commands to unicode, trailing null termination not necessary
		public static string GetString(byte[] bytes, int off, int len)
		{
			if(bytes == null)
				return null;

			StringBuilder sb = new StringBuilder();
			bool cpParsing = false;
			Encoding enc = Encoding.GetEncoding(1252);

			for(int i=off; i < (off+len); i++)
			{
				// A zero byte ends the text even when len reaches further, so padded fixed-size
				// fields decode without trailing nulls.
				if(bytes[i] == 0) // we want Trim-feature
					break;

				if(bytes[i] == (byte)'^')
				{
					cpParsing = true;
					continue;
				}

				// Only the letters in this switch change the code page; any other byte after "^"
				// is kept together with the "^" as two bytes of text.
				if(cpParsing)
				{
					// change encoding
					switch(Encoding.ASCII.GetString(bytes, i, 1)[0])
					{
						case ('B'): enc = Encoding.GetEncoding(1257); break;
						case ('C'): enc = Encoding.GetEncoding(1251); break;
						case ('G'): enc = Encoding.GetEncoding(1253); break;
						case ('T'): enc = Encoding.GetEncoding(1254); break;
						case ('J'): enc = Encoding.GetEncoding(932); break;
						case ('E'): enc = Encoding.GetEncoding(1250); break;
						case ('L'): enc = Encoding.GetEncoding(1252); break;
						default: sb.Append(enc.GetString(bytes, i-1, 2)); break;
					}
					cpParsing = false;
				}
				else // normal text
					sb.Append(enc.GetString(bytes, i, 1));
			}

			return sb.ToString();
		}


		public static string GetString(byte[] bytes)
		{
			// Throws on a null array, unlike the three-argument overload, because Length is read
			// first.
			return CodePage.GetString(bytes, 0, bytes.Length);
		}


		// explicit grab enough bytes for each character
		public static byte[] GetBytes2(string s)
		{
			ArrayList tmp = new ArrayList();
			bool cpParsing = false;
			Encoding enc = Encoding.GetEncoding(1252); // LFS default codepage

			foreach(char c in s)
			{
				// Handle special characters from LFS, the only problem is '^' because of codepage parsing
				if(c == '^')
				{
					// map '^' character to '^^'
					if(cpParsing)
					{
						cpParsing = false;
						tmp.Add((byte)94); // ^
					}
					else
						cpParsing = true;
					continue;
				}
				else if(cpParsing)
				{
					tmp.Add((byte)94); // ^

					// '^'-sign plus codepage indication
					string t = c.ToString();
					tmp.Add(enc.GetBytes(t)[0]);

					// change encoding
					switch(c)
					{
						case ('B'): enc = Encoding.GetEncoding(1257); break;
						case ('C'): enc = Encoding.GetEncoding(1251); break;
						case ('G'): enc = Encoding.GetEncoding(1253); break;
						case ('T'): enc = Encoding.GetEncoding(1254); break;
						case ('J'): enc = Encoding.GetEncoding(932); break;
						case ('E'): enc = Encoding.GetEncoding(1250); break;
						case ('L'): enc = Encoding.GetEncoding(1252); break;
						default: break;
					}
					cpParsing = false;
				}
				else // normal text
				{
					string t = c.ToString();
					// Only the first encoded byte is kept, so a character that needs two bytes in
					// code page 932 loses its second byte.
					tmp.Add(enc.GetBytes(t)[0]);
				}
			}

			return (byte[])tmp.ToArray(typeof(byte));
		}


		// explicit grab enough bytes for each character
		public static void GetBytes(string s, int charoff, int len, byte[] b, int idx)
		{
			bool cpParsing = false;
			Encoding enc = Encoding.GetEncoding(1252); // LFS default codepage

			for(int i = charoff; i < (len+charoff); i++)
			{
				char c = s[i];
				string t = c.ToString();
				// The marker bytes themselves are copied, so idx advances once per character and b
				// needs len free bytes from idx.
				b[idx++] = enc.GetBytes(t)[0];

				// Handle special characters from LFS, the only problem is '^' because of codepage parsing
				if(c == '^')
					cpParsing = true;

				else if(cpParsing)
				{
					// change encoding
					switch(c)
					{
						case ('B'): enc = Encoding.GetEncoding(1257); break;
						case ('C'): enc = Encoding.GetEncoding(1251); break;
						case ('G'): enc = Encoding.GetEncoding(1253); break;
						case ('T'): enc = Encoding.GetEncoding(1254); break;
						case ('J'): enc = Encoding.GetEncoding(932); break;
						case ('E'): enc = Encoding.GetEncoding(1250); break;
						case ('L'): enc = Encoding.GetEncoding(1252); break;
						default: break;
					}
					cpParsing = false;
				}
			}
		}


		// Create byte stream with "tight" allocation
		public static byte[] GetBytes(string s)
		{
			// One byte per character: "^J" followed by three characters gives five bytes.
			byte[] b = new byte[s.Length];
			bool cpParsing = false;
			Encoding enc = Encoding.GetEncoding(1252); // LFS default codepage


			for(int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				string t = c.ToString();
				b[i] = enc.GetBytes(t)[0]; // supposed to be always char

				if(c == '^')
					cpParsing = true;
				else if(cpParsing)
				{
					char c2 = c;
					switch(c2)
					{
						case ('B'): enc = Encoding.GetEncoding(1257); break;
						case ('C'): enc = Encoding.GetEncoding(1251); break;
						case ('G'): enc = Encoding.GetEncoding(1253); break;
						case ('T'): enc = Encoding.GetEncoding(1254); break;
						case ('J'): enc = Encoding.GetEncoding(932); break;
						case ('E'): enc = Encoding.GetEncoding(1250); break;
						case ('L'): enc = Encoding.GetEncoding(1252); break;
						default: break;
					}
					cpParsing = false;
				}
			}
			return b;
		}
	}
}
