using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;

/// <summary>
/// Very efficient byte stream reader that can read .dat files exported using the Byte Stream Writer class.
/// </summary>

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	public ByteReader (byte[] bytes) { mBuffer = bytes; }

	/// <summary>
	/// Text asset is expected to be a binary file.
	/// </summary>

	public ByteReader (TextAsset asset) { mBuffer = asset.bytes; }

	/// <summary>
	/// Shared by every reader. Each ReadCSV call clears and refills it, so callers must copy a
	/// returned row before the next call.
	/// </summary>
	static BetterList<string> mTemp = new BetterList<string>();

	/// <summary>
	/// Convenience function that opens the specified file and returns its contents in a ByteReader.
	/// </summary>

	static public ByteReader Open (string path)
	{
		FileStream fs = File.OpenRead(path);

		if (fs != null)
		{
			fs.Seek(0L, System.IO.SeekOrigin.End);
			byte[] bytes = new byte[fs.Position];
			fs.Seek(0L, System.IO.SeekOrigin.Begin);
			fs.Read(bytes, 0, bytes.Length);
			fs.Close();
			return new ByteReader(bytes);
		}
		return null;
	}

	/// <summary>
	/// Whether the file is readable.
	/// </summary>

	public bool canRead { get { return (mBuffer != null && mOffset < mBuffer.Length); } }

	static string ReadLine (byte[] buffer, int start, int count) { return Encoding.UTF8.GetString(buffer, start, count); }

	public string ReadLine () { return ReadLine(true); }

	/// <summary>
	/// Reads a single line of text from the buffer, advancing the position.
	/// </summary>
	public string ReadLine (bool skipEmptyLines)
	{
		// Any byte below 32 counts as empty when skipping, so leading tabs are dropped too. A CR
		// LF pair ends the line at the CR, and the LF is consumed by the next skipping read.
		int max = mBuffer.Length;

		// Skip empty characters
		if (skipEmptyLines)
		{
			while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;
		}

		// Mark the beginning of the line
		int end = mOffset;

		// Find the end of the line
		if (end < max)
		{
			// The length end - mOffset - 1 drops the terminator. When the buffer ends without one,
			// the extra ++end keeps the last character. Example: "ab" at the buffer end gives end
			// 3 and length 2.
			for (;;)
			{
				if (end < max)
				{
					int val = (int)mBuffer[end++];
					if (val != '\n' && val != '\r') continue;
				}
				else ++end;

				string line = ReadLine(mBuffer, mOffset, end - mOffset - 1);
				mOffset = end;
				return line;
			}
		}
		// Null signals no more data, and the offset is pinned to the end.
		mOffset = max;
		return null;
	}

	/// <summary>
	/// Reads the remaining lines of the binary file as key = value pairs.
	/// </summary>
	public Dictionary<string, string> ReadDictionary ()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };

		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;
			if (line.StartsWith(jf.axu(375759814))) continue;
			// The split limit of 2 keeps any further '=' inside the value. A line whose key or
			// value is empty before trimming is dropped, and a later duplicate key overwrites the
			// earlier one.
			string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim().Replace(jf.axu(375759839), jf.axu(375766874));
				dict[key] = val;
			}
		}
		return dict;
	}

	/// <summary>
	/// Reads a line of text from the binary file as if it were CSV (comma-separated values), taking quotation marks into consideration.
	/// </summary>
	public BetterList<string> ReadCSV ()
	{
		// Returns null at end of data, including when the data ends inside an open quote.
		mTemp.Clear();
		string line;
		int offset;
		bool insideQuotes = false;
		string s = "";
		offset = 0;

		while (canRead)
		{
			// When we encounter data inside quotation marks, we read the whole line
			if (insideQuotes)
			{
				// A quoted field can span lines. The next line is read without skipping, so blank
				// lines inside quotes are kept.
				line = ReadLine(false);
				if (line == null) return null;
				line = line.Replace(jf.axu(375759839), jf.axu(375766874));
				s = s + jf.axu(375766874) + line;
			}
			else
			{
				s = ReadLine(true);
				if (s == null) return null;
				s = s.Replace(jf.axu(375759839), jf.axu(375766874));
				offset = 0;
			}

			for (int i = offset, imax = s.Length; i < imax; ++i)
			{
				char ch = s[i];

				if (ch == ',')
				{
					if (!insideQuotes)
					{
						mTemp.Add(s.Substring(offset, i - offset));
						offset = i + 1;
					}
				}
				else if (ch == '"')
				{
					// A doubled quote inside a quoted field is stepped over so it does not close
					// the field.
					if (insideQuotes)
					{
						// A closing quote as the last character ends the row at once.
						if (i + 1 >= imax)
						{
							mTemp.Add(s.Substring(offset, i - offset).Replace(jf.axu(375759828), jf.axu(375759789)));
							return mTemp;
						}
						else if (s[i + 1] != '"')
						{
							mTemp.Add(s.Substring(offset, i - offset).Replace(jf.axu(375759828), jf.axu(375759789)));
							insideQuotes = false;
							if (s[i + 1] == ',')
							{
								++i;
								offset = i + 1;
							}
						}
						else ++i;
					}
					else
					{
						offset = i + 1;
						insideQuotes = true;
					}
				}
			}

			// An unclosed quote loops to read the next line. Otherwise the rest becomes the last
			// field, and a trailing comma adds no empty field.
			if (offset < s.Length)
			{
				if (insideQuotes) continue;
				mTemp.Add(s.Substring(offset, s.Length - offset));
			}
			return mTemp;
		}
		return null;
	}
}
