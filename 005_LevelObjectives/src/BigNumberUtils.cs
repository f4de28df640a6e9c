/*
 * Formats a score with thousands separators, or, when it has more digits than a limit, as a
 * shortened number with a dot and a localised suffix chosen by its count of three-digit groups.
 */
using UnityEngine;

public class BigNumberUtils
{
	public static string Truncate(int score, int maxChars, int numCharsBeforeSymbol)
	{
		string str = score.ToString();

		if(str.Length > numCharsBeforeSymbol)
		{
			// Example: score 1234567, numCharsBeforeSymbol 5, maxChars 4. That gives 7 digits, 3
			// groups and a leftover of 1, so the key is "BigNumberSymbol3", the digits are cut to
			// "1234" and the dot goes after 1, giving "1.234" plus the symbol.
			int numSegments = str.Length/3;
			int leftOver = str.Length%3;
			if(leftOver > 0)
			{
				numSegments++;
			}
			
			string symbol = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("BigNumberSymbol" + numSegments);

			str = str.Substring(0, Mathf.Min(maxChars, str.Length));

			int dotPosition = leftOver == 0 ? 3 : leftOver;
			if(dotPosition < str.Length)
			{
				str = str.Substring(0, dotPosition) + "." + str.Substring(dotPosition);
			}

			str += symbol;
		}
		else
		{
			// At or below the limit, the number is grouped using the current culture's separator.
			str = score.ToString("#,##0"); 
		}

		return str;
	}
}
