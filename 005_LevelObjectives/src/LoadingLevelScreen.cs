/*
 * Singleton UI screen named after its game object, with no behaviour of its own.
 */
using UnityEngine;

public class LoadingLevelScreen : UISingletonScreen<LoadingLevelScreen>
{
	protected override string m_ScreenName { get { return this.name; } }
}
