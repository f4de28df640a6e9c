/*
 * Static-data cache for the HybridAssets sector. Its build-time and run-time validation both do a
 * trial load and unload of the asset overrides. Data passes when the HybridAssetList key exists
 * and the trial throws nothing. A local asset missing for an entry is only logged, so it does not
 * fail validation.
 */
using System.Collections.Generic;
using HybridServerAssets;
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using UnityEngine;

public class HybridServerAssetsStaticData : StaticDataCache
{
	//static instance of self
	protected static HybridServerAssetsStaticData m_Instance;

	public override string SectorName { get { return "HybridAssets"; } }


	public static HybridServerAssetsStaticData Instance
	{
		get
		{
			// Created lazily on first access and reused afterwards.
			if ( m_Instance == null )
			{
				m_Instance = new HybridServerAssetsStaticData();
			}
			return m_Instance;
		}
	}

	private bool Validate( Dictionary<string, object> data )
	{
		if ( !data.ContainsKey( HybridServerResourcesAdaptor.kRootKey_AssetList ) )
		{
			Debug.LogError( string.Format( "Static data is missing key '{0}'", HybridServerResourcesAdaptor.kRootKey_AssetList ) );
			return false;
		}
		// A throwaway adaptor, so validating never touches the one HybridAssetMgr uses.
		var adaptor = new HybridServerResourcesAdaptor( new HybridResourceAdapter() );
		try
		{
			adaptor.LoadAssets( data, HybridServerResourcesAdaptor.eDebugMode.None );
			adaptor.UnloadAssets( true );
		}
		catch ( System.Exception e )
		{
			Debug.LogError( string.Format( "Problem occured when loading data assets: {0}\n{1}", e.Message, e.StackTrace ) );
			return false;
		}

		return true;
	}

	protected override bool BuildtimeValidate( Dictionary<string, object> data )
	{
		if ( !Validate( data ) )
		{
			return false;
		}
		return true;
	}

	protected override bool RuntimeValidate( Dictionary<string, object> data )
	{
		if ( !Validate( data ) )
		{
			return false;
		}
		return true;
	}
}
