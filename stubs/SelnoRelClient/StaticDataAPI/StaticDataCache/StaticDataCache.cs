// Stand-in for the game-server client's static-data cache: one sector of server data, read at once from the latest (or shipped) copy, or fetched from the server on a later frame.
using System;
using System.Collections.Generic;
using SelnoRelClient.StaticDataAPI.BundleBridge;
using SelnoRelClient.StaticDataAPI.DataCruncher;
using UnityEngine;
using CacheStore = SelnoRelClient.StaticDataAPI.StaticDataCacheManager.StaticDataCacheManager;
using GetSectorDocument = SelnoRelClient.StaticDataAPI.StaticDataCacheManager.GetSectorDocument;
using GetSectorDocumentResponse = SelnoRelClient.StaticDataAPI.StaticDataCacheManager.GetSectorDocumentResponse;
using SectorCopy = SelnoRelClient.StaticDataAPI.StaticDataCacheManager.StaticDataCacheManager.SectorCopy;

namespace SelnoRelClient.StaticDataAPI.StaticDataCache
{
    public abstract class StaticDataCache
    {
        public abstract string SectorName { get; }

        /// <summary>Called when a bundle is built, on the copy the client ships with.</summary>
        protected virtual bool BuildtimeValidate(Dictionary<string, object> document)
        {
            return true;
        }

        /// <summary>Called on each new document the server sends; one that fails is not taken.</summary>
        protected virtual bool RuntimeValidate(Dictionary<string, object> document)
        {
            return true;
        }

        /// <summary>The latest document fetched for the sector, or the shipped one before any fetch; null when there is neither.</summary>
        public Dictionary<string, object> GetDocumentSync()
        {
            try
            {
                SectorCopy copy = Current();
                return copy == null ? null : (Dictionary<string, object>)DocumentCruncher.Crunch(copy.Document);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("SelnoRel: static data sector '{0}' can't be read: {1}", SectorName, e.Message));
                return null;
            }
        }

        /// <summary>Asks the server for the sector: (error, whether the document changed).</summary>
        public void GetDocument(Action<SelnoRelError, bool> onComplete)
        {
            Fetch(delegate (SelnoRelError error, Dictionary<string, object> document, bool changed)
            {
                onComplete(error, changed);
            });
        }

        /// <summary>Asks the server for the sector: (error, the current document).</summary>
        public void GetDocument(Action<SelnoRelError, Dictionary<string, object>> onComplete)
        {
            Fetch(delegate (SelnoRelError error, Dictionary<string, object> document, bool changed)
            {
                onComplete(error, document);
            });
        }

        /// <summary>Asks the server for the sector: (error, the current document, whether the client already held the latest).</summary>
        public void GetDocument(Action<SelnoRelError, Dictionary<string, object>, bool> onComplete)
        {
            Fetch(delegate (SelnoRelError error, Dictionary<string, object> document, bool changed)
            {
                onComplete(error, document, error == null && !changed);
            });
        }

        SectorCopy Current()
        {
            return CacheStore.GetLatest(SectorName) ?? StaticDataBundle.Load(SectorName);
        }

        void Fetch(Action<SelnoRelError, Dictionary<string, object>, bool> onComplete)
        {
            string sectorName = SectorName;
            SectorCopy known = null;
            try
            {
                known = Current();
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("SelnoRel: static data sector '{0}' can't be read: {1}", sectorName, e.Message));
            }
            GetSectorDocument request = new GetSectorDocument();
            request.SectorName = sectorName;
            request.KnownVersion = known == null ? null : known.Version;
            request.selnorelRequestCompleteCallback = delegate (SelnoRelRequest completed)
            {
                GetSectorDocumentResponse response = completed.selnorelResponse as GetSectorDocumentResponse;
                if (completed.selnorelError != null || response == null)
                {
                    onComplete(completed.selnorelError ?? new SelnoRelError(SelnoRelError.kBadRequest, "No answer for " + sectorName + "."), null, false);
                    return;
                }
                if (response.Document == null)
                {
                    if (CacheStore.GetLatest(sectorName) == null && known != null)
                    {
                        CacheStore.SetLatest(sectorName, known);
                    }
                    onComplete(null, GetDocumentSync(), false);
                    return;
                }
                Dictionary<string, object> document;
                try
                {
                    document = (Dictionary<string, object>)DocumentCruncher.Crunch(response.Document);
                    if (!RuntimeValidate(document))
                    {
                        onComplete(new SelnoRelError(SelnoRelError.kInvalidDocument, "The server's " + sectorName + " document failed validation."), null, false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    onComplete(new SelnoRelError(SelnoRelError.kInvalidDocument, "The server's " + sectorName + " document can't be read: " + e.Message), null, false);
                    return;
                }
                CacheStore.SetLatest(sectorName, new SectorCopy { Version = response.Version, Document = response.Document });
                onComplete(null, GetDocumentSync(), true);
            };
            BasicSelnoRelter.Options options = new BasicSelnoRelter.Options();
            options.networkErrorAsSelnoRelError = true;
            SelnoRelterManager.Instance.GetSelnoRelter(null).Send(request, options);
        }
    }
}
