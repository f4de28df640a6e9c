public partial class TutorialMgr : UnityEngine.MonoBehaviour
{
   /// <summary>
   /// Pairs a tutorial with the name its completion flag is saved under. It is serializable so the
   /// entries are edited in the inspector as m_Entries.
   /// </summary>
   [System.Serializable]
   public class TutorialEntry
   {
      [UnityEngine.TooltipAttribute("DO NOT CHANGE THIS AFTER RELEASE")]
      public string PlayerPrefsName;
      public FFTutorial.Tutorial Tutorial;
      [UnityEngine.TooltipAttribute("Tutorial Mgr will auto run this tutorial on app start IF its not already been saved as completed")]
      public bool AutoRun = true;
      [UnityEngine.TooltipAttribute("Stops the TutorialMgr saving it as completed when it completes. Allowing it to run again on future app bootups")]
      public bool AutoSaveCompleted = true;
      /// <summary>
      /// Reads and writes through the User settings, using a key formatted from the trimmed
      /// PlayerPrefsName, so names that differ only by surrounding spaces share one flag.
      /// </summary>
      public bool IsComplete
      {
         get
         {
            bool flag;
            SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format(jf.axu(375676167), PlayerPrefsName.Trim()), out flag);

            return flag;
         }
         set
         {
            SingletonMonoBehaviour<User>.Instance.SetSetting(string.Format(jf.axu(375676167), PlayerPrefsName.Trim()), value);
         }
      }
   }
   /// <summary>
   /// Every lookup scans this array in order, so when tutorials or names are duplicated the first
   /// matching entry wins.
   /// </summary>
   [UnityEngine.SerializeField]
   private TutorialMgr.TutorialEntry[] m_Entries;
   private void Start()
   {
      // Registers MarkAllTutorialsComplete as a MoonBug callback.
      MoonBug.AddFunction(-1, jf.axu(375669475), new MoonBug.CustomFunctionCallback(MarkAllTutorialsComplete));
   }
   /// <summary>
   /// Matches on the tutorial object's name and returns null when no entry matches.
   /// </summary>
   public TutorialMgr.TutorialEntry FindTutorialEntryByTutorialName(string tutorialName)
   {
      for (int num = 0; num < m_Entries.Length; num++)
      {
         if (((UnityEngine.Object)m_Entries[num].Tutorial).name == tutorialName)
         {
            return m_Entries[num];
         }
      }

      return null;
   }
   /// <summary>
   /// Compares the untrimmed name exactly, unlike the settings key built in IsComplete.
   /// </summary>
   public TutorialMgr.TutorialEntry FindTutorialEntryByPrefKey(string prefKey)
   {
      for (int num = 0; num < m_Entries.Length; num++)
      {
         if (m_Entries[num].PlayerPrefsName == prefKey)
         {
            return m_Entries[num];
         }
      }

      return null;
   }
   public bool TryStartTutorial(TutorialMgr.TutorialEntry entry, System.Action<TutorialMgr.TutorialEntry> onComplete = null)
   {
      TutorialMgr.TutorialStartContext context = new TutorialMgr.TutorialStartContext();
      context.Entry = entry;
      context.OnComplete = onComplete;
      context.Owner = this;

      // Skips entries already saved as complete and returns false, so repeated calls never restart
      // a finished tutorial.
      if (!context.Entry.IsComplete)
      {
         if ((UnityEngine.Object)context.Entry.Tutorial == (UnityEngine.Object)null)
         {
            UnityEngine.Debug.LogError(jf.axu(375669448));
            return false;
         }

         // The context keeps the entry, callback and owner for the completion callback OnTutorialComplete.
         context.Entry.Tutorial.Begin(new System.Action<FFTutorial.Tutorial>(context.OnTutorialComplete));
         // True only means the tutorial was begun, not that it has finished.
         return true;
      }

      return false;
   }
   /// <summary>
   /// Ignores TryStartTutorial's result. Entries with AutoRun off start only through a direct
   /// TryStartTutorial call.
   /// </summary>
   public void StartAutoRunTutorials()
   {
      for (int num = 0; num < m_Entries.Length; num++)
      {
         TutorialMgr.TutorialEntry tutorialEntry = m_Entries[num];

         if (tutorialEntry.AutoRun)
         {
            TryStartTutorial(tutorialEntry);
         }
      }
   }
   /// <summary>
   /// Matches by object reference rather than by name.
   /// </summary>
   private TutorialMgr.TutorialEntry FindTutorialEntry(FFTutorial.Tutorial tutorial)
   {
      for (int num = 0; num < m_Entries.Length; num++)
      {
         if ((UnityEngine.Object)m_Entries[num].Tutorial == (UnityEngine.Object)tutorial)
         {
            return m_Entries[num];
         }
      }

      return null;
   }
   /// <summary>
   /// Logs whether the entry was newly marked or already complete. A tutorial with no entry only
   /// logs an error, and nothing is saved.
   /// </summary>
   public void MarkTutorialComplete(FFTutorial.Tutorial tutorial)
   {
      TutorialMgr.TutorialEntry tutorialEntry = FindTutorialEntry(tutorial);

      if (tutorialEntry != null)
      {
         if (!tutorialEntry.IsComplete)
         {
            UnityEngine.Debug.Log(jf.axu(375669380) + tutorialEntry.PlayerPrefsName, ((UnityEngine.Component)tutorial).gameObject);
            tutorialEntry.IsComplete = true;
         }
         else
         {
            UnityEngine.Debug.Log(jf.axu(375669369) + tutorialEntry.PlayerPrefsName, ((UnityEngine.Component)tutorial).gameObject);
         }
      }
      else
      {
         UnityEngine.Debug.LogError(jf.axu(375669290) + ((UnityEngine.Object)tutorial).name, ((UnityEngine.Component)tutorial).gameObject);
      }
   }
   /// <summary>
   /// Goes through MarkTutorialComplete for each entry, so each one writes a log line. If two
   /// entries share a tutorial, only the first of them is marked.
   /// </summary>
   private void MarkAllTutorialsComplete()
   {
      for (int num = 0; num < m_Entries.Length; num++)
      {
         TutorialMgr.TutorialEntry tutorialEntry = m_Entries[num];
         MarkTutorialComplete(tutorialEntry.Tutorial);
      }
   }
   private sealed partial class TutorialStartContext
   {
      /// <summary>
      /// Holds the state captured by one TryStartTutorial call. Owner links the context back to the
      /// manager that started it.
      /// </summary>
      internal TutorialMgr.TutorialEntry Entry;
      internal System.Action<TutorialMgr.TutorialEntry> OnComplete;
      internal TutorialMgr Owner;
   }
}
