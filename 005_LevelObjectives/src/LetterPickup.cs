/*
 * A pickup that carries a letter and broadcasts itself through a static event when collected. On
 * enable it deactivates its own object unless the level objective manager reports an active
 * word-pickup objective instance.
 */
using System;

public class LetterPickup : PickupBase
{
	public char Letter;

	private static Action<LetterPickup> s_OnLetterPickup;

	public static event Action<LetterPickup> OnLetterPickup
	{
		add
		{
			// Retries the compare-exchange until no other thread has changed the delegate between
			// the read and the swap, so concurrent subscriptions do not overwrite each other.
			Action<LetterPickup> action = s_OnLetterPickup;
			Action<LetterPickup> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange(ref s_OnLetterPickup, (Action<LetterPickup>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<LetterPickup> action = s_OnLetterPickup;
			Action<LetterPickup> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange(ref s_OnLetterPickup, (Action<LetterPickup>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		if (!SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectives.LevelObjectiveMgr>().HasActiveObjectiveInstance<LevelObjectives.WordPickupObjInstance>())
		{
			base.gameObject.SetActive(false);
		}
	}

	public override void OnPickup()
	{
		base.OnPickup();
		if (s_OnLetterPickup != null)
		{
			// Handlers receive this pickup, so they can read its Letter.
			s_OnLetterPickup(this);
		}
	}
}
