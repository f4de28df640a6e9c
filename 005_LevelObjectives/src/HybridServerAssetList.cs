/*
 * ScriptableObject asset that picks which server-theme files count as hybrid assets, using include
 * and exclude path prefixes. It hands out an adapter over both themes to load them. Its
 * context-menu Test loads each picked path and logs a tick or a cross.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using BrivaRo.MiniJSON;
using BrivaRo.TalnoDex;
using System.Text;
using System.Linq;
using ResourceMan;
using HybridServerAssets;

[CreateAssetMenu(menuName = "Hybrid Server Assets/HybridServerAssetList")]
public class HybridServerAssetList : HybridServerAssets.HybridServerAssetListBase
{
    [SerializeField]
    [HybridAssetPath(endWithSlash: true, mode: HybridAssetPath.ShowMode.ServerOnly)]
    private string[] m_IncludeResManPaths;

    [SerializeField]
    [HybridAssetPath(endWithSlash: true, mode: HybridAssetPath.ShowMode.ServerOnly)]
    private string[] m_ExcludeResManPaths;

    [ContextMenu("Log all asset paths")]
    public void Test()
    {
        IList<string> paths = null;
        IResourceAdapter adaptor = null;
        GetHybridAssetResourcePaths(out paths, out adaptor);
        var messageContent = new StringBuilder("Requested paths:" + paths.Count);
        for (int i = 0; i < paths.Count; ++i)
        {
            var found = (adaptor.Load(paths[i], typeof(UnityEngine.Object)));
            messageContent.AppendFormat("{0} {1}", found ? "✓" : "✘", paths[i]);
        }

        Debug.Log(messageContent.ToString());
    }

    public override void GetHybridAssetResourcePaths(out IList<string> outPaths, out IResourceAdapter outResourceAdaptor)
    {
        string[] allServerPaths;
        ResMan.Instance.TryGetLoadedThemeFiles(HybridAssetMgr.kThemeDataServer, out allServerPaths);
        // A path is kept when it is not a folder, starts with some include prefix and starts with
        // no exclude prefix. With include "Levels/" and exclude "Levels/Old/", "Levels/A" is kept
        // and "Levels/Old/B" is not. An empty include array keeps nothing.
        outPaths = allServerPaths.Where(assetPath =>
        {
            return
                ResourceMan.ResMan.Instance.IsFolder(assetPath) == false &&
                m_IncludeResManPaths.Any((includePath) => assetPath.StartsWith(includePath)) &&
                !m_ExcludeResManPaths.Any((excludePath) => assetPath.StartsWith(excludePath));
        }).ToList();

        outResourceAdaptor = CreateResourceAdaptor();
    }



    public override IResourceAdapter CreateResourceAdaptor()
    {

        return new ResourceMan.ResManResourceAdaptor(HybridAssetMgr.kThemeContext);


    }
}
