/*
 * Drives an on-screen combo score: a running score, a multiplier, and a stack of recent trick
 * names drawn from a fixed pool of labels. Show starts a combo. Each AddTrick raises the
 * multiplier by one and pushes a new label, which slides the older labels down. Update advances
 * the labels and returns finished ones to the pool. FinalizeCombo multiplies the score by the
 * multiplier, plays the matching audio clip, hands the result to a pooled ScoreSlinger and hides
 * the display after a delay. Awake must run before Show or AddTrick; until it has, both return
 * without doing anything.
 */
using SelnoRelClient;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AntiCheat = CodeStage.AntiCheat.ObscuredTypes;

public partial class FancyScoreDisplay : MonoBehaviour {
	#region - CLASS - MultiplierStyle
	/// <summary>
	/// One colour stop for the score styling. UpdateScoreStyle blends between the two stops that
	/// surround the current multiplier.
	/// </summary>
	[System.Serializable]
	public class MultiplierStyle {
		public int multiplier = 1;
		public Color color = Color.white;
		public Color bottomGradient = Color.white;
	}
	#endregion - CLASS - MultiplierStyle

	[Header("~ Show/Hide ~")]
	[SerializeField] private GameObject m_ToggleObject = null;
#region Combo Entry
	[Header("~ Score In Progress ~")]
	[SerializeField] private GameObject m_InProgressGroup = null;
	[SerializeField] private UILabel m_ScoreLabel = null;
	[SerializeField] private UILabel m_MultiplierLabel = null;
	[SerializeField] private UISprite m_MultiplierSprite = null;
	/// <summary>
	/// The stops do not need to be in order. UpdateScoreStyle searches the whole array by
	/// multiplier value rather than by index.
	/// </summary>
	[SerializeField] private MultiplierStyle[] m_multiplierStyles = null;
	[Header("~ Multiplier Style ~")]
	[SerializeField] private bool m_ColorScoreLabel = true;
	[SerializeField] private bool m_ColorMultiplierSprite = true;
	[SerializeField] private bool m_ColorMuliplierLabel = true;
	#endregion Combo Entry
#region Finalize
	[Header("~ Score Complete ~")]
	[SerializeField] private ScoreSlinger m_ScoreSlingerTemplate = null;
	/// <summary>
	/// Seconds to wait before the display is turned off and reset after Hide or FinalizeCombo.
	/// </summary>
	[SerializeField] private float m_PostComboDisplayDelay;
#endregion Finalize
#region Combo Additions
	[Header("~ Tricks ~")]
	[SerializeField] private int m_LabelPoolSize;
	[SerializeField] private float m_SlideDistance;
	/// <summary>
	/// This amount is taken off an older label's scale multiplier each time a newer trick is added.
	/// The reductions add up, so the third-newest label has lost two steps.
	/// </summary>
	[SerializeField] private float m_ScaleStep;
	[SerializeField] private float m_AlphaStep;
	[SerializeField] private float m_Speed;
	[SerializeField] private Transform m_LabelRoot = null;		//parent for the pool labels
	[SerializeField] private UILabel m_Template = null;			//template for the pool labels to instantiate
	#endregion Combo Additions
#region Audio
	[Serializable]
	public struct PointsAudio
	{
		/// <summary>
		/// The lowest final score that plays this clip. Awake sorts the array ascending by this
		/// value so FinalAudioCheck can scan it from the top.
		/// </summary>
		public int				scoreThreshold;
		public AudioPoolClip	audio;
	}

	[Header("~ Other ~")]
	[SerializeField] private PointsAudio[]	m_FinalizeAudio = null;
#endregion Audio
#region Anims
	[SerializeField] private TweenGroupController m_TweenController = null;
	#endregion Anims
	/// <summary>
	/// Stored as an obscured float and converted on every read. The Score property truncates it to
	/// a whole number.
	/// </summary>
	private AntiCheat.ObscuredFloat		m_Score;
	private AntiCheat.ObscuredInt		m_MultiplierValue;
	private int				m_RunningID = 0;
	private Coroutine		m_RepositionRoutine;
	private bool			m_Active = false;
	/// <summary>
	/// The callback given to FinalizeCombo. The next Show or Hide calls it once with the current
	/// Score, then clears it.
	/// </summary>
	private Action<float>	m_OnComplete;

	//label pooling
	private bool			m_Initialised = false;
	/// <summary>
	/// Created by the first AddTrickLabel, so it stays null until a trick is added. Every reader
	/// checks for null first.
	/// </summary>
	private List<ScoreLabel> m_ActiveTricks = null;
	/// <summary>
	/// Holds the three slingers made in Awake. GetSlinger hands them out.
	/// </summary>
	private List<ScoreSlinger> m_ScoreSlingers = null;

#region - CLASS - private ScoreLabel
	private partial class ScoreLabel {
		public UILabel	trickLabel;
		public Vector3	offset;

		public float	m_ScaleMultiplier = 1f;
		public float	m_AlphaMultiplier = 1f;
		private TweenScale		m_ScaleTween;
		private UILocalisation	m_Localisation;
	}
#endregion - CLASS - private ScoreLabel

	/// <summary>
	/// Labels that are free to reuse. AddTrickLabel pops from it; Update and RecycleAllTricks push
	/// labels back.
	/// </summary>
	private Stack<ScoreLabel>	m_UnusedLabels;

#region Boring Stuff
#region Properties
	public float Score {
		get {
			// Truncates toward zero, so a stored 1234.7 reads as 1234.
			return (int)(float)m_Score;
		}
		set {
			var oldScore = (float)m_Score;
			m_Score = value;
			// The label and colours are redrawn only when the value really changes. Setting the
			// same score again costs nothing.
			if (oldScore != (float)m_Score) {
				m_ScoreLabel.text = UI.FormatScore((int)(float)m_Score);
				UpdateScoreStyle();
			}
		}
	}

	public int Multiplier {
		get {
			return (int)m_MultiplierValue;
		}
		set {
			var oldMult = (int)m_MultiplierValue;
			m_MultiplierValue = value;
			// Any change restyles the score, including a reset to 0. UpdateScoreStyle then does
			// nothing because the multiplier is not above 0.
			if (oldMult != (int)m_MultiplierValue) {
				m_MultiplierLabel.text = m_MultiplierValue.ToString();
				UpdateScoreStyle();
			}
		}
	}

	public bool Active {
		get {
			return m_Active;
		}
	}
#endregion Properties
#region Mono
	// Use this for initialization
	void Awake () {
		// Sorting by threshold ascending lets FinalAudioCheck take the first match while scanning
		// from the end. That first match is the highest threshold the score reaches.
		Array.Sort<PointsAudio>(m_FinalizeAudio, delegate(PointsAudio x, PointsAudio y) {
			return x.scoreThreshold.CompareTo(y.scoreThreshold);
		});
		m_Initialised = true;
		m_UnusedLabels = new Stack<ScoreLabel>();
		// Fills the pool once. Each label is parented under m_LabelRoot.
		for (int i = 0; i < m_LabelPoolSize; i++) {
			ScoreLabel	new_label = ScoreLabel.Generate(m_Template);
			Generic.ObjectAttach(new_label.trickLabel.transform, m_LabelRoot);
			m_UnusedLabels.Push(new_label);
		}
		m_ScoreSlingers = new List<ScoreSlinger>();
		// The template is deactivated before it is cloned, so it is never shown itself and each
		// copy starts inactive.
		m_ScoreSlingerTemplate.gameObject.SetActive(false);
		for (int i = 0; i < 3; i++) {
			ScoreSlinger	new_slinger = Instantiate(m_ScoreSlingerTemplate);
			Generic.ObjectAttach(new_slinger.transform, transform);
			m_ScoreSlingers.Add(new_slinger);
		}
		if (Active) {
			Hide();
		}
	}

	void Update() {
		if (m_ActiveTricks != null && m_ActiveTricks.Count > 0) {
			float move = Time.deltaTime * m_Speed;
			// Runs backwards so that RemoveAt(i) does not shift entries that have not been visited
			// yet.
			for(int i = m_ActiveTricks.Count - 1; i >= 0; i--){
				if(m_ActiveTricks[i].Active){
					m_ActiveTricks[i].Update(move);
					// A label that becomes inactive during its update goes back to the pool
					// straight away.
					if(!m_ActiveTricks[i].Active){
						m_UnusedLabels.Push(m_ActiveTricks[i]);
						m_ActiveTricks.RemoveAt(i);
					}
				}
			}
		}
	}
	#endregion Mono

	public void Reset() {
		// Stops every coroutine on this component, including a pending delayed hide. A new Show
		// therefore cancels an earlier Hide's countdown.
		StopAllCoroutines();
		RecycleAllTricks();
		m_InProgressGroup.gameObject.SetActive(true);
		// Goes through the properties so the labels are rewritten. The multiplier becomes 0, and
		// the first trick added brings it to 1.
		Score = 0f;
		Multiplier = 0;
		if (m_ScoreSlingers != null) {
			for (int i = 0; i < m_ScoreSlingers.Count; i++) {
				if (m_ScoreSlingers[i] != null) {
					m_ScoreSlingers[i].Kill();
				}
			}
		}
		if (m_RepositionRoutine != null) {
			StopCoroutine(m_RepositionRoutine);
			m_RepositionRoutine = null;
		}
	}
#endregion Boring Stuff

#region Combo Entry
	public void UpdateScoreStyle(int multiplier, bool all = false) {
		// Retints the active trick labels only when all is true. With all false this method leaves
		// everything unchanged.
		if (all) {
			if (m_ActiveTricks != null) {
				for (int i = 0; i < m_ActiveTricks.Count; i++) {
					m_ActiveTricks[i].UpdateTint(multiplier);
				}
			}
		}
	}

	public void Show(float score, string trick, int runningID = -1) {
		if (!m_Initialised) {
			return;
		}

		// m_OnComplete is cleared once it has run, so the same callback is not invoked again by
		// later Show or Hide calls.
		if (m_OnComplete != null) {	var onComplete = m_OnComplete; m_OnComplete = null; onComplete(Score); }
		Reset();
		m_Active = true;
		Score = score;
		// Show sets m_Active before this call, so AddTrick takes its active branch: it adds the
		// label and raises the multiplier to 1. With an empty trick the multiplier stays 0.
		if (!string.IsNullOrEmpty(trick)) {
			AddTrick(trick, runningID, false);
		}
		m_ToggleObject.SetActive(true);
	}

	public void Hide(bool instant = false) {
		// Hiding without finalizing still reports the current score to a pending FinalizeCombo
		// callback, exactly once.
		if (m_OnComplete != null) {	var onComplete = m_OnComplete; m_OnComplete = null; onComplete(Score); }
		m_Active = false;
		if (instant) {
			HideCompleteHandler();
		}
		else {
			StartCoroutine(CompleteWait(m_PostComboDisplayDelay, HideCompleteHandler));
		}
	}

	private IEnumerator CompleteWait(float postComboDisplayDelay, Action OnComplete) {
		// With a null action the coroutine ends at once and does not wait.
		if (OnComplete != null) {
			yield return new WaitForSeconds(postComboDisplayDelay);
			OnComplete();
		}
	}
	#endregion Combo Entry

#region Combo Additions
	private void LogError(int runningID, string trickID) {
		// Logs only when the trick id is null. The running id is included in the message.
		if (trickID == null) {
			MoonBugHelper.LogError("Please add " + runningID + " to TrickPointsDatabase", null, false);
		}
	}

	public void AddTrick(string trickID, int runningID = -1, bool multCounter = true)
	{
		if (!m_Initialised) {
			return;
		}

		// Starting a combo through this path discards runningID. Show then calls AddTrick again,
		// and the second call takes the branch below.
		if (!Active) {
			Show(0f, trickID, -1);
		}
		else {
			if (!string.IsNullOrEmpty(trickID)) {
				// A single trailing "!" is removed, so "Flip!" and "Flip" are treated as the same
				// trick.
				if (trickID.EndsWith("!")) {
					trickID = trickID.Substring(0, trickID.Length-1);
				}
				// A trick with the same text as the newest label adds no new label, but the
				// multiplier below still goes up.
				if (m_ActiveTricks == null || m_ActiveTricks.Count == 0 || !m_ActiveTricks[m_ActiveTricks.Count-1].trickLabel.text.Equals(trickID)) {
					AddTrickLabel(trickID, runningID);
				}
			}
			Multiplier += 1;
			m_TweenController.PlayTweenGroupForward ("MultiPing", false);
		}
	}

	public void FailCombo() {
		Hide();
	}

	/// <summary>
	/// The callback is stored first so that the Hide at the end of this method calls it with the
	/// multiplied score.
	/// </summary>
	public void FinalizeCombo(Action<float> onComplete) {
		m_OnComplete = onComplete;
		m_InProgressGroup.gameObject.SetActive(false);
		// The trick labels are returned to the pool after the display delay. The in-progress group
		// is already hidden.
		StartCoroutine(CompleteWait(m_PostComboDisplayDelay, RecycleAllTricks));
 		// For example, 1500 points at multiplier 4 gives 6000. A combo shown with no trick has
 		// multiplier 0 and finishes at 0.
 		Score *= Multiplier;
 		Multiplier = 0;
		m_Active = false;
		FinalAudioCheck(Score);
		m_TweenController.PlayTweenGroupForward("MultiPing", false);
		// A slinger is used only when this object is active in the hierarchy. The score and
		// callback still go through Hide either way.
		if (gameObject.activeInHierarchy) {
			var slinger = GetSlinger();
			slinger.Init(Score, onComplete);
		}
		Hide();
	}

	private void HideCompleteHandler() {
		// This is the end of every hide path. It disables the toggle object and then resets the
		// score, multiplier, labels and slingers.
		m_ToggleObject.SetActive(false);
		Reset();
	}

	private void FinalAudioCheck(float score) {
		// Example: with thresholds 0, 1000 and 5000, a score of 3200 plays the 1000 clip. An entry
		// without a clip is skipped and the next lower threshold is tried.
		for (int i = m_FinalizeAudio.Length-1; i >= 0; i--) {
			if (m_FinalizeAudio[i].scoreThreshold <= score && m_FinalizeAudio[i].audio.m_Clip != null) {
				m_FinalizeAudio[i].audio.PlayClip();
				break;
			}
		}
	}

	private void AddTrickLabel(string text, int poolID) {
		if (m_ActiveTricks == null) {
			m_ActiveTricks = new List<ScoreLabel>();
		}
		else {
			//move as appropriate!
			for (int i = 0; i < m_ActiveTricks.Count; i++) {
				// Moves every existing label one slot down before the new label is added. Their
				// scale and alpha are reduced by one step each.
				m_ActiveTricks[i].offset += Vector3.down * m_SlideDistance;
				m_ActiveTricks[i].m_ScaleMultiplier -= m_ScaleStep;
				m_ActiveTricks[i].m_AlphaMultiplier -= m_AlphaStep;
			}
		}
		if (m_UnusedLabels.Count > 0) {
			var newLabel = m_UnusedLabels.Pop();
			newLabel.SetText(text, poolID);
			m_ActiveTricks.Add(newLabel);
		}
		else {
			MoonBugHelper.LogError("Need more to be used on the top score trick list!", null, false);
		}
	}

	private void RecycleAllTricks() {
		if (m_ActiveTricks != null) {
			for (int i = 0; i < m_ActiveTricks.Count; i++) {
				// Skips labels that are already on the unused stack, so no label is pooled twice.
				if (!m_UnusedLabels.Contains(m_ActiveTricks[i])) {
					m_ActiveTricks[i].SetActive(false);
					m_UnusedLabels.Push(m_ActiveTricks[i]);
				}
			}
			m_ActiveTricks.Clear();
		}
	}

#endregion Combo Additions

	ScoreSlinger GetSlinger() {
		// Takes the first slinger that is not active. If all three are busy, the first one is
		// reused.
		for (int i = 0; i < m_ScoreSlingers.Count; i++) {
			if (!m_ScoreSlingers[i].Active) {
				return m_ScoreSlingers[i];
			}
		}
		return m_ScoreSlingers[0];
	}

	void UpdateScoreStyle() {
		// Does nothing without styles or with a multiplier of 0 or below. The labels keep their
		// previous colours.
		if (m_multiplierStyles.Length > 0 && Multiplier > 0) {
			int fromIndex = 0;
			int fromMult = 0;
			for (int i = 0; i < m_multiplierStyles.Length; i++) {
				// Finds the "from" stop: the largest stop multiplier that is not above the current
				// multiplier. If none qualifies, index 0 is used.
				if (m_multiplierStyles[i].multiplier > fromMult && m_multiplierStyles[i].multiplier <= Multiplier) {
					fromIndex = i;
					fromMult = m_multiplierStyles[i].multiplier;
				}
			}

			int toIndex = m_multiplierStyles.Length-1;
			int toMult = 0;
			for (int i = 0; i < m_multiplierStyles.Length; i++) {
				// First finds the largest stop multiplier. The next loop then narrows down to the
				// smallest stop at or above the current multiplier.
				if (m_multiplierStyles[i].multiplier > toMult) {
					toMult = m_multiplierStyles[i].multiplier;
				}
			}
			for(int i = 0; i < m_multiplierStyles.Length; i++) {
				// Each match lowers toMult, so the loop ends on the smallest qualifying stop. If
				// none qualifies, the "to" stop stays the last array entry.
				if (m_multiplierStyles[i].multiplier < toMult && m_multiplierStyles[i].multiplier >= Multiplier) {
					toIndex = i;
					toMult = m_multiplierStyles[i].multiplier;
				}
			}

			// Example: with stops 1, 5 and 10 and multiplier 3, from is 1 and to is 5. The range
			// is 4 and lerp = (3-1)/4 = 0.5. Dividing by the float range keeps the fraction.
			float range = m_multiplierStyles[toIndex].multiplier - m_multiplierStyles[fromIndex].multiplier;
			float lerp = 0f;
			if (range > 0) {
				lerp = (Multiplier - m_multiplierStyles[fromIndex].multiplier) / range;
			}
			// The interpolated top colour and bottom gradient are applied only to the widgets
			// whose flags are set.
			var color = Color.Lerp(m_multiplierStyles[fromIndex].color, m_multiplierStyles[toIndex].color, lerp);
			var gradient = Color.Lerp(m_multiplierStyles[fromIndex].bottomGradient, m_multiplierStyles[toIndex].bottomGradient, lerp);
			if (m_ColorScoreLabel) {
				m_ScoreLabel.color = color;
				m_ScoreLabel.gradientTop = color;
				m_ScoreLabel.gradientBottom = gradient;
				m_ScoreLabel.applyGradient = true;
			}
			if (m_ColorMultiplierSprite) {
				m_MultiplierSprite.color = color;
				m_MultiplierSprite.gradientTop = color;
				m_MultiplierSprite.gradientBottom = gradient;
				m_MultiplierSprite.applyGradient = true;
			}
			if (m_ColorMuliplierLabel) {
				m_MultiplierLabel.color = color;
				m_MultiplierLabel.gradientTop = color;
				m_MultiplierLabel.gradientBottom = gradient;
				m_MultiplierLabel.applyGradient = true;
			}
		}
	}
}
