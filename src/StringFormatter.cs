using System;
using System.Collections;
using System.Text;

namespace InSimClient
{
	/// <summary>
	/// Class used for converting long strings into packet sized strings and the opposite.
	/// </summary>
	public class StringFormatter
	{
		/// <summary>
		/// Formats the LFS textstring(60 chars long + color codes) from a longer one
		/// </summary>
		/// <param name="txt">The string</param>
		/// <param name="quiet">Was it sent with '/o ' or ':' for /o command?</param>
		/// <returns>Strings of at most 60 chars</returns>
		public static string[] FormatLFSText(string txt, bool quiet)
		{
			// Splits text into lines of about 60 characters, repeats any leading slash command and
			// active ^ codes on each line, and breaks at the last space where it can.
			ArrayList Packets = new ArrayList();

			bool space=false;
			string tmp="";
			string command="";
			char codePage='L';
			char colour='8';
			int lastSpC=0;
	
			for(int i=0; i<txt.Length; i++)
			{
				char c=txt[i];
				// A '/' at index 0 starts a command prefix that runs up to and including the first
				// space and is repeated on every line.
				if ((space==false)&&(c=='/')&&(i==0))
				{
					space=true;
					command+=c;
				}
				else if ((space==true)&&(c!=' '))
					command+=c;
				else if ((space==true)&&(c==' '))
				{	command+=c;
					space=false;
				}
				else
				{
					
					if (c==' ')
						lastSpC=tmp.Length;
					
					// Tracks the most recent ^digit and ^letter codes so following lines keep the
					// same colour and code; '8' and 'L' count as defaults and are never repeated.
					if ((i>0)&&(txt[i-1]=='^')&&(Char.IsDigit(c)))
						colour=c;
					
					if ((i>0)&&(txt[i-1]=='^')&&(Char.IsLetter(c)))
						codePage=c;
					
					tmp+=c;
					// Quiet mode flushes one character sooner because a ':' is added to each line.
					if ((tmp.Length+command.Length>=60)||((tmp.Length+command.Length>=59)&&(quiet))||(i==txt.Length-1))
					{
						StringBuilder line=new StringBuilder(command);
						if (quiet)
							line.Append(':');
						if (codePage!='L')
						{
							line.Append('^');
							line.Append(codePage);
						}
						if (colour!='8')
						{
							line.Append('^');
							line.Append(colour);
						}
						
						// A line breaks at the last space only when one exists past the start and
						// this is not the final character; otherwise the whole buffer is flushed.
						if ((i!=txt.Length-1)&&(lastSpC!=0))
						{
							line.Append(tmp.Substring(0,lastSpC));
							// The space at the break is dropped, and the rest carries over to the
							// next line.
							tmp=tmp.Substring(lastSpC+1);	
							lastSpC=Math.Max(0,tmp.LastIndexOf(' '));
						}
						else
						{
							line.Append(tmp);
							tmp="";
						}
						Packets.Add(line.ToString());
					}
				}
			}
			// Empty input gives an empty array; a text made only of a command prefix also yields
			// no lines.
			return ((string[])Packets.ToArray(typeof(string)));
		}
	}
}
