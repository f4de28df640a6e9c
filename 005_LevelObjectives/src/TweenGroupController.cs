using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manage UITween groups easily from this, there is an auto optimization feature
/// where any group not active on startup will be disabled.  This is good for the GUI
/// animate in and animate out features that need to play as a set.
/// </summary>
public class TweenGroupController : MonoBehaviour
{
	/// <summary>
	/// Just the array of all the TweenGroups
	/// </summary>
	[SerializeField]
	private TweenGroupController.TweenGroup[] _tweenGroups;

	/// <summary>
	/// The list of all UITweeners being used.
	/// </summary>
	private UITweener[] myUITweeners;

	/// <summary>
	/// Raised with the group index and name when a group finishes. It is also raised at once when a
	/// group with no members is played. The name is null for an index that is not in the list.
	/// </summary>
	public Action<int, string> OnTweenGroupFinished;

	/// <summary>
	/// The event shared by all tweeners to see if they are done playing or not
	/// </summary>
	private EventDelegate TweenFinishedDelegate;

	/// <summary>
	/// The dictionary of active groups, when they finish hitting the threshold they will be
	/// removed from this list.
	/// </summary>
	private Dictionary<int, List<UITweener>> ActiveGroups = new Dictionary<int, List<UITweener>>();

	// each entry in this list is a TweenGroup that is finished playing and needs to be removed
	private List<int> GroupsToBeRemoved = new List<int>();

	public TweenGroupController()
	{
		// One delegate instance is shared by every tweener, so the same object can be found again
		// and removed.
		this.TweenFinishedDelegate = new EventDelegate(new EventDelegate.Callback(this.My_UITweenCallback));
	}

	/// <summary>
	/// Only call this from unity callback functions
	/// </summary>
	private void Awake()
	{
		this.PopulateMyTweens(false);
	}

	/// <summary>
	/// check to see if a group name is in the tween group names
	/// </summary>
	public bool DoesGroupExist(string tweenGroupName)
	{
		// Names must match exactly, including case.
		for (int i = 0; i < this._tweenGroups.Length; i++)
		{
			if (this._tweenGroups[i].TweenGroupName.Equals(tweenGroupName))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Given the group name it will return you what the index is
	/// </summary>
	/// <param name="groupName"></param>
	/// <returns></returns>
	public int GetGroupFromName(string groupName)
	{
		// Returns the first matching group. An unknown name gives -1, which normally matches no
		// cached tweener; playing it then logs a warning and reports the group finished straight
		// away.
		for (int i = 0; i < this._tweenGroups.Length; i++)
		{
			if (this._tweenGroups[i].TweenGroupName.Equals(groupName))
			{
				return _tweenGroups[i].TweenGroupIndex;
			}
		}
		Debug.LogError("Trying to find tween group:" + groupName + " which did not exist");
		return -1;
	}

	/// <summary>
	/// Gets the name from the group index number
	/// </summary>
	/// <returns>The name from group.</returns>
	/// <param name="groupIndex">Group index.</param>
	private string GetGroupNameFromIndex(int groupIndex)
	{
		for (int i = 0; i < this._tweenGroups.Length; i++)
		{
			if (this._tweenGroups[i].TweenGroupIndex == groupIndex)
			{
				return this._tweenGroups[i].TweenGroupName;
			}
		}
		Debug.LogError("Trying to get the group name from index which doesn't exist: " + groupIndex);
		return null;
	}

	/// <summary>
	/// Our holder of all of the UITweeners, this can be forced to
	/// repopulate if the new force is true.
	/// </summary>
	/// <param name="force">If set to <c>true</c> force.</param>
	private void PopulateMyTweens(bool force)
	{
		// Reuses the cached list unless it is empty or force is set. Inactive children are
		// included, but only tweeners whose tweenGroup is one of the configured indices.
		if (this.myUITweeners != null && this.myUITweeners.Length > 0 && !force)
		{
			return;
		}
		this.myUITweeners = (from t in this.GetComponentsInChildren<UITweener>(true)
		where this.IsUITweenerInOurGroups(t)
		select t).ToArray<UITweener>();
	}

	/// <summary>
	/// Resets all of the tweens to their original settings, use this when they are
	/// not tied to time scale
	/// </summary>
	public void Reset()
	{
		if (this._tweenGroups != null)
		{
			for (int i = 0; i < this._tweenGroups.Length; i++)
			{
				this.Reset(this._tweenGroups[i].TweenGroupIndex);
			}
		}
	}

	/// <summary>
	/// Simplified method of reset by the actual named string rather than index
	/// </summary>
	/// <param name="groupName">Group name.</param>
	public void Reset(string groupName)
	{
		this.Reset(this.GetGroupFromName(groupName));
	}

	/// <summary>
	/// Given the group number directly, reset all the tweens to their inital state
	/// </summary>
	/// <param name="groupId">Group identifier.</param>
	public void Reset(int groupId)
	{
		// The forced rescan here picks up tweeners added since the last scan.
		this.PopulateMyTweens(true);
		if (this.myUITweeners == null)
		{
			return;
		}
		for (int i = 0; i < this.myUITweeners.Length; i++)
		{
			if (this.myUITweeners[i].tweenGroup == groupId)
			{
				// PlayForward sets the forward direction. The next line then overrides enabled
				// with the group's ActiveOnStartup flag, and ResetToBeginning samples the From
				// end.
				this.myUITweeners[i].PlayForward();
				this.myUITweeners[i].enabled = this.DoesGroupExistAndIsEnabledOnStartup(this.myUITweeners[i].tweenGroup);
				this.myUITweeners[i].ResetToBeginning();
			}
		}
	}

	/// <summary>
	/// checks to see if tween group id is enabled on startup
	/// </summary>
	/// <returns><c>true</c>, if the group exists and is enabled on startup, <c>false</c> otherwise.</returns>
	/// <param name="tweenGroupId">tween group id to check.</param>
	private bool DoesGroupExistAndIsEnabledOnStartup(int tweenGroupId)
	{
		// An index not in the list counts as not enabled, so its tweeners end up disabled.
		for (int i = 0; i < this._tweenGroups.Length; i++)
		{
			if (this._tweenGroups[i].TweenGroupIndex == tweenGroupId)
			{
				return this._tweenGroups[i].ActiveOnStartup;
			}
		}
		return false;
	}

	/// <summary>
	/// Called when a group has finished playing, this will call it's associated functions
	/// </summary>
	/// <param name="groupId"> </param>
	private void GroupHasFinishedPlaying(int groupId)
	{
		if (this.OnTweenGroupFinished != null)
		{
			this.OnTweenGroupFinished(groupId, this.GetGroupNameFromIndex(groupId));
		}
	}

	/// <summary>
	/// Sets the tween to end of it's group.
	/// </summary>
	/// <param name="group">Group.</param>
	public void SetToEnd(string group)
	{
		this.SetToEnd(this.GetGroupFromName(group));
	}

	/// <summary>
	/// Sets the tween to end of it's group.
	/// </summary>
	/// <param name="group">Group.</param>
	public void SetToEnd(int group)
	{
		for (int i = 0; i < this.myUITweeners.Length; i++)
		{
			if (this.myUITweeners[i].tweenGroup == group)
			{
				// In reverse the beginning is the To end, so this samples each tweener at To and
				// leaves it disabled there.
				this.myUITweeners[i].PlayReverse();
				this.myUITweeners[i].ResetToBeginning();
				this.myUITweeners[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// Sets the tween end to current we come back this is meant to be called by the tween
	/// controller to store when the reset position should be
	/// </summary>
	/// <param name="group">Group.</param>
	public void SetTweenEndToCurrent(string group)
	{
		this.SetTweenEndToCurrent(this.GetGroupFromName(group));
	}

	/// <summary>
	/// Sets the tween of a given group to the end. This will leave them at the end position when over
	/// so you can then call Reset.  This is used on the freestyle trick slots.
	/// </summary>
	/// <param name="group">Group.</param>
	public void SetTweenEndToCurrent(int group)
	{
		for (int i = 0; i < this.myUITweeners.Length; i++)
		{
			if (this.myUITweeners[i].tweenGroup == group)
			{
				// Stores the current value as To, so a later play ends at this position.
				this.myUITweeners[i].SetEndToCurrentValue();
			}
		}
	}

	/// <summary>
	/// Sets the tween start to current mostly used in the super tricks
	/// </summary>
	/// <param name="group">Group.</param>
	public void SetTweenStartToCurrent(string group)
	{
		this.SetTweenStartToCurrent(this.GetGroupFromName(group));
	}

	/// <summary>
	/// overload version that will set it based off a group index
	/// </summary>
	/// <param name="group">Group.</param>
	public void SetTweenStartToCurrent(int group)
	{
		for (int i = 0; i < this.myUITweeners.Length; i++)
		{
			if (this.myUITweeners[i].tweenGroup == group)
			{
				this.myUITweeners[i].SetStartToCurrentValue();
			}
		}
	}

	/// <summary>
	/// Plays the tween group forward, the forward direction is when the tweens
	/// only have their To value set.
	/// </summary>
	/// <param name="group"></param>
	/// <param name="dontAutoOnoffInactiveGroups"></param>
	public void PlayTweenGroupForward(string group, bool dontAutoOnoffInactiveGroups)
	{
		this.PlayTweenGroupForward(this.GetGroupFromName(group), dontAutoOnoffInactiveGroups);
	}

	/// <summary>
	/// Group index version of play tween group forward
	/// </summary>
	/// <param name="group"></param>
	/// <param name="dontAutoOnoffInactiveGroups"></param>
	public void PlayTweenGroupForward(int group, bool dontAutoOnoffInactiveGroups)
	{
		// Does not force a rescan. Tweeners added after the cached list was built are only seen
		// after a Reset.
		this.PopulateMyTweens(false);
		this.AssignTweensToGroupFromIndex(group, dontAutoOnoffInactiveGroups, true);
	}

	/// <summary>
	/// Play tweens of a certain group backwards, this only works if the tween has
	/// the To and From set.
	/// </summary>
	public void PlayTweenGroupReverse(string group, bool dontAutoOnoffInactiveGroups)
	{
		this.PlayTweenGroupReverse(this.GetGroupFromName(group), dontAutoOnoffInactiveGroups);
	}

	/// <summary>
	/// Group index version of play tween group reverse
	/// </summary>
	public void PlayTweenGroupReverse(int group, bool dontAutoOnoffInactiveGroups)
	{
		this.PopulateMyTweens(false);
		this.AssignTweensToGroupFromIndex(group, dontAutoOnoffInactiveGroups, false);
	}

	/// <summary>
	/// This is a private function that is called only when the PlayTweenGroup function is called, this will
	/// start the tweens playing.
	/// </summary>
	/// <param name="group"></param>
	private void AssignTweensToGroupFromIndex(int group, bool dontOnOffInactiveGroups, bool forwardsDirection)
	{
		List<UITweener> list = new List<UITweener>();
		for (int i = 0; i < this.myUITweeners.Length; i++)
		{
			// A destroyed tweener stays in the cached array and compares equal to null.
			if (!(this.myUITweeners[i] == null))
			{
				if (this.myUITweeners[i].tweenGroup == group)
				{
					// Removing before adding keeps a single registration of the shared delegate
					// per tweener across repeated plays.
					this.myUITweeners[i].RemoveOnFinished(this.TweenFinishedDelegate);
					this.myUITweeners[i].AddOnFinished(this.TweenFinishedDelegate);
					if (forwardsDirection)
					{
						this.myUITweeners[i].PlayForward();
					}
					else
					{
						this.myUITweeners[i].PlayReverse();
					}
					// Restarts from the start of the chosen direction: From for forward, To for
					// reverse.
					this.myUITweeners[i].ResetToBeginning();
					list.Add(this.myUITweeners[i]);
				}
				else if (dontOnOffInactiveGroups)
				{
					// With the flag set, tweeners of every other group are disabled.
					this.myUITweeners[i].enabled = false;
				}
			}
		}
		if (list.Count == 0)
		{
			Debug.LogWarning(string.Format("Playing a group with no members,{0} this group name not work", group));
			this.GroupHasFinishedPlaying(group);
		}
		else
		{
			// Replaces any earlier entry for this group, so replaying restarts tracking with the
			// full member list.
			this.ActiveGroups.Remove(group);
			this.ActiveGroups.Add(group, list);
		}
	}

	/// <summary>
	/// Called every frame, it will loop through all the active groups and see if they are done yet.
	/// </summary>
	private void Update()
	{
		// A group is finished once none of its remaining members is active in the hierarchy,
		// enabled, of Once style and longer than zero. Looping and ping-pong tweeners therefore
		// never hold a group open.
		foreach (KeyValuePair<int, List<UITweener>> current in this.ActiveGroups)
		{
			List<UITweener> value = current.Value;
			bool flag = false;
			for (int i = 0; i < value.Count; i++)
			{
				UITweener uITweener = value[i];
				if (uITweener.gameObject.activeInHierarchy && uITweener.enabled && uITweener.style == UITweener.Style.Once && uITweener.duration > 0f)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				// Keys are collected here and removed after the loop, because changing the
				// dictionary while enumerating it throws.
				this.GroupsToBeRemoved.Add(current.Key);
			}
		}
		for (int j = 0; j < this.GroupsToBeRemoved.Count; j++)
		{
			this.ActiveGroups.Remove(this.GroupsToBeRemoved[j]);
			this.GroupHasFinishedPlaying(this.GroupsToBeRemoved[j]);
		}
		this.GroupsToBeRemoved.Clear();
	}

	/// <summary>
	/// This is the event that gets attached to the tweener, it checks any time the To value is hit or it ends at the threshold
	/// and thus marks itself ended and then we see if it's group has ended.
	/// </summary>
	private void My_UITweenCallback()
	{
		// UITweener.current is the tweener whose finish event is running. A finished tweener
		// leaves its group's list so Update stops waiting on it.
		if (UITweener.current == null || !this.ActiveGroups.ContainsKey(UITweener.current.tweenGroup))
		{
			return;
		}
		this.ActiveGroups[UITweener.current.tweenGroup].Remove(UITweener.current);
		UITweener.current.RemoveOnFinished(this.TweenFinishedDelegate);
	}

	/// <summary>
	/// Returns if the UITween group is in ours or not
	/// </summary>
	/// <param name="tweener"></param>
	/// <returns>True if the tweener's group is one of ours.</returns>
	private bool IsUITweenerInOurGroups(UITweener tweener)
	{
		// Membership is decided by index only; names play no part.
		return this._tweenGroups.Count((TweenGroupController.TweenGroup a) => a.TweenGroupIndex == tweener.tweenGroup) > 0;
	}

	/// <summary>
	/// Contains the group name,index and activeonstartup well playing
	/// </summary>
	[Serializable]
	public class TweenGroup
	{
		/// <summary>
		/// The name of the tween group, this should be something like ShowFullUI_Group
		/// Alphanum no funny characters!
		/// </summary>
		public string TweenGroupName;

		/// <summary>
		/// this should be a single number that is unique to this group
		/// </summary>
		public int TweenGroupIndex;

		/// <summary>
		/// Whether this group's tweens are left enabled when the group is reset.
		/// </summary>
		public bool ActiveOnStartup;
	}
}
