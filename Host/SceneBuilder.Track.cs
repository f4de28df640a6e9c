using System;
using System.Collections;
using System.Collections.Generic;
using BrivaRo.PickupManager;
using ResourceMan;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The track: the GameController's theme setup and track controller data, the theme folders'
    /// track pieces, layer matrices, lane items and models (registered here, listed by each
    /// theme's index file), and the scene objects the track files reach, under the root "Track".
    /// </summary>
    public partial class SceneBuilder
    {
        /// <summary>Lanes run along +z, this far apart in x (ControlSettings.m_LaneWidth).</summary>
        private const float kTrackLaneWidth = 2f;

        /// <summary>
        /// Unity layer indices, each in 0–31. Collision prefabs use the dedicated layers, while
        /// plain models and layers use 0.
        /// </summary>
        private const int kTrackLayerZones = 8;
        private const int kTrackLayerTrack = 10;
        private const int kTrackLayerObstacle = 11;
        private const int kTrackLayerCollectable = 12;
        private const int kTrackLayerRespawn = 17;

        public GameObject TrackRoot { get; private set; }
        public TrackControllerData TrackData { get; private set; }
        public TrackOptimiser TrackOptimiser { get; private set; }
        public TrackParticleMgr TrackParticles { get; private set; }

        partial void BuildTrack()
        {
            // The lengths 60 and 90 must equal the int lengths given to TrackLayerPrefab and
            // TrackPieceLayers for the same piece, and the pieces must exist before the lane items
            // that reference them.
            StaticTrackRef street = TrackPiece("Street", 60f);
            StaticTrackRef streetLong = TrackPiece("StreetLong", 90f);
            TrackModels();
            TrackLaneItems(street, streetLong);
            TrackMatrices();
            TrackBuilderData();

            // Loaded only after TrackBuilderData registers the builder data this controller data
            // points at.
            TrackData = Resources.Load<TrackControllerData>("Tracks/TrackControllerData");
            // City's context lists both Base and City.
            Set(Game, "themeData", new ThemeData[] { TrackTheme("Base", "Base"), TrackTheme("City", "Base", "City") });
            // 1 is City's position in the themeData array above.
            Set(Game, "activeThemeDataId", 1);
            Set(Game, "m_ThemesInBuild", new string[] { "Base", "City" });
            Set(Game, "m_TrackControllerData", TrackData);

            TrackRoot = Root("Track");
            TrackOptimiser = Child(TrackRoot, "TrackOptimiser", typeof(TrackOptimiser)).GetComponent<TrackOptimiser>();
            // The enable and disable caps are identical: 32 pickup paths and 64 track objects. The
            // type names must match those classes' names.
            Set(TrackOptimiser, "m_Serialized_EnableLimit", TrackLimits("PickupPathData", 32, "TrackObjectData", 64));
            Set(TrackOptimiser, "m_Serialized_DisableLimit", TrackLimits("PickupPathData", 32, "TrackObjectData", 64));

            TrackParticles = Child(TrackRoot, "TrackParticleMgr", typeof(TrackParticleMgr)).GetComponent<TrackParticleMgr>();
            Set(TrackParticles, "pfxListData", new List<TrackParticleMgr.PfxData> { TrackParticle("InvincibleHit", 2), TrackParticle("Water", 1) });

            TrackLevelZoneMgr zones = Child(TrackRoot, "TrackLevelZoneMgr", typeof(TrackLevelZoneMgr)).GetComponent<TrackLevelZoneMgr>();
            Set(zones, "m_Data", Resources.Load<TrackLevelZoneMetaData>("Tracks/TrackLevelZoneMetaData"));

            Child(TrackRoot, "CameraTrackObjectMgr", typeof(CameraTrackObjectMgr));
            Child(TrackRoot, "HiddenObjectController", typeof(HiddenObjectController));
            Child(TrackRoot, "FollowManager", typeof(FollowManager));

            GameObject star = Child(TrackRoot, "StarChaseController", typeof(SphereCollider), typeof(StarChaseController));
            star.GetComponent<SphereCollider>().isTrigger = true;
            // A 1.5 m trigger sphere.
            star.GetComponent<SphereCollider>().radius = 1.5f;
            GameObject starModel = Child(star, "Star", typeof(MeshFilter), typeof(MeshRenderer));
            starModel.GetComponent<MeshFilter>().sharedMesh = TrackMesh("Star");
        }

        private static ThemeData TrackTheme(string identifier, params string[] themes)
        {
            ThemeData theme = new ThemeData();
            theme.identifier = identifier;
            theme.transitionEffectsPrefix = identifier;
            theme.themeContext = new Context(themes);
            return theme;
        }

        /// <summary>
        /// A straight piece along +z: its reference (an alignment spline and three lane splines,
        /// one input and one output) and the StaticTrack prefab "Base/Tracks/name" that plays it.
        /// </summary>
        private static StaticTrackRef TrackPiece(string name, float length)
        {
            GameObject refObject = new GameObject(name + "Ref");
            Engine.MarkPrefab(refObject);
            StaticTrackRef reference = refObject.AddComponent<StaticTrackRef>();
            TrackRefSpline alignment = TrackSpline(reference, reference.alignmentSplineGroup, "alignment_0", 0f, length);
            List<TrackRefSpline> lanes = new List<TrackRefSpline>();
            for (int i = 0; i < 3; i++)
            {
                // With i = 0, 1, 2 the lanes sit at x -2, 0 and 2, centred on the alignment spline
                // at x 0. Lane items find them by the names lane_0..lane_2.
                lanes.Add(TrackSpline(reference, reference.laneSplineGroup, "lane_" + i, (i - 1) * kTrackLaneWidth, length));
            }
            // Both connection points must exist before inputs[0] and outputs[0] are indexed below.
            reference.AddConnectionPoint(TrackConnectionDirection.Input);
            reference.AddConnectionPoint(TrackConnectionDirection.Output);
            // Control point 0 (z 0) is the input end and control point 1 (z length) the output
            // end, because TrackSpline adds exactly those two points.
            reference.inputs[0].alignmentSplineCP = alignment.ControlPoints[0];
            reference.outputs[0].alignmentSplineCP = alignment.ControlPoints[1];
            foreach (TrackRefSpline lane in lanes)
            {
                // Lane control points are added in lane order 0..2 at both ends.
                reference.inputs[0].laneCPs.Add(lane.ControlPoints[0]);
                reference.outputs[0].laneCPs.Add(lane.ControlPoints[1]);
            }

            GameObject trackObject = new GameObject(name);
            Engine.MarkPrefab(trackObject);
            StaticTrack track = trackObject.AddComponent<StaticTrack>();
            track.categories = TrackCategory.Random;
            track.decorationlevel = DecorationLevel.Beautiful;
            track.SetReference(reference);
            // Registered under the Base theme; the track set and matrices refer to it as
            // "Tracks/<name>.prefab".
            Resources.Register("Base/Tracks/" + name, trackObject);
            return reference;
        }

        private static TrackRefSpline TrackSpline(TrackRefBase owner, Transform group, string name, float x, float length)
        {
            TrackRefSpline spline = TrackRefSpline.Create();
            spline.name = name;
            spline.owner = owner;
            // false keeps the spline's local transform, so its points are in the reference's
            // space.
            spline.transform.SetParent(group, false);
            spline.Add(new Vector3(x, 0f, 0f), new Vector3(x, 0f, length));
            return spline;
        }

        /// <summary>
        /// The models the track objects take from the asset pools: pickups, a hidden object, a
        /// barrier, a lamp, a piece of road with its floor, the City theme's own barrier and the
        /// slow-motion jump tutorial's trigger.
        /// </summary>
        private static void TrackModels()
        {
            GameObject spark = TrackPrefab("Base/Models/SparkPickup", kTrackLayerCollectable);
            CoinPickup coin = spark.AddComponent<CoinPickup>();
            Set(coin, "m_ModelType", Resources.Load<FFPickupDefinition>("ThemeData_Client/Data/Pickups/Sparks_PickupDef"));
            spark.AddComponent<SphereCollider>().isTrigger = true;
            coin.coinModel = TrackModelChild(spark, "Coin", "Spark");
            // coinTransform must be the transform of coinModel.
            coin.coinTransform = coin.coinModel.transform;
            coin.glowRenderer = TrackModelChild(spark, "Glow", "SparkGlow").GetComponent<MeshRenderer>();

            GameObject time = TrackPrefab("Base/Models/TimeExtendPickup", kTrackLayerCollectable);
            Set(time.AddComponent<PickupBase>(), "m_ModelType", Resources.Load<FFPickupDefinition>("ThemeData_Client/Data/Pickups/TimeExtend_PickupDef"));
            time.AddComponent<SphereCollider>().isTrigger = true;
            TrackModelChild(time, "Clock", "TimeExtend");

            GameObject hidden = TrackPrefab("Base/Models/HiddenObject", kTrackLayerCollectable);
            hidden.AddComponent<TrackObjectModel>();
            hidden.AddComponent<HiddenObjectPlaceholder>();
            hidden.AddComponent<SphereCollider>().isTrigger = true;
            TrackModelChild(hidden, "Mesh", "Bottlecap");

            TrackModelChild(TrackPrefab("Base/Models/Barrier", 0).AddComponent<TrackObjectModel>().gameObject, "Mesh", "Barrier");
            TrackModelChild(TrackPrefab("City/Models/Barrier", 0).AddComponent<TrackObjectModel>().gameObject, "Mesh", "Cone");
            GameObject barrier = TrackPrefab("Base/Models/Barrier_Collision", kTrackLayerObstacle);
            barrier.AddComponent<TrackObjectCollision>().metricDeathName = "Barrier";
            // 1.8 m wide, just under a 2 m lane. It is 1 m high and centred at y 0.5, so it rests
            // on y 0.
            TrackBox(barrier, new Vector3(1.8f, 1f, 0.5f), new Vector3(0f, 0.5f, 0f));

            TrackModelChild(TrackPrefab("Base/Models/Rail", 0).AddComponent<TrackObjectModel>().gameObject, "Mesh", "Rail");
            GameObject rail = TrackPrefab("Base/Models/Rail_Collision", kTrackLayerTrack);
            rail.tag = jf.axu(375661723);
            rail.AddComponent<TrackObjectCollision>().metricDeathName = "Rail";
            // 20 m long and centred at z 10, so the rail runs from its placement point to 20 m
            // ahead of it.
            TrackBox(rail, new Vector3(0.3f, 0.6f, 20f), new Vector3(0f, 0.3f, 10f));

            TrackModelChild(TrackPrefab("Base/Models/Lamp", 0).AddComponent<TrackObjectModel>().gameObject, "Mesh", "Lamp");
            TrackModelChild(TrackPrefab("Base/Models/Road", 0).AddComponent<TrackObjectModel>().gameObject, "Mesh", "Road");
            GameObject road = TrackPrefab("Base/Models/Road_Collision", kTrackLayerTrack);
            road.AddComponent<TrackObjectCollision>().metricDeathName = "Road";
            // 3 lanes of 2 m plus 1 m on each side gives 8 m wide. The box is 1 m high and centred
            // at y -0.5, so its top lies at y 0. It is 30 m long, matching the road spacing in
            // TrackPieceLayers.
            TrackBox(road, new Vector3(3f * kTrackLaneWidth + 2f, 1f, 30f), new Vector3(0f, -0.5f, 0f));

            // The in-run slow-motion jump tutorial: a trigger box 6 m long (the player must still be
            // in it while time eases down and waits for the tap), on the zone layer the player does
            // not cast against.
            GameObject tutorial = TrackPrefab("Base/Models/TutorialJumpTrigger", kTrackLayerZones);
            tutorial.AddComponent<TrackObjectModel>();
            // One lane wide and 3 m high. Centred at y 1.5 and z 3, it spans 0–3 m up and 0–6 m
            // ahead.
            TrackBox(tutorial, new Vector3(kTrackLaneWidth, 3f, 6f), new Vector3(0f, 1.5f, 3f));
            // Must follow TrackBox, which adds the collider.
            tutorial.GetComponent<BoxCollider>().isTrigger = true;
            TutorialSlowdownTrigger trigger = tutorial.AddComponent<TutorialSlowdownTrigger>();
            Set(trigger, "m_Requirement", TutorialSlowdownTrigger.eRequirement.JumpRelease);
            Set(trigger, "m_InitialPanelToDisplay", "TutorialJump");
            Set(trigger, "m_HidePanelOnComplete", true);
            Set(trigger, "m_SuccessPanelToDisplay", "TutorialSuccess");
            Set(trigger, "m_TutorialStageCompleteAudio", new FFPooledAudio.FFSoundMarker());
        }

        private static GameObject TrackPrefab(string path, int layer)
        {
            // The object is named after the last path segment, e.g. "Base/Models/SparkPickup"
            // gives "SparkPickup"; a path without '/' is used whole.
            GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            Engine.MarkPrefab(go);
            go.layer = layer;
            // Lane items refer to these as "Models/<name>.prefab", without the theme folder.
            Resources.Register(path, go);
            return go;
        }

        private static GameObject TrackModelChild(GameObject parent, string name, string mesh)
        {
            GameObject go = Child(parent, name, typeof(MeshFilter), typeof(MeshRenderer));
            // Mesh children share their parent's layer, so a pickup's meshes stay on the
            // collectable layer.
            go.layer = parent.layer;
            go.GetComponent<MeshFilter>().sharedMesh = TrackMesh(mesh);
            return go;
        }

        private static void TrackBox(GameObject go, Vector3 size, Vector3 center)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
        }

        private static Mesh TrackMesh(string name)
        {
            // Only a named, empty mesh; it has no vertices.
            Mesh mesh = new Mesh();
            mesh.name = name;
            return mesh;
        }

        /// <summary>
        /// The lane items (each a layer of track objects for one piece: start, pickups, triggers,
        /// obstacles) and the other layers of each piece, in theme Base.
        /// </summary>
        private static void TrackLaneItems(StaticTrackRef street, StaticTrackRef streetLong)
        {
            GameObject start = TrackLayerPrefab("Base/LaneItems/Start.laneitem", street, 60);
            TrackStart(start, "lane_1", 4f);
            TrackRespawn(start, 2f);
            TrackPickups(start, "lane_1", 20f, "Models/SparkPickup.prefab", 30f, 5f);
            TrackObstacle(start, "lane_1", 30f, "Models/Rail.prefab", "Models/Rail_Collision.prefab");
            TrackIntroCamera(start, "FreeRunIntro", 25f);

            GameObject sparks = TrackLayerPrefab("Base/LaneItems/Sparks.laneitem", street, 60);
            TrackRespawn(sparks, 2f);
            TrackPickups(sparks, "lane_0", 8f, "Models/SparkPickup.prefab", 20f, 4f);
            TrackPickups(sparks, "lane_2", 34f, "Models/SparkPickup.prefab", 20f, 4f);
            TrackObstacle(sparks, "lane_1", 20f, "Models/TutorialJumpTrigger.prefab", null);
            TrackPickups(sparks, "lane_1", 45f, "Models/TimeExtendPickup.prefab", 1f, 4f);
            TrackObstacle(sparks, "lane_2", 55f, "Models/HiddenObject.prefab", null);

            GameObject barriers = TrackLayerPrefab("Base/LaneItems/Barriers.laneitem", street, 60);
            TrackRespawn(barriers, 2f);
            TrackZone(barriers, "Street", 30f, 60f);
            TrackPickups(barriers, "lane_1", 10f, "Models/SparkPickup.prefab", 40f, 5f);
            TrackObstacle(barriers, "lane_0", 20f, "Models/Barrier.prefab", "Models/Barrier_Collision.prefab");
            TrackObstacle(barriers, "lane_2", 40f, "Models/Barrier.prefab", "Models/Barrier_Collision.prefab");
            TrackObstacle(barriers, "lane_0", 52f, "Models/HiddenObject.prefab", null);
            TrackObstacle(barriers, "lane_1", 15f, "Models/Rail.prefab", "Models/Rail_Collision.prefab");

            GameObject longRun = TrackLayerPrefab("Base/LaneItems/LongRun.laneitem", streetLong, 90);
            TrackRespawn(longRun, 2f);
            TrackRespawn(longRun, 50f);
            TrackZone(longRun, "Plaza", 45f, 90f);
            TrackPickups(longRun, "lane_0", 10f, "Models/SparkPickup.prefab", 15f, 5f);
            TrackPickups(longRun, "lane_2", 40f, "Models/SparkPickup.prefab", 40f, 5f);
            TrackObstacle(longRun, "lane_1", 30f, "Models/Barrier.prefab", "Models/Barrier_Collision.prefab");
            TrackObstacle(longRun, "lane_0", 60f, "Models/Barrier.prefab", "Models/Barrier_Collision.prefab");
            TrackObstacle(longRun, "lane_1", 80f, "Models/HiddenObject.prefab", null);

            TrackPieceLayers(street, "Street", 60);
            TrackPieceLayers(streetLong, "StreetLong", 90);
        }

        /// <summary>
        /// The layers every piece carries besides its lane item: the road (a 30 m model with its
        /// floor), lamps beside it every 20 m, and a boost layer, which holds nothing here.
        /// </summary>
        private static void TrackPieceLayers(StaticTrackRef reference, string name, int length)
        {
            GameObject road = TrackLayerPrefab("Base/BaseMeshes/" + name, reference, length);
            // Roads go at z 15, 45 (and 75 on StreetLong). Each road box is 30 m long and centred
            // on its object, so the boxes tile the piece from 0 to its length only when the length
            // is a multiple of 30.
            for (int z = 15; z < length; z += 30)
            {
                TrackObstacle(road, "alignment_0", z, "Models/Road.prefab", "Models/Road_Collision.prefab");
            }
            GameObject lamps = TrackLayerPrefab("Base/Decorations/" + name, reference, length);
            // Lamps go at z 10, 30, 50 (up to 70 on StreetLong). The ±5 m offset (2.5 lane widths)
            // places them outside the 4 m half-width of the road box.
            for (int z = 10; z < length; z += 20)
            {
                TrackObstacle(lamps, "alignment_0", z, "Models/Lamp.prefab", null).splineOffsetPos = new Vector2(-2.5f * kTrackLaneWidth, 0f);
                TrackObstacle(lamps, "alignment_0", z, "Models/Lamp.prefab", null).splineOffsetPos = new Vector2(2.5f * kTrackLaneWidth, 0f);
            }
            TrackLayerPrefab("Base/BoostLayers/" + name, reference, length);
        }

        /// <summary>
        /// A layer for one reference piece, with one configuration for every speed; its track
        /// objects go under its "TrackObjects" child.
        /// </summary>
        private static GameObject TrackLayerPrefab(string path, StaticTrackRef reference, int length)
        {
            GameObject go = TrackPrefab(path, 0);
            GameTrackLayer layer = go.AddComponent<GameTrackLayer>();
            Set(layer, "_refTrack", reference);
            Set(layer, "_trackObjects", Child(go, "TrackObjects").transform);
            layer.dynamicLength = length;
            // The configuration must be added before GetConfiguration(0) is read.
            layer.AddConfiguration("Default");
            layer.GetConfiguration(0).mirrorable = false;
            return go;
        }

        private static T TrackObject<T>(GameObject layer, string name, string spline, float distance) where T : TrackObjectData
        {
            // Requires the "TrackObjects" child made by TrackLayerPrefab; without it Find returns
            // null and this throws.
            GameObject go = Child(layer.transform.Find("TrackObjects").gameObject, name);
            // Pieces are straight along +z from z 0, so the spline distance and the local z
            // coincide.
            go.transform.localPosition = new Vector3(0f, 0f, distance);
            T data = go.AddComponent<T>();
            data.splineName = spline;
            data.layerSplineDist = distance;
            return data;
        }

        private static void TrackPickups(GameObject layer, string lane, float distance, string model, float zoneLength, float spacing)
        {
            PickupPathData path = TrackObject<PickupPathData>(layer, "PickupPath", lane, distance);
            path.modelPrefabPath = model;
            path.zoneLength = zoneLength;
            path.spacing = spacing;
        }

        private static TrackObjectData TrackObstacle(GameObject layer, string spline, float distance, string model, string collision)
        {
            TrackObjectData data = TrackObject<TrackObjectData>(layer, ResMan.PrettyAssetName(model), spline, distance);
            data.modelPrefabPath = model;
            data.collisionPrefabPath = collision;
            return data;
        }

        private static void TrackStart(GameObject layer, string lane, float distance)
        {
            TrackObject<StartObjectData>(layer, "Start", lane, distance).ForwardsDirection = true;
        }

        private static void TrackIntroCamera(GameObject layer, string identifier, float distance)
        {
            CameraTrackObjectData data = TrackObject<CameraTrackObjectData>(layer, identifier, "alignment_0", distance);
            data.CameraIdentifier = identifier;
            // One lane width to the side and 3 m up.
            data.splineOffsetPos = new Vector2(kTrackLaneWidth, 3f);
        }

        private static void TrackRespawn(GameObject layer, float distance)
        {
            RespawnTriggerData data = TrackObject<RespawnTriggerData>(layer, "Respawn", "alignment_0", distance);
            data.layer = kTrackLayerRespawn;
            // "Untagged" is Unity's built-in default tag.
            data.triggerTag = "Untagged";
            data.triggerName = "Respawn";
            // Raises the trigger by half its default height so its bottom rests at y 0.
            data.splineOffsetPos = new Vector2(0f, 0.5f * data.size.y);
        }

        /// <summary>A "Zone" trigger over the piece, named for its TrackLevelZoneMetaData entry.</summary>
        private static void TrackZone(GameObject layer, string zone, float distance, float length)
        {
            TriggerObjectData data = TrackObject<TriggerObjectData>(layer, "Zone", "alignment_0", distance);
            data.layer = kTrackLayerZones;
            data.triggerTag = "Zone";
            data.triggerName = zone;
            // The same 8 m width as the road box. Offsetting it 5 m up lifts the 10 m height onto
            // the ground.
            data.size = new Vector3(3f * kTrackLaneWidth + 2f, 10f, length);
            data.splineOffsetPos = new Vector2(0f, 5f);
        }

        /// <summary>
        /// The four layer matrices the builder data names, each enabling its layers by track set.
        /// </summary>
        private static void TrackMatrices()
        {
            TrackMatrix("LaneItems",
                "LaneItems/Start.laneitem.prefab", true, false,
                "LaneItems/Sparks.laneitem.prefab", true, false,
                "LaneItems/Barriers.laneitem.prefab", true, false,
                "LaneItems/LongRun.laneitem.prefab", false, true);
            TrackMatrix("BaseMeshes",
                "BaseMeshes/Street.prefab", true, false,
                "BaseMeshes/StreetLong.prefab", false, true);
            TrackMatrix("Boost",
                "BoostLayers/Street.prefab", true, false,
                "BoostLayers/StreetLong.prefab", false, true);
            TrackMatrix("Decorations",
                "Decorations/Street.prefab", true, false,
                "Decorations/StreetLong.prefab", false, true);
        }

        /// <summary>Layers as (path, enabled for Street, enabled for StreetLong) triples.</summary>
        private static void TrackMatrix(string name, params object[] layers)
        {
            TrackLayerMatrixData data = TrackPrefab("Base/LayerMatrices/" + name + ".layermatrix", 0).AddComponent<TrackLayerMatrixData>();
            TrackLayerMatrixData.TrackSetEntry street = new TrackLayerMatrixData.TrackSetEntry();
            street.name = "Street";
            street.tracks.Add("Tracks/Street.prefab");
            TrackLayerMatrixData.TrackSetEntry streetLong = new TrackLayerMatrixData.TrackSetEntry();
            streetLong.name = "StreetLong";
            streetLong.tracks.Add("Tracks/StreetLong.prefab");
            data.AddTrackSet(street);
            data.AddTrackSet(streetLong);
            // Arguments must come in triples; any other count or order fails on the index or on
            // the casts.
            for (int i = 0; i < layers.Length; i += 3)
            {
                data.AddLayer((string)layers[i]);
                // enabled[0] is Street and enabled[1] is StreetLong, following the order of the
                // AddTrackSet calls above; each new layer is expected to land at index i / 3.
                data.layers[i / 3].enabled[0] = (bool)layers[i + 1];
                data.layers[i / 3].enabled[1] = (bool)layers[i + 2];
            }
        }

        /// <summary>
        /// The builder data the controller data points at: the track set (pieces and how many of
        /// each the pools hold) and the four matrix paths.
        /// </summary>
        private static void TrackBuilderData()
        {
            GameObject go = new GameObject("TrackBuilderData");
            Engine.MarkPrefab(go);
            TrackSet set = go.AddComponent<TrackSet>();
            set.entries = new List<TrackPrefabInfo>();
            // Pool sizes: 4 Street and 2 StreetLong instances.
            set.entries.Add(new TrackPrefabInfo { trackPrefabPath = "Tracks/Street.prefab", instances = 4 });
            set.entries.Add(new TrackPrefabInfo { trackPrefabPath = "Tracks/StreetLong.prefab", instances = 2 });
            TrackBuilderData data = go.AddComponent<TrackBuilderData>();
            data.trackSet = set;
            data.laneitemMatrixPath = "LayerMatrices/LaneItems.layermatrix.prefab";
            data.boostLayerMatrixPath = "LayerMatrices/Boost.layermatrix.prefab";
            data.baseMeshMatrixPath = "LayerMatrices/BaseMeshes.layermatrix.prefab";
            data.decorationMatrixPath = "LayerMatrices/Decorations.layermatrix.prefab";
            // Registered without a theme folder, unlike the models and layers.
            Resources.Register("Tracks/TrackBuilderData", go);
        }

        /// <summary>
        /// TrackOptimiser's per-frame caps as it serializes them: (type name, count) pairs.
        /// </summary>
        private static IList TrackLimits(params object[] pairs)
        {
            // TypeCount is a non-public nested type of TrackOptimiser, reached by name; if it is
            // renamed, GetNestedType returns null and MakeGenericType throws.
            Type typeCount = typeof(TrackOptimiser).GetNestedType("TypeCount", System.Reflection.BindingFlags.NonPublic);
            // The list is built as List<TypeCount> so it matches the serialized field's element
            // type exactly.
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(typeCount));
            // Pairs must alternate type name and count; an odd number of arguments indexes past
            // the end.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                // Passing true allows TypeCount's non-public parameterless constructor.
                object entry = Activator.CreateInstance(typeCount, true);
                Set(entry, "TypeName", pairs[i]);
                Set(entry, "Count", pairs[i + 1]);
                list.Add(entry);
            }
            return list;
        }

        /// <summary>A pooled effect, its prefab registered under Tracks/Particles/name.</summary>
        private static TrackParticleMgr.PfxData TrackParticle(string name, int instances)
        {
            GameObject go = TrackPrefab("Tracks/Particles/" + name, 0);
            ParticleSystem system = go.AddComponent<ParticleSystem>();
            // Keeps instances from playing as soon as they are created.
            system.playOnAwake = false;
            TrackParticleMgr.PfxData data = new TrackParticleMgr.PfxData();
            data.name = name;
            data.system = system;
            data.poolInstances = instances;
            return data;
        }
    }
}
