using System.Collections.Generic;
using UnityEngine;

using SelnoRelClient.StaticDataAPI.BundleBridge;
using SelnoRelClient.StaticDataAPI.DataCruncher;
using SelnoRelClient.StaticDataAPI.StaticDataCache;

using LitJson;

public class StaticConfigurationStaticDataCache : StaticDataCache
{
  public override string SectorName {
    get {
      return "tower-odyssey-configuration"; // For legacy bundle feed don't change this even though we now build vegas in runes
    }
  }

  /// <summary>
  /// Both validators accept any JSON, so this sector is never rejected at build time or at run
  /// time.
  /// </summary>
  override protected bool BuildtimeValidate(Dictionary<string, object> jsonObj)
  {
    return true;
  }

  override protected bool RuntimeValidate(Dictionary<string, object> jsonObj)
  {
    return true;
  }
}
