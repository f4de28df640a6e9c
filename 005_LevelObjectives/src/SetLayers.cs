/*
 * On Awake, puts every listed object on its set's layer and turns off physics collisions between
 * each listed pair of layers.
 */
using UnityEngine;

public class SetLayers : MonoBehaviour
{
    public LayerSet[] Layers;
    public LayerIgnore[] IgnoreLayers;

    void Awake()
    {
        foreach (var layerSet in Layers)
        {
            foreach (var layerObject in layerSet.Objects)
            {
                layerObject.gameObject.layer = layerSet.Layer;
            }
        }

        foreach (var pair in IgnoreLayers)
        {
            Physics.IgnoreLayerCollision(pair.A, pair.B);
        }
    }
}
