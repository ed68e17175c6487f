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

				if(bytes[i] == (byte)'^' && !cpParsing)
				{
					cpParsing = true;
					continue;
				}

				// Only the letters in this switch change the code page; any other byte after "^",
				// "^" itself too, is kept together with the "^" as two bytes of text.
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
				{
					// In code page 932 a lead byte and the byte after it make one character.
					int n = (enc.CodePage == 932 && i+1 < off+len
						&& ((bytes[i] >= 0x81 && bytes[i] <= 0x9F) || (bytes[i] >= 0xE0 && bytes[i] <= 0xFC))) ? 2 : 1;
					sb.Append(enc.GetString(bytes, i, n));
					i += n-1;
				}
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
					tmp.AddRange(enc.GetBytes(t));
				}
			}

			return (byte[])tmp.ToArray(typeof(byte));
		}


		// explicit grab enough bytes for each character
		public static void GetBytes(string s, int charoff, int len, byte[] b, int idx)
		{
			bool cpParsing = false;
			Encoding enc = Encoding.GetEncoding(1252); // LFS default codepage
			int end = System.Math.Max(idx + len, b.Length - 1);

			for(int i = charoff; i < (len+charoff); i++)
			{
				char c = s[i];
				string t = c.ToString();
				// The marker bytes themselves are copied and a character of code page 932 takes two
				// bytes. b needs len free bytes from idx; past them the text may go on short of the
				// last byte of b, left for the closing zero, and a character that no longer fits ends it.
				byte[] e = enc.GetBytes(t);
				if(idx + e.Length > end)
					break;
				e.CopyTo(b, idx);
				idx += e.Length;

				// Handle special characters from LFS, the only problem is '^' because of codepage parsing
				if(c == '^' && !cpParsing)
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
			// At most two bytes per character, as in code page 932; cut to the bytes used below.
			byte[] b = new byte[s.Length * 2];
			int n = 0;
			bool cpParsing = false;
			Encoding enc = Encoding.GetEncoding(1252); // LFS default codepage


			for(int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				string t = c.ToString();
				byte[] e = enc.GetBytes(t);
				e.CopyTo(b, n);
				n += e.Length;

				if(c == '^' && !cpParsing)
					cpParsing = true;
				else if(cpParsing)
				{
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
			System.Array.Resize(ref b, n);
			return b;
		}
	}
}
