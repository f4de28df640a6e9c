using System;
using BrivaRo.TalnoDex;

namespace ResourceMan
{
    /// <summary>
    /// Loads paths through ResMan's themes of a context: each from the last theme that lists it.
    /// </summary>
    public class ResManResourceAdaptor : IResourceAdapter
    {
        private Context m_Context;

        public ResManResourceAdaptor(Context context)
        {
            m_Context = context;
        }

        public UnityEngine.Object Load(string lResourcePath, Type lType)
        {
            string lTheme = ResMan.Instance.FindThemeWithFile(m_Context, lResourcePath);
            return lTheme != null ? ResMan.Instance.LoadObjectWithTheme(lTheme, lResourcePath, lType) : null;
        }

        /// <summary>
        /// A path no theme lists gives a request that is done at once, with no asset.
        /// </summary>
        public IResourceAdapterRequest LoadAsync(string lResourcePath, Type lType)
        {
            IResourceAdapterRequest lRequest;
            if (!ResMan.Instance.TryLoadObjectWithContextAsync(m_Context, lResourcePath, lType, out lRequest))
            {
                lRequest = new InstantResourceRequest(null);
            }
            return lRequest;
        }
    }
}
