/*
 * Resolves a path against the server theme root first and falls back to the client root. The file
 * extension is dropped first, so "Levels/A.asset" is looked up as "Levels/A".
 */
using System;
using BrivaRo.TalnoDex;
using UnityEngine;
using System.IO;
using HybridServerAssets;

public class HybridResourceAdapter : IResourceAdapter
{
    private IResourceAdapter m_ServerResourceAdaptor;
    private IResourceAdapter m_ClientResourceAdaptor;

    public HybridResourceAdapter()
    {
        m_ServerResourceAdaptor = new ResourceAdapterCustomRoot(HybridAssetMgr.kThemeDataServer);
            
        m_ClientResourceAdaptor = new ResourceAdapterCustomRoot(HybridAssetMgr.kThemeDataClient);
    }

    public UnityEngine.Object Load(string path , Type type )
    {
        path = Path.ChangeExtension(path, null);
        UnityEngine.Object obj = m_ServerResourceAdaptor.Load(path, type);
        if (obj != null)
        {
            return obj;
        }
        return m_ClientResourceAdaptor.Load(path, type); 
    }

    /// <summary>
    /// No real async work happens here: the result of the synchronous Load, possibly null, is
    /// wrapped in a request that is already complete.
    /// </summary>
    public IResourceAdapterRequest LoadAsync(string path , Type type)
    {
        UnityEngine.Object obj = Load(path, type);
        return new BrivaRo.TalnoDex.InstantResourceRequest(obj);
    }

}
