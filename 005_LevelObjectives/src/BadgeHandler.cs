/*
 * Shows a counter as text on a UILabel found among child objects, caching the label on enable from
 * the badge object or on the first update from this component's own children.
 */
using UnityEngine;


public class BadgeHandler : FFBadgeHandlerBase
{
	private UILabel _uiLabel;
	
    public override void OnEnable()
    {
		base.OnEnable();
		if(this._uiLabel == null && this.m_BadgeGameObject != null) {
			this._uiLabel = this.m_BadgeGameObject.GetComponentInChildren<UILabel>();
		}
    }
	
    public override void UpdateCounterText(int counter)
    {
        base.UpdateCounterText(counter);
		if(this._uiLabel == null) {
			// This is a fallback for when OnEnable found no label under the badge object.
			this._uiLabel = base.GetComponentInChildren<UILabel>();
		}
		if(this._uiLabel != null) {
        	this._uiLabel.text = counter.ToString();
		}
    }
}
