/*
 * Static data cache for the "segmented_localisations" sector. It accepts any data, because runtime
 * validation always returns true.
 */
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using System.Collections.Generic;
using UnityEngine;

public class LocalisationDeltaStaticDataCache : StaticDataCache
{
	#region implemented abstract members of StaticDataCache
	public override string SectorName
	{
		get
		{
			return "segmented_localisations";
		}
	}

	protected override bool RuntimeValidate(Dictionary<string, object> data)
	{
		return true;
	}

	protected override bool BuildtimeValidate(Dictionary<string, object> data)
	{
		// Build-time checks reuse the runtime check, so they also accept everything.
		return RuntimeValidate(data);
	}
	#endregion
}
