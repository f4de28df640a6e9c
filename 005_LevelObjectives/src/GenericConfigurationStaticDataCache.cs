/*
 * Static data cache for the game-environment sector; both validation hooks have empty try blocks,
 * so they return true for any payload, null included.
 */
using System;
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using UnityEngine;

public class GenericConfigurationStaticDataCache : StaticDataCache
{

	public override string SectorName { get { return "game-environment"; } }

	protected override bool BuildtimeValidate(Dictionary<string, object> payloadRef)
	{
		try
		{
		}
		catch (Exception e)
		{
			Debug.LogError("StaticDataCacheSystem : [GenericConfigurationStaticDataCache] :- " + e.Message);
			Debug.LogException(e);
			return false;
		}//catch

		return true;
	}//BuildtimeValidate

	protected override bool RuntimeValidate(Dictionary<string, object> payloadRef)
	{
		try
		{
		}
		catch (Exception e)
		{
			// Differs from the build-time handler only in appending the stack trace to the logged
			// message.
			Debug.LogError("StaticDataCacheSystem : [GenericConfigurationStaticDataCache] :- " + e.Message + " %% " + e.StackTrace);
			Debug.LogException(e);
			return false;
		}//catch

		return true;
	}//RuntimeValidate
}//GenericConfigurationStaticDataCache
