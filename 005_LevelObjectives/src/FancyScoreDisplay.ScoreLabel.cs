using UnityEngine;

public partial class FancyScoreDisplay {
#region - CLASS - private ScoreLabel
	/// <summary>
	/// One pooled trick label. It slides toward its offset and follows its scale and alpha
	/// multipliers; once faded out it turns itself off and goes back to the pool.
	/// </summary>
	private partial class ScoreLabel {
		public static ScoreLabel Generate(UILabel template) {
			ScoreLabel label = new ScoreLabel();
			label.trickLabel = Instantiate(template);
			label.m_ScaleTween = label.trickLabel.GetComponent<TweenScale>();
			label.m_Localisation = label.trickLabel.GetComponent<UILocalisation>();
			// Trick names arrive already localised, so the label keeps the text it is given.
			if (label.m_Localisation != null) {
				label.m_Localisation.m_notLocalised = true;
			}
			label.SetActive(false);
			return label;
		}

		public bool Active {
			get {
				return trickLabel.gameObject.activeSelf;
			}
		}

		public void Update(float move) {
			Transform labelTransform = trickLabel.transform;
			labelTransform.localPosition = Vector3.MoveTowards(labelTransform.localPosition, offset, move);
			// The pop-in tween owns the scale until it has finished.
			if (m_ScaleTween == null || !m_ScaleTween.enabled) {
				labelTransform.localScale = Vector3.one * Mathf.Max(0f, m_ScaleMultiplier);
			}
			trickLabel.alpha = Mathf.Clamp01(m_AlphaMultiplier);
			if (m_AlphaMultiplier <= 0f) {
				SetActive(false);
			}
		}

		/// <summary>
		/// Applies the label style with this index; a negative index keeps the current style.
		/// </summary>
		public void UpdateTint(int style) {
			if (style >= 0 && m_Localisation != null) {
				m_Localisation.m_StyleIndex = style;
				m_Localisation.ApplyStyle();
			}
		}

		public void SetText(string text, int style) {
			offset = Vector3.zero;
			m_ScaleMultiplier = 1f;
			m_AlphaMultiplier = 1f;
			trickLabel.transform.localPosition = offset;
			trickLabel.transform.localScale = Vector3.one;
			SetActive(true);
			trickLabel.text = text;
			trickLabel.alpha = 1f;
			UpdateTint(style);
			if (m_ScaleTween != null) {
				m_ScaleTween.ResetToBeginning();
				m_ScaleTween.PlayForward();
			}
		}

		public void SetActive(bool active) {
			trickLabel.gameObject.SetActive(active);
		}
	}
#endregion - CLASS - private ScoreLabel
}
