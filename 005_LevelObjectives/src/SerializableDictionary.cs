/*
 * A Dictionary that Unity can serialize. Before saving, its entries are copied into two parallel
 * lists, and after loading, it is rebuilt from those lists by index. The key at index i pairs with
 * the value at index i.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ISerializationCallbackReceiver = UnityEngine.ISerializationCallbackReceiver;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> keys = new List<TKey>();
    [SerializeField]
    private List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        Debug.Log( string.Format("SerializableDictionary: OnBeforeSerialize: {0} | Saving: {1}", GetHashCode(), Count ) );

        keys.Clear();
        values.Clear();

        foreach (var kvp in this)
        {
            keys.Add(kvp.Key);
            values.Add(kvp.Value);
        }

        Debug.Log( string.Format("SerializableDictionary: OnBeforeSerialize: {0} | Saved: {1}", GetHashCode(), Count ) );
    }

    public void OnAfterDeserialize()
    {
        Debug.Log( string.Format("SerializableDictionary: OnAfterDeserialize: {0} | Loading: {1}", GetHashCode(), keys.Count ) );

        this.Clear();

        // The list counts differ when Unity could not serialize one of the two types, so the pairs
        // cannot be matched.
        if(keys.Count != values.Count)
        {
            throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
        }

        for (int i = 0; i < keys.Count; i++)
        {
            // Add throws if the lists hold the same key twice, for example after a duplicate is
            // entered in the inspector.
            this.Add(keys[i], values[i]);
        }
        
        Debug.Log( string.Format("SerializableDictionary: OnAfterDeserialize: {0} | Loaded {1} items", GetHashCode(), keys.Count ) );
    }
}
