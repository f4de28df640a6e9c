/*
 * Builds a row of letter cells for a word inside a UITable and shows the first revealedCount
 * letters, either at once or one by one with alpha and scale tweens and a sound. BuildWord
 * rebuilds the cells, shrinks the fonts to fit the region widget and sets a pending flag. Update
 * turns that flag into RepositionRoutine, which lays out the table and, when animating, starts
 * AnimateLetters. ForceAnimationEnd jumps to the final state and fires the completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyWordDisplay : MonoBehaviour {
	[SerializeField]
	private UITable m_Table;

	[SerializeField]
	private GameObject m_LetterTemplate;

	[SerializeField]
	private UIWidget m_RegionWidget;

	private List<Transform> m_AnimatedLetters;

	/// <summary>
	/// Holds two labels per letter: even indices are each cell's first label and odd indices its
	/// revealed label, and the font-shrinking loop relies on this order.
	/// </summary>
	private List<UILabel> m_Labels;

	private Action m_OnComplete;

	private bool m_Animate;

	private float m_AnimationDelay;

	private bool m_RepositionPending;

	public void SetWord(string word, int revealedCount, bool animate = false, float delay = 0f) {
		BuildWord(word, revealedCount, animate, delay, null);
	}

	/// <summary>
	/// A float third argument selects this overload, and it always animates.
	/// </summary>
	public void SetWord(string word, int revealedCount, float delay, Action onComplete = null) {
		BuildWord(word, revealedCount, true, delay, onComplete);
	}

	private void BuildWord(string word, int revealedCount, bool animate, float delay, Action onComplete) {
		if (string.IsNullOrEmpty(word)) {
			word = string.Empty;
		}
		if (m_RegionWidget == null) {
			m_RegionWidget = GetComponent<UIWidget>();
		}
		m_OnComplete = onComplete;
		word = word.ToUpper();
		Generic.DestroyChildren(m_Table.transform);
		m_Table.columns = word.Length;
		// The template is active while cloning so that the copies start active, and it is hidden
		// again after the loop.
		m_LetterTemplate.SetActive(true);
		m_AnimatedLetters = new List<Transform>();
		m_Labels = new List<UILabel>();
		float totalWidth = 0f;
		for (int i = 0; i < word.Length; i++) {
			GameObject letterCell = UnityEngine.Object.Instantiate(m_LetterTemplate);
			Generic.ObjectAttach(letterCell.transform, m_Table.transform);
			string letter = word[i].ToString();
			letterCell.name = letter;
			Transform firstLabel = letterCell.transform.Find(jf.axu(375767580));
			UILabel label = firstLabel.GetComponent<UILabel>();
			label.text = letter;
			m_Labels.Add(label);
			firstLabel.gameObject.SetActive(true);
			Transform revealedLetter = letterCell.transform.Find(jf.axu(375768034));
			label = revealedLetter.GetComponent<UILabel>();
			label.text = letter;
			m_Labels.Add(label);
			totalWidth += label.width;
			if (i < word.Length - 1) {
				totalWidth += m_Table.padding.x;
			}
			if (animate) {
				// Revealed letters stay hidden until AnimateLetters shows them, and only the first
				// revealedCount are queued.
				revealedLetter.gameObject.SetActive(false);
				if (i < revealedCount) {
					m_AnimatedLetters.Add(revealedLetter);
				}
			} else {
				revealedLetter.gameObject.SetActive(i < revealedCount);
				revealedLetter.transform.localScale = Vector3.one;
			}
		}
		m_LetterTemplate.SetActive(false);
		if (m_RegionWidget != null) {
			// Each pass lowers every label's font by one and measures again from the even-index
			// labels, adding twice the table padding between cells. For "CAT" that means labels 0,
			// 2 and 4, with padding added after 0 and 2.
			while (totalWidth > m_RegionWidget.width) {
				totalWidth = 0f;
				for (int j = 0; j < m_Labels.Count; j++) {
					m_Labels[j].fontSize--;
					if (j % 2 == 0) {
						totalWidth += m_Labels[j].width;
						if (j < m_Labels.Count - 2) {
							totalWidth += m_Table.padding.x * 2f;
						}
					}
				}
			}
		}
		m_Animate = animate;
		m_AnimationDelay = delay;
		// Layout waits for Update, so several calls in one frame give a single reposition, and
		// StopAllCoroutines there cancels any animation still running.
		m_RepositionPending = true;
	}

	private void Update() {
		if (m_RepositionPending) {
			m_RepositionPending = false;
			StopAllCoroutines();
			StartCoroutine(RepositionRoutine());
		}
	}

	public void ForceAnimationEnd() {
		StopAllCoroutines();
		if (m_AnimatedLetters != null) {
			for (int i = 0; i < m_AnimatedLetters.Count; i++) {
				ShowLetterFinal(m_AnimatedLetters[i].gameObject);
			}
		}
		if (m_OnComplete != null) {
			m_OnComplete();
		}
		// Clearing m_Animate stops the reposition below from starting the animation again.
		m_Animate = false;
		StartCoroutine(RepositionRoutine());
	}

	private void ShowLetterFinal(GameObject letter) {
		letter.SetActive(true);
		TweenAlpha alphaTween = letter.GetComponent<TweenAlpha>();
		TweenScale scaleTween = letter.GetComponent<TweenScale>();
		alphaTween.enabled = false;
		scaleTween.enabled = false;
		alphaTween.transform.GetComponent<UILabel>().alpha = alphaTween.to;
		scaleTween.transform.localScale = scaleTween.to;
	}

	private IEnumerator RepositionRoutine() {
		m_Table.transform.localPosition = new Vector3(0f - m_Table.padding.x, 0f, 0f);
		m_Table.Reposition();
		m_Table.repositionNow = true;
		// Waits one frame after asking for another reposition, so the layout settles before any
		// letter animates.
		yield return null;
		if (m_Animate) {
			StartCoroutine(AnimateLetters(m_AnimationDelay));
		}
	}

	private IEnumerator AnimateLetters(float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		for (int i = 0; i < m_AnimatedLetters.Count; i++) {
			m_AnimatedLetters[i].gameObject.SetActive(true);
			UITweener tweener = m_AnimatedLetters[i].GetComponent<TweenAlpha>();
			tweener.delay = 0f;
			tweener.ResetToBeginning();
			tweener.PlayForward();
			tweener = m_AnimatedLetters[i].GetComponent<TweenScale>();
			tweener.delay = 0f;
			tweener.ResetToBeginning();
			tweener.PlayForward();
			AudioSource audioSource = m_AnimatedLetters[i].parent.GetComponent<AudioSource>();
			if (audioSource != null) {
				audioSource.Play();
			}
			// The next letter starts only after this letter's scale tween has run its full
			// duration.
			yield return new WaitForSeconds(tweener.duration);
		}
		if (m_OnComplete != null) {
			m_OnComplete();
		}
	}

	public void RepositionTable() {
		m_Table.Reposition();
	}
}
