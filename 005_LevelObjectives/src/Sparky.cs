/*
 * Tints a renderer by the player's distance and cycles lightning objects. While the player's rig
 * root exists, Update maps the squared distance to it through m_DistanceRange into an offset
 * written to the material property block. It also starts or stops the lightning coroutine to match
 * m_LightningEnabled. The coroutine keeps one lightning object on and, after each random interval,
 * switches to a different random one; stopping hides them all.
 */
using UnityEngine;
using System.Collections;

public class Sparky : MonoBehaviour
{
    [Header("~ Colour ~")]
    [SerializeField]
    private MeshRenderer m_Renderer;
    [SerializeField]
    private Vector2 m_OffsetRange;
    [SerializeField]
    private Vector2 m_DistanceRange;

    [Header("~ Lightning ~")]
    [SerializeField]
    private bool m_LightningEnabled;
    [SerializeField]
    private GameObject[]    m_LightningObjects;

    [SerializeField]
    private Vector2     m_LightingTimeRange;

    private MaterialPropertyBlock m_MaterialPropertyBlock;
    private Coroutine   m_Coroutine;

    private float       m_DistanceRangeDifference;

    private void Awake()
    {
        m_MaterialPropertyBlock = new MaterialPropertyBlock();

        // Squares both ends so they compare with sqrMagnitude without a square root: (2, 6)
        // becomes (4, 36).
        m_DistanceRange.Scale(m_DistanceRange);

        m_DistanceRangeDifference = m_DistanceRange.y - m_DistanceRange.x;
    }

    private void OnDisable()
    {
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);

            for (int i = 0; i < m_LightningObjects.Length; ++i)
                SetState(m_LightningObjects[i], false);

            m_Coroutine = null;
        }
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<PlayerController>.Instance != null && SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelRigTransformRoot!=null)
        {
            if (m_LightningEnabled && m_Coroutine == null)
                m_Coroutine = StartCoroutine(LightningTiming());
            else if (!m_LightningEnabled && m_Coroutine != null)
                OnDisable();

            float diff = (SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelRigTransformRoot.position - transform.position).sqrMagnitude;

            // With that range, a squared distance of 20 gives (20 - 4) / 32 = 0.5, clamped to
            // 0..1.
            SetColourTransition(Mathf.Clamp01( (diff - m_DistanceRange.x) / m_DistanceRangeDifference));
        }
    }

    public void SetColourTransition(float transitionStart)
    {
        // RGB is fixed yellow; only the W component carries the interpolated offset.
        m_MaterialPropertyBlock.SetVector("_FinalColor", new Vector4(1, 1, 0, Mathf.Lerp(m_OffsetRange.x, m_OffsetRange.y, transitionStart)));
        m_Renderer.SetPropertyBlock(m_MaterialPropertyBlock);
    }

    private IEnumerator LightningTiming()
    {
        float t = Random.Range(m_LightingTimeRange.x, m_LightingTimeRange.y);

        int index = Random.Range(0, m_LightningObjects.Length);

        SetState(m_LightningObjects[index], true);

        while (true)
        {
            t -= Time.deltaTime;

            if (t <= 0f)
            {
                t = Random.Range(m_LightingTimeRange.x, m_LightingTimeRange.y);

                // Integer Random.Range excludes its max, so the offset is 1..Length-2 and the
                // wrapped next index always differs from the current one.
                int indexOffset = Random.Range(1, m_LightningObjects.Length - 1);

                int nextIndex = index + indexOffset;

                if (nextIndex >= m_LightningObjects.Length)
                    nextIndex -= m_LightningObjects.Length;

                SetState(m_LightningObjects[index], false);

                index = nextIndex;

                SetState(m_LightningObjects[index], true);
            }

            yield return null;
        }
    }

    private void SetState(GameObject gameObject, bool state)
    {
        if (gameObject != null)
            gameObject.SetActive(state);
    }
}
