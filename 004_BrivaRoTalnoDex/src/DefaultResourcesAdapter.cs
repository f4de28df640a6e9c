/*
 * Loads assets through Unity's Resources API, passing paths and types through unchanged.
 * Synchronous loads return the object directly. Asynchronous loads wrap Unity's ResourceRequest in
 * DefaultResourcesRequest, which forwards each member of the request interface to that wrapped
 * request, so callers poll IsDone or Progress and then read Asset.
 */
using System;
using UnityEngine;

namespace BrivaRo.TalnoDex
{
    public class DefaultResourcesAdapter : IResourceAdapter
    {
        public UnityEngine.Object Load(string lResourcePath, Type lType)
        {
            return Resources.Load(lResourcePath, lType);
        }

        public IResourceAdapterRequest LoadAsync(string lResourcePath, Type lType)
        {
            return new DefaultResourcesRequest(Resources.LoadAsync(lResourcePath, lType));
        }
    }

    public class DefaultResourcesRequest : IResourceAdapterRequest
    {
        ResourceRequest m_Request;

        public DefaultResourcesRequest(ResourceRequest lOriginalRequest)
        {
            m_Request = lOriginalRequest;
        }

        public UnityEngine.Object Asset
        {
            get { return m_Request.asset; }
        }

        public bool AllowSceneActivation
        {
            get { return m_Request.allowSceneActivation; }
            // The setter writes straight through to the Unity request, and this wrapper stores no
            // copy of its own.
            set { m_Request.allowSceneActivation = value; }
        }

        public bool IsDone()
        {
            return m_Request.isDone;
        }

        public int Priority
        {
            get { return m_Request.priority; }
            set { m_Request.priority = value; }
        }

        public float Progress()
        {
            return m_Request.progress;
        }
    }
}
