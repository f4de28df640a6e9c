/*
 * Gives swipe-menu panels a shared base: Awake links the panel to its UISwipeMenuPanel and tween
 * controller, and GainedTargeting plays the configured intro tween groups before raising
 * OnPanelTargeted. Focus, targeting and parent-screen hooks are empty virtuals for subclasses to
 * override, and any override of Awake or GainedTargeting needs to call the base to keep this
 * wiring.
 */
using System;
using UnityEngine;

public abstract class SwipePanelController : MonoBehaviour, ISwipeMenuPanel {
    // Private delegates
    private event Action m_PanelTargeted;

	[SerializeField, Header("Tweens"), Tooltip("Will be searched for on this gameObject if not provided on Awake.")] protected TweenGroupController m_TweenController;
	[Header("Misc."), Tooltip("Should this panel allow the profile display to be active."), SerializeField] bool m_AllowProfileBar;
    bool m_PanelFlag;
    /// <summary>
    /// Names the tween controller doesn't have are skipped in GainedTargeting, so a panel without a
    /// matching group plays nothing.
    /// </summary>
    [SerializeField, Tooltip("List of tween group names to play when ShowMenu is called.")] string[] m_IntroTweens = new string[]{jf.axu(375682807)};

    UISwipeMenuPanel m_SwipeMenuPanel;


    /**
     * Events
     */

    private void AddPanelTargetedListener(Action a) {
        // The public OnPanelTargeted accessor removes a handler before adding it, so subscribing
        // the same handler twice leaves it registered once.
        m_PanelTargeted += a;
    }

    private void RemovePanelTargetedListener(Action a) {
        m_PanelTargeted -= a;
    }

    // OnPanelTargeted
    public event Action OnPanelTargeted{add{RemovePanelTargetedListener(value); AddPanelTargetedListener(value);}remove{RemovePanelTargetedListener(value);}}



    /**
     * Setters and getters
     */
	public UISwipeMenuPanel SwipeMenuPanel {get{return m_SwipeMenuPanel;}}

    // SwipeMenuPanel
    private void SetSwipeMenuPanel(UISwipeMenuPanel a) {
		m_SwipeMenuPanel = a;
	}

	public bool AllowProfileBar { get { return m_AllowProfileBar; } }


	protected virtual void Awake() {
			SetSwipeMenuPanel(GetComponent<UISwipeMenuPanel>());

		if (m_TweenController == null) {
			m_TweenController = GetComponent<TweenGroupController>();
		}

		if (m_TweenController != null) {
			// Removing before adding keeps a single subscription if Awake is invoked more than
			// once on the same object.
			m_TweenController.OnTweenGroupFinished -= OnTweenGroupComplete;
			m_TweenController.OnTweenGroupFinished += OnTweenGroupComplete;
		}
	}

	protected virtual void OnTweenGroupComplete(int groupId, string eventName) {}


	public virtual void GainedFocus() { }

	public virtual void LostFocus() { }
	
	// normalised target intro overrides
	public virtual void GainedTargeting() {
		if (this.m_TweenController != null) {
			for (int i = 0; i < m_IntroTweens.Length; i++) {
				if (this.m_TweenController.DoesGroupExist(m_IntroTweens[i])) {
					this.m_TweenController.PlayTweenGroupForward(m_IntroTweens[i], false);
				}
			}
		}

        if (m_PanelTargeted != null)
        {
            m_PanelTargeted();
        }
    }

	public virtual void LostTargeting() {}

	public virtual void OnParentScreenPushed() {}

	public virtual void OnParentScreenPopped() {}
}
