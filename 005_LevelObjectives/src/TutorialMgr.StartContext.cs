public partial class TutorialMgr
{
   private sealed partial class TutorialStartContext
   {
      /// <summary>
      /// Called by the tutorial when it ends: entries flagged AutoSaveCompleted are saved as
      /// complete before the caller's callback runs.
      /// </summary>
      internal void OnTutorialComplete(FFTutorial.Tutorial tutorial)
      {
         if (Entry.AutoSaveCompleted)
         {
            Owner.MarkTutorialComplete(tutorial);
         }

         if (OnComplete != null)
         {
            OnComplete(Entry);
         }
      }
   }
}
