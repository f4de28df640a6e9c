/// <summary>
/// Plays a flipbook animation from a texture sheet laid out as hop columns by hoq rows, cycling one
/// cell every 1/hor seconds. Start scales the texture to a single cell, then AnimateFrames loops
/// forever, stepping and wrapping the frame index. Each frame's offset is x = index/hop − row and y
/// = row/hoq; with hop = hoq = 2, frame 3 gives row 1 and offset (0.5, 0.5). Because it edits
/// sharedMaterial, every renderer using that material animates together.
/// </summary>
internal sealed class TutorialAnimatedSprite : UnityEngine.MonoBehaviour
{
   private UnityEngine.Renderer m_Renderer;
   private int m_FrameIndex;
   public int hop = 2;
   public int hoq = 2;
   public float hor = 10f;
   private void Start()
   {
      m_Renderer = base.GetComponent<UnityEngine.Renderer>();

      base.StartCoroutine(AnimateFrames());

      UnityEngine.Vector2 a = new UnityEngine.Vector2(1f / hop, 1f / hoq);
      m_Renderer.sharedMaterial.SetTextureScale(jf.axu(375764803), a);
   }
   private System.Collections.IEnumerator AnimateFrames()
   {
      while (true)
      {
         m_FrameIndex++;

         if (m_FrameIndex >= hoq * hop)
         {
            m_FrameIndex = 0;
         }

         int row = m_FrameIndex / hop;
         UnityEngine.Vector2 offset = new UnityEngine.Vector2((float)m_FrameIndex / hop - row, (float)row / hoq);

         m_Renderer.sharedMaterial.SetTextureOffset(jf.axu(375764803), offset);

         yield return new UnityEngine.WaitForSeconds(1f / hor);
      }
   }
}
