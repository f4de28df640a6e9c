using System.Collections.Generic;
using BrivaRo.Metrics;
using Core = BrivaRo.Metrics.MetricsManager;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MetricsTests
    {
        /// <summary>
        /// Records pause and event calls as text so the tests can check their order. The other
        /// overrides do nothing.
        /// </summary>
        private class RecordingModule : MetricsModule
        {
            public readonly List<string> Events = new List<string>();
            public override void Init(Dictionary<string, object> lInitParams = null) { }
            public override void ApplicationPaused(bool lPausedState) { Events.Add("paused " + lPausedState); }
            public override void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams) { Events.Add(lCategory + ":" + lName); }
            public override void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature) { }
            public override void Dispose() { }
        }

        [Fact]
        public void EventsReachEachModuleWhoseFilterTakesTheCategory()
        {
            SceneBuilder.Build();
            Core.Init(Core.LoggingMode.Verbose);
            RecordingModule all = new RecordingModule();
            // This module takes both categories and the second takes only IAP. An event in any
            // other category reaches neither.
            all.SetCategoryFilter(new List<string> { "Game", "IAP" });
            RecordingModule iap = new RecordingModule();
            iap.SetCategoryFilter(new List<string> { "IAP" });
            Core.AddModule(all);
            Core.AddModule(iap);

            Core.LogEvent("Game", "run_started", null);
            Core.LogEvent("IAP", "bought", new Dictionary<string, object>());
            // "Other" is in no filter, so neither list grows.
            Core.LogEvent("Other", "ignored", null);

            Assert.Equal(new[] { "Game:run_started", "IAP:bought" }, all.Events);
            Assert.Equal(new[] { "IAP:bought" }, iap.Events);
        }

        [Fact]
        public void ApplicationPauseReachesTheModules()
        {
            SceneBuilder.Build();
            Core.Init(Core.LoggingMode.Silent);
            RecordingModule module = new RecordingModule();
            Core.AddModule(module);
            Engine.Frame();

            Engine.Background(5f);

            // One background spell gives a pause then a resume, in that order.
            Assert.Equal(new[] { "paused True", "paused False" }, module.Events);
        }

        [Fact]
        public void LogModeDecidesWhatIsPrinted()
        {
            SceneBuilder.Build();
            List<string> printed = new List<string>();
            Application.LogCallback record = (text, trace, type) => printed.Add(type + " " + text);
            Application.logMessageReceived += record;
            try
            {
                // Verbose prints logs and errors, ErrorsOnly prints errors alone, and Silent
                // prints nothing. So six calls yield three lines.
                foreach (Core.LoggingMode mode in new[] { Core.LoggingMode.Verbose, Core.LoggingMode.ErrorsOnly, Core.LoggingMode.Silent })
                {
                    Core.LogMode = mode;
                    Core.Log("note " + mode);
                    Core.LogError("fault " + mode);
                }
            }
            finally
            {
                // Detached in finally so a failed assertion leaves no handler on the static event
                // for later tests.
                Application.logMessageReceived -= record;
            }

            // Each line is the log type, then the "[Metrics]"-prefixed text.
            Assert.Equal(new[] { "Log [Metrics] note Verbose", "Error [Metrics] fault Verbose", "Error [Metrics] fault ErrorsOnly" }, printed);
        }
    }
}
