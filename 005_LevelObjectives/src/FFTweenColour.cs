/*
 * A UITweener that colours a UISprite, or failing that a UITexture, on the same object from a
 * Gradient. SetStartToCurrentValue and SetEndToCurrentValue copy the widget's current colour into
 * the earliest or the latest gradient key.
 */
using System.Linq;
using UnityEngine;

public class FFTweenColour : UITweener
{
    [SerializeField]
	private Gradient m_Gradient =new Gradient();
    private UISprite m_Sprite;
    private UITexture m_Texture;

    public Gradient Gradient
    {
        get { return m_Gradient; }
    }

    private void Awake()
    {
        // Both components are cached once; OnUpdate prefers the sprite when both exist.
        m_Sprite = GetComponent<UISprite>();
        m_Texture = GetComponent<UITexture>();
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (m_Sprite != null)
        {
            m_Sprite.color = m_Gradient.Evaluate(factor);
        }
        else if (m_Texture != null)
        {
            m_Texture.color = m_Gradient.Evaluate(factor);
        }
    }

    public override void SetStartToCurrentValue()
    {

        // Black is used when neither widget is present.
        Color c = Color.black;
        if (m_Sprite != null)
        {
            c = m_Sprite.color;
        }
        else if (m_Texture != null)
        {
            c = m_Texture.color;
        }
        if (m_Gradient.colorKeys.Length > 0)
        {
            // Sorting by time puts the earliest key at index 0. SetKeys writes the whole array
            // back with that key recoloured and the alpha keys unchanged.
            var ck = m_Gradient.colorKeys.OrderBy(k => k.time).ToArray();
            ck[0].color = c;
            m_Gradient.SetKeys(ck, m_Gradient.alphaKeys);
        }

    }

    public override void SetEndToCurrentValue()
    {

        Color c = Color.black;
        if (m_Sprite != null)
        {
            c = m_Sprite.color;
        }
        else if (m_Texture != null)
        {
            c = m_Texture.color;
        }
        if (m_Gradient.colorKeys.Length > 0)
        {
            // Descending order puts the latest key first, so the end of the gradient is the one
            // replaced.
            var ck = m_Gradient.colorKeys.OrderByDescending(k => k.time).ToArray();
            ck[0].color = c;
            m_Gradient.SetKeys(ck, m_Gradient.alphaKeys);
        }

    }
}
