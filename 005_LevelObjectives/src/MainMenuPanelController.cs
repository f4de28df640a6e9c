/*
 * Base for main-menu swipe panels: tracks focus through the GainedFocus/LostFocus overrides and
 * supplies the localisation id the nav bar shows, leaving the message-space members to subclasses.
 */
using UnityEngine;

public abstract class MainMenuPanelController : SwipePanelController, IMessageManagerSpace
{
	[SerializeField, UILocalisation]
	string m_PanelDisplayNameId;

	bool m_IsFocussedPanel;

	#region IMessageManagerSpace implmentation
	public abstract string MessageManagerSpaceName { get; }
	public abstract bool AllowMessageManagerMessages { get; }
	#endregion

	#region Public Properties

	public bool IsFocussedPanel { get { return m_IsFocussedPanel; } }
	/// <summary>
	/// Virtual, so a subclass can compute the id instead of using the serialized one.
	/// </summary>
	public virtual string PanelDisplayNameId { get { return m_PanelDisplayNameId; } }
	#endregion

	#region SwipePanelController Overrides
	public override void GainedFocus()
	{
		m_IsFocussedPanel = true;
	}

	public override void LostFocus()
	{
		m_IsFocussedPanel = false;
	}
	#endregion


}
