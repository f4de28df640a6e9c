/*
 * Attaches every camera effect component type listed in FXEffects to the main camera, disabled,
 * and lets debug code switch them on one at a time. Start must run first: it adds the components
 * and registers a MoonBug menu entry whose callback toggles IsActive and shows or hides a UI
 * panel. NextFilter, PrevFilter and ClearFilter move FXEffectsIndex through the list, wrapping at
 * both ends. ClearCurrentFilter always disables the old effect before another is enabled, so at
 * most one effect is on.
 */
using System;
using UnityEngine;

public class DebugCameraFXManager : SingletonMonoBehaviour<DebugCameraFXManager>
{
	private bool IsActive;
	/// <summary>
	/// Type names. Start resolves each with Type.GetType, and GetComponent later finds it by name.
	/// Array order sets the cycling order.
	/// </summary>
	private string[] FXEffects = new string[]
	{
		jf.axu(375768050),
		jf.axu(375767978),
		jf.axu(375767951),
		jf.axu(375767917),
		jf.axu(375767872),
		jf.axu(375767865),
		jf.axu(375767830),
		jf.axu(375767284),
		jf.axu(375767213),
		jf.axu(375767171),
		jf.axu(375767137),
		jf.axu(375767109),
		jf.axu(375767099),
		jf.axu(375767533),
		jf.axu(375767507),
		jf.axu(375767477),
		jf.axu(375767404),
		jf.axu(375767360),
		jf.axu(375767335),
		jf.axu(375767300),
		jf.axu(375768827),
		jf.axu(375768786),
		jf.axu(375768715),
		jf.axu(375768681),
		jf.axu(375768646),
		jf.axu(375768638),
		jf.axu(375768596),
		jf.axu(375769024),
		jf.axu(375769016),
		jf.axu(375768977),
		jf.axu(375768911),
		jf.axu(375768870),
		jf.axu(375768848),
		jf.axu(375768267),
		jf.axu(375768226),
		jf.axu(375768218),
		jf.axu(375768183),
		jf.axu(375768101),
		jf.axu(375768080),
		jf.axu(375768524),
		jf.axu(375768486),
		jf.axu(375768476),
		jf.axu(375768436),
		jf.axu(375768365),
		jf.axu(375768326),
		jf.axu(375769848),
		jf.axu(375769810),
		jf.axu(375769780),
		jf.axu(375769710),
		jf.axu(375769669),
		jf.axu(375769657),
		jf.axu(375769619),
		jf.axu(375770059),
		jf.axu(375770030),
		jf.axu(375769999),
		jf.axu(375769955),
		jf.axu(375769921),
		jf.axu(375769889),
		jf.axu(375769860),
		jf.axu(375769316),
		jf.axu(375769305),
		jf.axu(375769273),
		jf.axu(375769240),
		jf.axu(375769211),
		jf.axu(375769177),
		jf.axu(375769137),
		jf.axu(375769582),
		jf.axu(375769551),
		jf.axu(375769516),
		jf.axu(375769487),
		jf.axu(375769440),
		jf.axu(375769415),
		jf.axu(375769394),
		jf.axu(375770857),
		jf.axu(375770820),
		jf.axu(375770801),
		jf.axu(375770720),
		jf.axu(375770715),
		jf.axu(375770660),
		jf.axu(375770625),
		jf.axu(375771110),
		jf.axu(375771077),
		jf.axu(375771071),
		jf.axu(375771031),
		jf.axu(375770955),
		jf.axu(375770965),
		jf.axu(375770889),
		jf.axu(375770338),
		jf.axu(375770310),
		jf.axu(375770272),
		jf.axu(375770242),
		jf.axu(375770208),
		jf.axu(375770180)
	};
	/// <summary>
	/// -1 means no effect is enabled. Otherwise it is the array index of the one enabled effect.
	/// </summary>
	private int FXEffectsIndex = -1;
	private int menuId = -1;
	private void Start()
	{
		// Without a main camera, Start adds no components and registers no menu entry.
		if (Camera.main != null && Camera.main.transform != null && Camera.main.transform.gameObject != null)
		{
			for (int i = 0; i < FXEffects.Length; i++)
			{
				Behaviour behaviour = (Behaviour)Camera.main.transform.gameObject.AddComponent(Type.GetType(FXEffects[i]));
				// Each effect starts disabled, so none renders until the user picks it.
				behaviour.enabled = false;
			}
			// The label is one fixed prefix plus one of two suffixes chosen by IsActive.
			menuId = MoonBug.AddFunction(-1, jf.axu(375770170) + ((!IsActive) ? jf.axu(375770142) : jf.axu(375770113)), OnMenuFunction);
		}
	}
	void OnMenuFunction()
	{
		IsActive = !IsActive;
		// The old entry is removed before a new one is added with the updated label, so the menu
		// keeps only one entry for this toggle.
		if (menuId != -1)
		{
			MoonBug.RemoveFunction(menuId);
		}
		menuId = MoonBug.AddFunction(-1, jf.axu(375770170) + ((!IsActive) ? jf.axu(375770142) : jf.axu(375770113)), OnMenuFunction);
		UI.Instance.DisplayPanel(jf.axu(375770132), IsActive);
	}
	void Update()
	{
	}
	public void NextFilter()
	{
		ClearCurrentFilter();
		// Going past the last index wraps to 0. From -1 (no effect), the first call enables index
		// 0.
		FXEffectsIndex++;
		if (FXEffectsIndex >= FXEffects.Length)
		{
			FXEffectsIndex = 0;
		}
		// This needs Start to have added the components to the current Camera.main. GetComponent
		// looks them up by type name.
		Behaviour behaviour = (Behaviour)Camera.main.transform.gameObject.GetComponent(FXEffects[FXEffectsIndex]);
		behaviour.enabled = true;
	}
	public void PrevFilter()
	{
		ClearCurrentFilter();
		// From -1, the index becomes -2. That is below 0, so it wraps to Length - 1, the last
		// effect.
		FXEffectsIndex--;
		if (FXEffectsIndex < 0)
		{
			FXEffectsIndex = FXEffects.Length - 1;
		}
		Behaviour behaviour = (Behaviour)Camera.main.transform.gameObject.GetComponent(FXEffects[FXEffectsIndex]);
		behaviour.enabled = true;
	}
	public void ClearFilter()
	{
		ClearCurrentFilter();
		// Resetting to -1 means the next NextFilter starts at index 0 and the next PrevFilter
		// starts at the last effect.
		FXEffectsIndex = -1;
	}
	private void ClearCurrentFilter()
	{
		// The range check skips the -1 "none enabled" state, so no component is looked up.
		if (FXEffectsIndex >= 0 && FXEffectsIndex < FXEffects.Length)
		{
			Behaviour behaviour = (Behaviour)Camera.main.transform.gameObject.GetComponent(FXEffects[FXEffectsIndex]);
			behaviour.enabled = false;
		}
	}
}
