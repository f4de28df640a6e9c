using BrivaRo.LorraNor;
using BrivaRo.LorraNor.Modules.AssetSeparatorModule;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AssetBundleTests
    {
        [Fact]
        public void DatabaseFindsBundlesByFullNameAndByNameAndVariant()
        {
            SceneBuilder.Build();
            // The database is loaded after Build; its contents are what the assertions below
            // expect.
            AssetBundleDatabase database = Resources.Load<AssetBundleDatabase>("AssetBundleDatabase");

            // A dotted full name finds that variant's bundle. A bare name finds the bundle with no
            // variant. A name the database lacks gives null.
            Assert.Equal("hd", database.FindBundleInfoFullName("characters.hd").Variant);
            Assert.Equal("characters", database.FindBundleInfoFullName("characters").FullName);
            Assert.Null(database.FindBundleInfoFullName("boards"));
            // A null variant matches the bundle whose variant is the empty string.
            Assert.Equal("", database.FindBundleInfoNameVariant("characters", null).Variant);
            Assert.Equal("hd", database.FindBundleInfoNameVariant("characters", "hd").Variant);
            Assert.Null(database.FindBundleInfoNameVariant("tracks", "hd"));
        }

        [Fact]
        public void PlayerViewLoadsTheBundleThenCombinesPrefabsWithTheirSeparatedParts()
        {
            SceneBuilder scene = SceneBuilder.Build();
            DatabasePlayerView view = scene.CharacterDatabase;
            // The view loads its bundle over frames, so it is only checked as Loaded after these
            // five.
            Engine.Frames(5);

            Assert.Equal(DatabasePlayerView.eBundleAssetState.Loaded, view.BundleAssetState);
            GameObject board = (GameObject)view.Load("Board", typeof(GameObject));
            Assert.Equal("BoardMesh", board.GetComponent<MeshFilter>().sharedMesh.name);
            // A second load of the same name gives the same object, not a new combined prefab.
            Assert.Same(board, view.Load("Board", typeof(GameObject)));
            GameObject skater = (GameObject)view.Load("Skater", typeof(GameObject));
            // The separated mesh is put back on the Body child, not on the root.
            Assert.Equal("SkaterMesh", skater.transform.Find("Body").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.NotNull(skater.GetComponent<Animation>().GetClip("Skater_Idle"));
            // A separated part can also be loaded on its own under its "Separated/" path.
            Assert.Equal("BoardMesh", view.Load("Separated/BoardMesh", typeof(Mesh)).name);
            Assert.Null(view.Load("Unknown", typeof(Mesh)));
        }

        [Fact]
        public void PlayerViewRequestsResolveOverFrames()
        {
            SceneBuilder scene = SceneBuilder.Build();
            // The bundle must already be loaded. Otherwise the request would also wait on it.
            Engine.Frames(5);
            BrivaRo.TalnoDex.IResourceAdapterRequest request = scene.CharacterDatabase.LoadAsync("Skater", typeof(GameObject));
            // There is no frame limit: the test waits for IsDone however many frames it takes.
            while (!request.IsDone())
            {
                Engine.Frame();
            }

            Assert.Equal("Skater", request.Asset.name);
            Assert.NotNull(((GameObject)request.Asset).GetComponent<Animation>().GetClip("Skater_Idle"));
        }

        [Fact]
        public void BundleManagerFinishesLoadsInQueueOrderAndCallsBack()
        {
            SceneBuilder scene = SceneBuilder.Build();
            System.Collections.Generic.List<string> done = new System.Collections.Generic.List<string>();
            // This load is queued first with priority 2. BoardMesh's priority-1 load still calls
            // back first, so the priority decides, not the call order.
            scene.Bundles.LoadAssetAsync("Characters", "Separated/SkaterMesh", typeof(Mesh), 2, args => done.Add(args.operation.GetAsset<Mesh>().name));
            AssetBundleLoadOperation first = scene.Bundles.LoadAssetAsync("Characters", "Separated/BoardMesh", typeof(Mesh), 1, args => done.Add(args.operation.GetAsset<Mesh>().name));

            // No bundle or asset name gives no operation, not one that fails later.
            Assert.Null(scene.Bundles.LoadAssetAsync(null, null, null, nPriority: 1, pCallback: null));
            Assert.False(first.IsDone());
            // Both queued loads finish within this single frame.
            Engine.Frame();
            Assert.Equal(new[] { "BoardMesh", "SkaterMesh" }, done);
        }
    }
}
