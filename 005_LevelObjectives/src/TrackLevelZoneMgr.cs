/*
 * Scene singleton that exposes the zone metadata asset assigned in the inspector.
 */
using UnityEngine;

public class TrackLevelZoneMgr : SingletonMonoBehaviour<TrackLevelZoneMgr>
{
    [SerializeField]
    private TrackLevelZoneMetaData m_Data;

    public TrackLevelZoneMetaData Data => this.m_Data;
}
