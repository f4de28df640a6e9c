/*
 * Describes one theme as an identifier, an effects-name prefix and one resource context, and
 * exposes that context's names for lookup and validation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region ThemeData

[Serializable]
public class ThemeData : ValidationUtility.IValidatable
{
	public static ThemeEnum[] kAllThemes = new ThemeEnum[1];

    public string identifier;

    #region Effects
    [SerializeField, Tooltip("This should match the prefix of the theme's effect names in EffectsManager that match the theme. eg Tokyo or Vegas ")]
	public string transitionEffectsPrefix;
    #endregion

    #region Theme data contexts
	[UnityEngine.Serialization.FormerlySerializedAs("day")][Header("~ Theme Contexts~")] public ResourceMan.Context themeContext;

	#endregion



	#region Get unique contexts
	/// <summary>
	/// The list always ends up with one entry, the theme context, since it starts empty.
	/// </summary>
	public List<ResourceMan.Context> GetUniqueContexts() {
		List<ResourceMan.Context> l = new List<ResourceMan.Context>();

		if (!l.Contains(themeContext))
		{
			l.Add(themeContext);
		}

		return l;
	}

	/// <summary>
	/// Flattens every context's names, keeping the first occurrence of each, so a context listing
	/// a, b, a yields a, b.
	/// </summary>
	public List<string> GetUniqueThemeNames() {
		List<ResourceMan.Context> u = GetUniqueContexts();
		List<string> s = new List<string>();

		for(int x = 0; x < u.Count; x++) {
			ResourceMan.Context context = u[x];
			for (int i = 0; i < context.count; i++) {
				if (!s.Contains(context[i])) {
					s.Add(context[i]);
				}
			}
		}

		return s;
	}

	#endregion


	public ResourceMan.Context FindTrackLayerVisualisation(string a) {
		// Exact, case-sensitive match; any other name gets null.
		if (a == identifier) {
			return themeContext;
		}

		return null;
	}


	#region Validation

	public void RunValidation() {
		// A theme whose context holds no names fails validation.
		if (themeContext.count == 0) {
			throw new ValidationException(jf.axu(375682677), null, null);
		}
	}

	#endregion
}
#endregion
