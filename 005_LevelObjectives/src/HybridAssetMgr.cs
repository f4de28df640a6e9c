/*
 * Singleton entry point for hybrid assets. LoadAssets fetches the static-data document
 * synchronously and builds a HybridServerResourcesAdaptor over the server and client theme roots.
 * It applies the data through that adaptor, then raises the loaded event. UnloadAssets raises the
 * unload event before tearing the adaptor down. LoadAsset reads through whichever adaptor the last
 * LoadAssets created, so LoadAssets must have run first. HybridAssetPath maps a show mode onto the
 * same two theme names.
 */
using System;
using UnityEngine;
using BrivaRo.TalnoDex;
using System.Collections.Generic;
using ResourceMan;
using HybridServerAssets;


public class HybridAssetMgr : SingletonMonoBehaviour<HybridAssetMgr>
{

	public event Action OnHyrbidAssetsWillUnload;

	public event Action OnHyrbidAssetsWereLoaded;

	public static string kThemeDataServer = "ThemeData_Server";
	public static string kThemeDataClient = "ThemeData_Client";
	/// <summary>
	/// Context naming both theme roots, server first; HybridServerAssetList loads through it.
	/// </summary>
	public static ResourceMan.Context kThemeContext = new ResourceMan.Context(new string[] { kThemeDataServer, kThemeDataClient });

	public IResourceAdapter HybridResourceAdaptor
	{
		get
		{
			return m_HybridResourceAdaptor;
		}
	}

	/// <summary>
	/// Editor-only debug mode. Awake logs an error if it is anything but None and resets it, and
	/// LoadAssets passes None regardless of this field.
	/// </summary>
	[SerializeField]
	private HybridServerResourcesAdaptor.eDebugMode m_EditorOnlyDebugMode;

	private HybridServerResourcesAdaptor m_HybridResourceAdaptor;

	public override void Awake()
	{
		base.Awake();
		if ( m_EditorOnlyDebugMode != HybridServerResourcesAdaptor.eDebugMode.None )
		{
			Debug.LogError( "This build is probably submittable" );
			m_EditorOnlyDebugMode = HybridServerResourcesAdaptor.eDebugMode.None;
		}
	}

	// Use this for initialization
	void Start()
	{

	}

	public void LoadAssets()
	{
		// A new adaptor is made on every call, so after Rebuild the previous adaptor's overrides
		// are no longer reachable through LoadAsset.
		m_HybridResourceAdaptor = new HybridServerResourcesAdaptor( new HybridResourceAdapter() );
		var staticData = HybridServerAssetsStaticData.Instance.GetDocumentSync();
		var debugMode = HybridServerResourcesAdaptor.eDebugMode.None;
		m_HybridResourceAdaptor.LoadAssets( staticData, debugMode );
		Debug.Log( $"Load Assets with debug mode: {debugMode}" );

		if ( OnHyrbidAssetsWereLoaded != null )
		{
			OnHyrbidAssetsWereLoaded();
		}
	}

	public void UnloadAssets()
	{
		// Listeners run while the override objects still exist. The adaptor field is null until
		// LoadAssets has run, so unloading first throws.
		if ( OnHyrbidAssetsWillUnload != null )
		{
			OnHyrbidAssetsWillUnload();
		}

		m_HybridResourceAdaptor.UnloadAssets( true );
	}

	public T LoadAsset<T>( string path ) where T : UnityEngine.Object
	{
		// The `as T` cast yields null when the loaded object is not a T, rather than throwing.
		return m_HybridResourceAdaptor.Load( path, typeof( T ) ) as T;
	}

	//Editor debug functions

	[ContextMenu( "RequestLatest" )]
	private void RequestLatest()
	{
		HybridServerAssetsStaticData.Instance.GetDocument( RequestLatest );
	}

	private void RequestLatest( SelnoRelClient.SelnoRelError e, Dictionary<string, object> d, bool isLatest )
	{
		// Rebuilds only when the callback reports isLatest; the error argument is not read.
		if ( isLatest )
		{
			Debug.Log( "Static data was latest, regenerating ruleset anyways" );
			Rebuild();
		}
	}

	[ContextMenu( "Rebuild Test" )]
	public void Rebuild()
	{
		UnloadAssets();
		LoadAssets();
	}
}

public class HybridAssetPath : ResManAsset
{
	public enum ShowMode
	{
		BothThemes,
		ClientOnly,
		ServerOnly,
	}

	public HybridAssetPath( string displayName = null, bool endWithSlash = false, string description = null, ShowMode mode = ShowMode.BothThemes )
		: base( displayName: displayName,
			   postfix: (endWithSlash ? "/" : string.Empty),
			   description: description,
			   explicitThemes: mode == ShowMode.ServerOnly ? new string[] { HybridAssetMgr.kThemeDataServer } :
								mode == ShowMode.ClientOnly ? new string[] { HybridAssetMgr.kThemeDataClient } :
								new string[] { HybridAssetMgr.kThemeDataServer, HybridAssetMgr.kThemeDataClient } )
	{
	}
}
