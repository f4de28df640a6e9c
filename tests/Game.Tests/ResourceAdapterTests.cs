using System;
using BrivaRo.TalnoDex;
using FFAudio;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResourceAdapterTests
    {
        [Fact]
        public void DefaultAdapterLoadsTheGameDataAtOnceAndInTheBackground()
        {
            SceneBuilder.Build();
            IResourceAdapter adapter = new DefaultResourcesAdapter();

            Assert.Equal("UISounds", adapter.Load("Audio/UISounds", typeof(FFSoundCollection)).name);
            // The same path asked for as another type gives null, not the sound collection.
            Assert.Null(adapter.Load("Audio/UISounds", typeof(GameObject)));

            IResourceAdapterRequest request = adapter.LoadAsync("Audio/GameSounds", typeof(FFSoundCollection));
            // An async load is not done until a frame has run.
            Assert.False(request.IsDone());
            Engine.Frame();
            Assert.True(request.IsDone());
            Assert.Equal(1f, request.Progress());
            Assert.True(((FFSoundCollection)request.Asset).ContainsSound("Coin"));
        }

        [Fact]
        public void CustomRootPrefixesEveryPath()
        {
            SceneBuilder.Build();
            IResourceAdapter adapter = new ResourceAdapterCustomRoot("Characters");

            // "Board" resolves under the "Characters" root. The root gains a trailing slash, as
            // the "Audio" case shows, and an empty root stays empty.
            Assert.Equal("Board", adapter.Load("Board", typeof(GameObject)).name);
            IResourceAdapterRequest request = adapter.LoadAsync("AssetSeparatorDatabase", typeof(ScriptableObject));
            Engine.Frame();
            Assert.NotNull(request.Asset);
            Assert.Equal("Audio/", new ResourceAdapterCustomRoot("Audio").CustomRoot);
            Assert.Equal("", new ResourceAdapterCustomRoot("").CustomRoot);
        }

        [Fact]
        public void CustomRootRejectsBackslashesAndLeadingSlashes()
        {
            // Assert.Throws needs the exact Exception type, so throwing a subclass would fail
            // these checks.
            Assert.Throws<Exception>(() => new ResourceAdapterCustomRoot("Characters\\Board"));
            Assert.Throws<Exception>(() => new ResourceAdapterCustomRoot("/Characters"));
        }

        [Fact]
        public void InstantRequestIsDoneWithItsAsset()
        {
            TextAsset text = new TextAsset("x");
            IResourceAdapterRequest request = new InstantResourceRequest(text);

            Assert.True(request.IsDone());
            Assert.Equal(1f, request.Progress());
            Assert.Same(text, request.Asset);
        }

        [Fact]
        public void EditorAdaptersAreRefusedInThePlayer()
        {
            // In the player no editor adapter is made, so null comes back.
            Assert.Null(EditorAdaptersInterface.CreateAssetDtabaseAdapter());
        }
    }
}
