using System.Collections.Generic;
using BrivaRo.DesignPatterns.ServiceLocators;
using BrivaRo.LorraNor;
using BrivaRo.PickupManager;
using Host;
using LevelObjectives;
using ResourceMan;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StudioFrameworkTests
    {
        /// <summary>
        /// The game's PickupManager needs GameController, User and PlayerController running; this
        /// one keeps every pickup at its first level.
        /// </summary>
        private class Pickups : FFPickupManager
        {
            /// <summary>
            /// Replaces the manager's pickups with the one definition given.
            /// </summary>
            public void Use(FFPickupDefinition definition)
            {
                _pickups = new[] { new FFPickupData { DataReference = definition } };
            }

            /// <summary>
            /// Level 0 picks the first entry of m_UpgradeLevels.
            /// </summary>
            protected override int GetUpgradeLevelFromStorage(FFPickupData pickup)
            {
                return 0;
            }
        }

        [Fact]
        public void ServiceLocatorFindsTheSceneServiceAndLooksAgainOnceItIsDestroyed()
        {
            SceneBuilder.Build();
            LevelObjectiveMgr first = Object.FindObjectOfType<LevelObjectiveMgr>();

            Assert.NotNull(first);
            Assert.Same(first, ServiceLocator.Instance.GetService<LevelObjectiveMgr>());
            // The second manager exists before the first goes. Unity's Destroy takes effect at the
            // end of the frame, hence the Frame calls.
            LevelObjectiveMgr second = new GameObject("Objectives").AddComponent<LevelObjectiveMgr>();
            Object.Destroy(first.gameObject);
            Engine.Frame();
            Assert.Same(second, ServiceLocator.Instance.GetService<LevelObjectiveMgr>());
            Object.Destroy(second.gameObject);
            Engine.Frame();
            Assert.Null(ServiceLocator.Instance.GetService<LevelObjectiveMgr>());
        }

        [Fact]
        public void ContextTakesEachFileFromTheLastThemeWhoseIndexListsIt()
        {
            SceneBuilder.Build();
            // Indexes list paths with ".txt", while the assets are registered without it. Night's
            // index lists only Beach, so its Park asset is never used.
            Resources.Register("Day/index", new TextAsset("Levels/Beach.txt\nLevels/Park.txt\n"));
            Resources.Register("Day/Levels/Beach", new TextAsset("day beach"));
            Resources.Register("Day/Levels/Park", new TextAsset("day park"));
            Resources.Register("Night/index", new TextAsset("Levels/Beach.txt"));
            Resources.Register("Night/Levels/Beach", new TextAsset("night beach"));
            Resources.Register("Night/Levels/Park", new TextAsset("unlisted park"));
            ResMan resMan = new ResMan(false);
            Context context = new Context(new[] { "Day", "Night" });

            // Nothing is found until the theme indexes are loaded.
            Assert.Null(resMan.LoadObjectWithContext<TextAsset>(context, "Levels/Beach.txt"));
            resMan.LoadThemeIndex("Day");
            resMan.LoadThemeIndex("Night");
            Assert.True(resMan.IsThemeLoaded("Night"));
            // With Day then Night, the later Night wins for Beach. Park is listed only by Day.
            Assert.Equal("night beach", resMan.LoadObjectWithContext<TextAsset>(context, "Levels/Beach.txt").text);
            Assert.Equal("day park", resMan.LoadObjectWithContext<TextAsset>(context, "Levels/Park.txt").text);
            // Reversing the context order makes Day the last theme to list Beach.
            Assert.Equal("day beach", resMan.LoadObjectWithContext<TextAsset>(new Context(new[] { "Night", "Day" }), "Levels/Beach.txt").text);
            // HasFile matches a lowercase path without the extension.
            Assert.True(resMan.HasFile("Night", "levels/beach"));
            Assert.False(resMan.HasFile("Night", "Levels/Park.txt"));
            Assert.Null(resMan.LoadObjectWithContext<TextAsset>(context, "Levels/Moon.txt"));
        }

        [Fact]
        public void ActivePickupRunsDownWithGameTimeHoldsWhilePausedThenEnds()
        {
            SceneBuilder.Build();
            Engine.Frame();
            SparksPickup definition = ScriptableObject.CreateInstance<SparksPickup>();
            // A duration of 2 s at upgrade level 0.
            JsonUtility.FromJsonOverwrite("{\"m_UpgradeLevels\":[{\"m_Duration\":2}]}", definition);
            Pickups manager = new GameObject("PickupManager").AddComponent<Pickups>();
            manager.Use(definition);
            List<string> heard = new List<string>();
            manager.OnPickupStateChanged += (pickup, active) => heard.Add(active ? "on" : "off");
            manager.PickupComplete += pickup => heard.Add("complete");
            FFActivePickup sparks = manager.OnPickup(null, typeof(SparksPickup), true);
            Time.timeScale = 0.5f;
            Engine.Run(1f);

            // At time scale 0.5, one second takes 0.5 s off the 2 s, leaving 1.5.
            Assert.Equal(1.5f, sparks.TimeLeft, 2);
            manager.PausePickup(typeof(SparksPickup), true);
            Engine.Run(1f);
            // While paused, a second of play takes nothing off.
            Assert.Equal(1.5f, sparks.TimeLeft, 2);
            manager.PausePickup(typeof(SparksPickup), false);
            Time.timeScale = 1f;
            // After 1.4 s at full speed, 0.1 s is left, and the next 0.2 s ends the pickup.
            Engine.Run(1.4f);
            Assert.True(manager.HasActivePickup(typeof(SparksPickup)));
            Engine.Run(0.2f);
            Assert.False(manager.HasActivePickup(typeof(SparksPickup)));
            // Ending reports "off" before "complete".
            Assert.Equal(new[] { "on", "off", "complete" }, heard);
        }

        [Fact]
        public void BundleManagerLoadsEveryAssetOfATypeAndReportsTheBundleLoaded()
        {
            SceneBuilder.Build();
            AssetBundleManager bundles = AssetBundleManager.Instance;
            AssetBundleLoadedArgs done = null;
            // The int is the queue number, as CancelAllInQueue uses it. The callback runs once the
            // load finishes.
            AssetBundleLoadAllAssetsOperationFull load = bundles.LoadAllAssetsAsync("Characters", typeof(Mesh), 0, args => done = args);
            Engine.Frame();

            Assert.True(done.IsSuccess);
            // Assets come back in name order.
            Assert.Equal(new[] { "BoardMesh", "SkaterMesh" }, System.Array.ConvertAll(load.GetAssets<Mesh>(), mesh => mesh.name));
            Assert.Equal(AssetBundleManager.LoadedState.Loaded, bundles.GetLoadedState("Characters"));
        }

        [Fact]
        public void MissingBundleCallsBackWithAnErrorAndStaysUnloaded()
        {
            SceneBuilder.Build();
            AssetBundleManager bundles = AssetBundleManager.Instance;
            AssetBundleLoadedArgs done = null;

            Assert.Equal(AssetBundleManager.LoadedState.Unloaded, bundles.GetLoadedState("Boards"));
            bundles.LoadAssetAsync("Boards", "Board", typeof(GameObject), 0, args => done = args);
            // A request marks the bundle as Loading at once, before any frame runs.
            Assert.Equal(AssetBundleManager.LoadedState.Loading, bundles.GetLoadedState("Boards"));
            Engine.Frame();
            // A failed load still counts as loaded and calls back, with the error set on both the
            // args and the manager.
            Assert.True(done.IsLoaded);
            Assert.False(done.IsSuccess);
            Assert.NotNull(done.Error);
            Assert.NotNull(bundles.GetDownloadError("Boards"));
            Assert.Equal(AssetBundleManager.LoadedState.Unloaded, bundles.GetLoadedState("Boards"));
        }

        [Fact]
        public void CancelledQueueNeverCallsBack()
        {
            SceneBuilder.Build();
            AssetBundleManager bundles = AssetBundleManager.Instance;
            List<string> done = new List<string>();
            // The two loads go in queues 7 and 8. Cancelling 7 must leave queue 8 running.
            AssetBundleLoadOperation cancelled = bundles.LoadAssetAsync("Characters", "Separated/BoardMesh", typeof(Mesh), 7, args => done.Add("board"));
            bundles.LoadAssetAsync("Characters", "Separated/SkaterMesh", typeof(Mesh), 8, args => done.Add("skater"));

            bundles.CancelAllInQueue(7);
            Engine.Frames(2);
            Assert.Equal(new[] { "skater" }, done);
            Assert.False(cancelled.IsDone());
        }
    }
}
