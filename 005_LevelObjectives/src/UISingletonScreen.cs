using UnityEngine;

/// <summary>
/// A screen of which the scene holds one. Instance is set when the screen wakes; before that, or
/// while its panel is hidden, it is looked up in the scene, inactive panels included.
/// </summary>
public class UISingletonScreen<T> : UIScreen where T : UIScreen
{
    // Static Variables
    private static T sm_Instance = null;

    public static T Instance
    {
        get
        {
            if (sm_Instance == null)
            {
                sm_Instance = FindScreen();
            }
            return sm_Instance;
        }
    }

    public override void Awake()
    {
        base.Awake();
        sm_Instance = this as T;
    }

    /// <summary>
    /// An active screen is found directly. A screen that has not woken yet sits on, above or under
    /// one of the panels the UI registers, and those include the hidden ones.
    /// </summary>
    private static T FindScreen()
    {
        T screen = FindObjectOfType<T>();
        if (screen != null)
        {
            return screen;
        }

        UI ui = SingletonMonoBehaviour<UI>.Instance;
        // The registry is built in the UI's Awake; until then it has no panel lists.
        if (ui == null || ui.GetActivePanels() == null)
        {
            return null;
        }

        UIPanel[] panels = ui.GetAllPanels();
        for (int i = 0; i < panels.Length; ++i)
        {
            screen = panels[i].GetComponentInParent<T>(true);
            if (screen == null)
            {
                screen = panels[i].GetComponentInChildren<T>(true);
            }
            if (screen != null)
            {
                return screen;
            }
        }
        return null;
    }
}
