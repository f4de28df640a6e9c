/*
 * Fills four directional UISprite slots with the foreground sprites of the current air or grind
 * trick cards when the object is enabled, so a tutorial prompt shows the moves in the player's
 * loadout. The serialized trick type chooses which loadout set is read. Any other type leaves the
 * slots untouched.
 */
using System;
using UnityEngine;
using TrickType = TrickData.TrickType;

public class TutorialTrickSpriteDirection : MonoBehaviour
{
	[Header("Trick Type"), SerializeField]
	private TrickType m_TrickType;

	[Header("Input Slots"), SerializeField]
	private UISprite m_UpTrick;

	[SerializeField]
	private UISprite m_DownTrick;

	[SerializeField]
	private UISprite m_LeftTrick;

	[SerializeField]
	private UISprite m_RightTrick;

	/// <summary>
	/// This runs on every enable, not just the first, so showing the prompt again picks up loadout
	/// changes made while it was hidden.
	/// </summary>
	private void OnEnable()
	{
		if (this.m_TrickType == TrickType.Air)
		{
			// A null trick set skips all four assignments and leaves the slots with their previous
			// sprites. The grind branch makes the same check inside its condition.
			if (CardLoadoutController.Instance.Loadouts.AirTricks != null)
			{
				UI.Instance.SetSprite(this.m_UpTrick, CardLoadoutController.Instance.Loadouts.AirTricks.UpTrickCard.ForegroundSprite);
				UI.Instance.SetSprite(this.m_DownTrick, CardLoadoutController.Instance.Loadouts.AirTricks.DownTrickCard.ForegroundSprite);
				UI.Instance.SetSprite(this.m_LeftTrick, CardLoadoutController.Instance.Loadouts.AirTricks.LeftTrickCard.ForegroundSprite);
				UI.Instance.SetSprite(this.m_RightTrick, CardLoadoutController.Instance.Loadouts.AirTricks.RightTrickCard.ForegroundSprite);
			}
		}
		else if (this.m_TrickType == TrickType.Grind && CardLoadoutController.Instance.Loadouts.GrindTricks != null)
		{
			UI.Instance.SetSprite(this.m_UpTrick, CardLoadoutController.Instance.Loadouts.GrindTricks.UpTrickCard.ForegroundSprite);
			UI.Instance.SetSprite(this.m_DownTrick, CardLoadoutController.Instance.Loadouts.GrindTricks.DownTrickCard.ForegroundSprite);
			UI.Instance.SetSprite(this.m_LeftTrick, CardLoadoutController.Instance.Loadouts.GrindTricks.LeftTrickCard.ForegroundSprite);
			UI.Instance.SetSprite(this.m_RightTrick, CardLoadoutController.Instance.Loadouts.GrindTricks.RightTrickCard.ForegroundSprite);
		}
	}
}
