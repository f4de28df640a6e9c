/*
 * Overlays server data on local ScriptableObjects. LoadAssets takes each entry under the
 * HybridAssetList key, loads the local asset at that path and stores a copy overwritten from the
 * entry's JSON. Load and LoadAsync then return the copy for that exact path and defer other paths
 * to the wrapped local adapter. UnloadAssets empties the overrides and, while playing, destroys
 * the copies. Loaded state is simply whether the override dictionary exists.
 */
using System.Collections.Generic;
using UnityEngine;
using ResourceMan;
using BrivaRo.TalnoDex;

namespace HybridServerAssets
{
	public class HybridServerResourcesAdaptor : IResourceAdapter
	{
		/// <summary>
		/// WriteServerDataToProjectAssets writes the data straight into the local asset and keeps
		/// no copy; DontApplyServerData keeps an unmodified copy.
		/// </summary>
		public enum eDebugMode
		{
			None = 0,
			WriteServerDataToProjectAssets = 1,
			DontApplyServerData = 2,
		}

		public static string kRootKey_AssetList = "HybridAssetList";

		private Dictionary<string, ScriptableObject> m_ServerResourceOverrideDictionary;

		private IResourceAdapter m_LocalResourceAdapter;

		public bool AreAssetsLoaded
		{
			get
			{
				return m_ServerResourceOverrideDictionary != null;
			}
		}

		public HybridServerResourcesAdaptor( IResourceAdapter localResourceAdapter )
		{
			this.m_LocalResourceAdapter = localResourceAdapter;
		}

		public void LoadAssets( Dictionary<string, object> staticData, eDebugMode debugMode = eDebugMode.None )
		{
			if ( AreAssetsLoaded )
			{
				Debug.LogError( "Load failed, Assets are already loaded" );
				return;
			}
			// Created before the checks below, so a missing or mistyped root still leaves
			// AreAssetsLoaded true with no overrides. In that case Load falls through to the local
			// adapter.
			m_ServerResourceOverrideDictionary = new Dictionary<string, ScriptableObject>();
			if ( !staticData.ContainsKey( kRootKey_AssetList ) )
			{
				UnityEngine.Debug.LogError( string.Format( "Data does not contain key '{0}'", kRootKey_AssetList ) );
				return;
			}

			var serverResourceOverrides = staticData[kRootKey_AssetList] as Dictionary<string, object>;
			if ( serverResourceOverrides == null )
			{
				UnityEngine.Debug.LogError( string.Format( "Serialised field is not of type Dictionary<string, object>(is of type '{0}')", kRootKey_AssetList ) );
				return;
			}

			foreach ( var entry in serverResourceOverrides )
			{
				string assetPath = entry.Key;
				// The value is turned back into JSON text so JsonUtility can overwrite the
				// object's serialised fields from it.
				string entrySerialised = BrivaRo.MiniJSON.Json.Serialize( entry.Value );
				// A hard cast: a result that is not a ScriptableObject throws here, which Validate
				// in HybridServerAssetsStaticData catches.
				ScriptableObject localScriptableObject = (ScriptableObject)m_LocalResourceAdapter.Load( assetPath, typeof( ScriptableObject ) );
				if ( localScriptableObject == null )
				{
					Debug.LogException( new System.Exception( "Local asset,'" + assetPath + "' does not exist, backend and client should be in sync and return the same files (do a big client update and try again)" ) );
				}
				else if ( debugMode == eDebugMode.WriteServerDataToProjectAssets )
				{
					JsonUtility.FromJsonOverwrite( entrySerialised, localScriptableObject );
				}
				else
				{
					var overrideObj = MonoBehaviour.Instantiate( localScriptableObject );
					// Instantiate renames the copy with a "(Clone)" suffix; restoring the name
					// keeps it matching the local asset.
					overrideObj.name = localScriptableObject.name;
					if ( debugMode != eDebugMode.DontApplyServerData )
					{
						JsonUtility.FromJsonOverwrite( entrySerialised, overrideObj );
					}
					m_ServerResourceOverrideDictionary.Add( assetPath, overrideObj );
				}
			}
		}

		public void UnloadAssets( bool isQuitting )
		{
			if ( !AreAssetsLoaded )
			{
				Debug.LogError( "Unload failed, Assets are already unloaded" );
				return;
			}

            // Copies are destroyed only in play mode; otherwise only the references are dropped.
            if (isQuitting)
            {
                foreach (var entry in m_ServerResourceOverrideDictionary)
                {
                    if (Application.isPlaying)
                    {
                        MonoBehaviour.Destroy(entry.Value);
                    }
                }
               
            }

            m_ServerResourceOverrideDictionary.Clear();
			m_ServerResourceOverrideDictionary = null;
		}


		public Object Load( string path, System.Type type )
		{
			if ( !AreAssetsLoaded )
			{
				Debug.LogError( "Load failed, Assets were not loaded" );
				return null;
			}
			
			ScriptableObject serverResource;
			if ( m_ServerResourceOverrideDictionary.TryGetValue( path, out serverResource ) )
			{
				return serverResource;
			}

			return m_LocalResourceAdapter.Load( path, type );
		}

		public IResourceAdapterRequest LoadAsync( string path, System.Type type )
		{
			ScriptableObject serverResource;
			if ( m_ServerResourceOverrideDictionary.TryGetValue( path, out serverResource ) )
			{
				return new InstantResourceRequest( serverResource );
			}

			return m_LocalResourceAdapter.LoadAsync( path, type );
		}
	}
}
