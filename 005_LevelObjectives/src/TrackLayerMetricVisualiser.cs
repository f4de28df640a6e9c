/*
 * Sorts a set of positions into a cubic grid of a given cell size and draws each occupied cell as
 * a translucent cube gizmo. Each cube is coloured from the cold colour towards the hot one
 * according to how many positions fell into it. SetPositions rebuilds all cells on every call, and
 * both gizmo callbacks draw the same cells through OnDrawGizmo3D.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackLayerMetricVisualiser : MonoBehaviour
{
    /// <summary>
    /// Largest number of entries in any one cell, updated by SetPositions.
    /// </summary>
    private int highestPopulation;
    /// <summary>
    /// Cell edge length from the last SetPositions call, also used to scale cells back up when
    /// drawing.
    /// </summary>
    private float m_Size;
    public Color voxelColorHot = Color.red;
    public Color voxelColorCold = Color.yellow;
    public float alpha = 0.5f;
    [SerializeField]
    private List<TrackLayerMetricVisualiser.Entry> allEntries = new List<TrackLayerMetricVisualiser.Entry>();
    [SerializeField]
    private List<TrackLayerMetricVisualiser.Voxel> voxels = new List<TrackLayerMetricVisualiser.Voxel>();

    /// <summary>
    /// A position maps to a cell by dividing it by _size and rounding each axis. For example, size
    /// 2 and (3.2, 0, -1.4) give cell (2, 0, -1). Voxel is a struct, but its entries list is shared
    /// by reference with the copy stored in voxels, so adding to it here updates the stored cell.
    /// </summary>
    public void SetPositions(List<Vector3> _positions, float _size)
    {
        this.voxels.Clear();
        this.allEntries.Clear();
        this.highestPopulation = 0;
        this.m_Size = _size;
        for (int posIdx = 0; posIdx < _positions.Count; ++posIdx)
        {
            Vector3 position = _positions[posIdx] / _size;
            Vector3 cellPos = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), Mathf.Round(position.z));
            TrackLayerMetricVisualiser.Voxel voxel = this.GetVoxel(cellPos);
            TrackLayerMetricVisualiser.Entry entry;
            entry.position = _positions[posIdx];
            voxel.entries.Add(entry);
            this.highestPopulation = Mathf.Max(this.highestPopulation, voxel.entries.Count);
            this.allEntries.Add(entry);
        }
    }

    /// <summary>
    /// Searches linearly for an exact cell position; an unseen cell is created with an empty list
    /// and appended.
    /// </summary>
    private TrackLayerMetricVisualiser.Voxel GetVoxel(Vector3 pos)
    {
        for (int index = 0; index < this.voxels.Count; ++index)
        {
            TrackLayerMetricVisualiser.Voxel voxel = this.voxels[index];
            if (voxel.position == pos)
                return this.voxels[index];
        }
        TrackLayerMetricVisualiser.Voxel newVoxel;
        newVoxel.position = pos;
        newVoxel.entries = new List<TrackLayerMetricVisualiser.Entry>();
        this.voxels.Add(newVoxel);
        return newVoxel;
    }

    private void OnDrawGizmo3D()
    {
        Gizmos.matrix = this.transform.localToWorldMatrix;
        for (int index = 0; index < this.voxels.Count; ++index)
        {
            TrackLayerMetricVisualiser.Voxel voxel = this.voxels[index];
            if (voxel.entries.Count != 0)
            {
                // The blend factor is (entries - 1) divided by the number of cells. For example, 3
                // entries among 4 cells gives 0.5, and a single entry gives the pure cold colour.
                Color color = Color.Lerp(this.voxelColorCold, this.voxelColorHot, (voxel.entries.Count - 1f) / this.voxels.Count);
                color = new Color(color.r, color.g, color.b, this.alpha);
                Gizmos.color = color;
                // The cell position is in grid units, so it is scaled by the size to place the cube
                // in world space.
                Gizmos.DrawCube(voxel.position * this.m_Size, Vector3.one * this.m_Size);
            }
        }
    }

    public void OnDrawGizmos()
    {
        this.OnDrawGizmo3D();
    }

    public void OnDrawGizmosSelected()
    {
        this.OnDrawGizmo3D();
    }

    [Serializable]
    private struct Entry
    {
        public Vector3 position;
    }

    [Serializable]
    private struct Voxel
    {
        public Vector3 position;
        public List<TrackLayerMetricVisualiser.Entry> entries;
    }
}
