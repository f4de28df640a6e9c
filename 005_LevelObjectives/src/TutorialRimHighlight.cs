/// <summary>
/// Tints a renderer toward m_HighlightTargetColour as the player's midpoint comes closer. Start
/// copies the shared material so the tint affects only this object, and OnDestroy destroys that
/// copy. Each frame, InverseLerp(max, min, distance) gives a clamped weight: with 8 and 4, a
/// distance of 6 gives 0.5, 8 or more gives the original colour, and 4 or less gives the full
/// target. While the level intro state is active, the original colour is restored.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.Renderer))]
public class TutorialRimHighlight : UnityEngine.MonoBehaviour
{
   [UnityEngine.SerializeField]
   private UnityEngine.Color m_HighlightTargetColour;
   [UnityEngine.SerializeField]
   private float m_HighlightMaxDistance = 8f;
   [UnityEngine.SerializeField]
   private float m_HighlightMinDistance = 4f;
   private UnityEngine.Material m_MaterialInstance;
   private UnityEngine.Color m_OriginalColour;
   private void Start()
   {
      UnityEngine.Renderer targetRenderer = base.GetComponent<UnityEngine.Renderer>();

      m_MaterialInstance = UnityEngine.Object.Instantiate<UnityEngine.Material>(targetRenderer.sharedMaterial);

      targetRenderer.material = m_MaterialInstance;

      m_OriginalColour = m_MaterialInstance.color;
   }
   public void OnDestroy()
   {
      UnityEngine.Object.Destroy(m_MaterialInstance);

      m_MaterialInstance = null;
   }
   private void Update()
   {
      if (SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PlayLevelIntroState>())
      {
         m_MaterialInstance.SetColor(jf.axu(375669757), m_OriginalColour);

         return;
      }

      float playerDistance = UnityEngine.Vector3.Distance(base.transform.position, ((UnityEngine.Component)SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelMidPoint).transform.position);

      float highlightWeight = UnityEngine.Mathf.InverseLerp(m_HighlightMaxDistance, m_HighlightMinDistance, playerDistance);

      m_MaterialInstance.SetColor(jf.axu(375669757), UnityEngine.Color.Lerp(m_OriginalColour, m_HighlightTargetColour, highlightWeight));
   }
}
