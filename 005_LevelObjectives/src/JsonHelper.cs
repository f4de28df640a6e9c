/*
 * Reads a dictionary entry into an ObscuredInt; a present value must be a boxed long, which is
 * narrowed to int, and a missing key gives 0 and false.
 */
using System.Collections.Generic;

public class JsonHelper
{
	public static bool TryGetDictionaryValue( Dictionary<string, object> dict, string key, out CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value )
    {
        object tmp;
        if (dict.TryGetValue(key, out tmp))
        {
            value = (int)(long)tmp;
            return true;
        }
        value = 0;
        return false;
    }
}
