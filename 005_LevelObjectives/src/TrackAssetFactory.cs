/*
 * Hands out instances of a fixed set of asset references in shuffled rounds, so each reference is
 * used once per round before any repeats. The constructor pairs each reference with its load time,
 * records the largest time, shuffles, and can validate the objects. Create walks through the array
 * and reshuffles when a round ends.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;
using System.Linq;


public class TrackAssetFactory : IAssetFactory 
{
    [System.Serializable]
    public class Reference
    {
        public float loadTime;
        public Object reference;
    }

    //Stats 
    public float MaxReferenceLoadTime { get; private set; }
    Reference[] referenceBundles;
    /// <summary>
    /// Starts at -1 so that the first Create advances to index 0.
    /// </summary>
    int currentBundleIndex = -1;

    /// <summary>
    /// Load times are read at the same index as references, so the times list needs at least as
    /// many entries. An empty reference list throws, but only after the loop and the shuffle have
    /// run on an empty array.
    /// </summary>
    public TrackAssetFactory(IList<Object> assetReferences, IList<float> referenceLoadTimes,bool validateObjects)
    {
        referenceBundles = new Reference[assetReferences.Count];
        MaxReferenceLoadTime = 0;

        for (int i = 0; i < assetReferences.Count; i++) 
        {
            referenceBundles[i] = new Reference
            {
                loadTime = referenceLoadTimes[i],
                reference = assetReferences[i]
            };

            if (MaxReferenceLoadTime < referenceLoadTimes[i])
            {
                MaxReferenceLoadTime = referenceLoadTimes[i];
            }
        }

        Random_Shuffle.Shuffle(referenceBundles);

        if (assetReferences.Count == 0)
        {
            throw new System.Exception(jf.axu(375682299));
        }

        if (validateObjects)
        {
            ValidateReferenceObjects();
        }
    }

    public int referenceCount
    {
        get { return referenceBundles.Length; }
    }

    public void ValidateReferenceObjects()
    {
        var referenceObjects = referenceBundles.Select(b => b.reference).ToArray();

        TrackSystemHelper.ValidateObjects(referenceObjects, true, true);
    }

    public Object GetReference(int index)
    {
        return referenceBundles[index].reference;
    }

	public AssetToken Create (IAssetTokenHandler manager, int id)
    {
        ++currentBundleIndex; //get the next bundle

        //if index is too much, reshuffle!
        if (currentBundleIndex >= referenceBundles.Length)
        {
            if (referenceBundles.Length > 1)
            {
                // Read before shuffling: this is the reference used last in the finished round.
                Reference previous = referenceBundles[currentBundleIndex - 1];

                Random_Shuffle.Shuffle(referenceBundles);

                //if first element is the same as the last element of the this just finished batch, swap with last 
                if (referenceBundles[0] == previous)
                {
                    referenceBundles[0] = referenceBundles[referenceBundles.Length - 1];

                    referenceBundles[referenceBundles.Length - 1] = previous;
                }
            }

            // With a single reference no shuffle happens, and that reference is returned every
            // time.
            currentBundleIndex = 0;
        }

        return AssetToken.InstantiateFromReference(manager, referenceBundles[currentBundleIndex].reference, id);
    }
}
