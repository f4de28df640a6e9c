/*
 * Turns a configured set of named buttons on or off as the primary connectivity monitor reports
 * the connection going up or down. Update polls until that monitor exists, subscribes both
 * handlers, then disables itself. Each handler looks up every name and switches that button's 2D
 * collider.
 */
using SelnoRelClient;
using UnityEngine;

public class UIConnectivityBridge : SingletonMonoBehaviour<UIConnectivityBridge>
{
    [Tooltip("Names of Managed buttons which should be disabled when offline")]
    public string[] OnlineOnlyButtons = new string[0];

    void Start()
    {
        
    }

    void Update ()
    {
        if (ConnectivityMonitor.Primary != null)
        {
            ConnectivityMonitor.Primary.OnConnectionUp += OnConnectionUp;
            ConnectivityMonitor.Primary.OnConnectionDown += OnConnectionDown;
            
            // Disabling the component ends the polling, so the handlers are added only once.
            this.enabled=false;
        }
    }

    public void OnConnectionUp(BasicSelnoRelter caller)
    {
        core_SetButtonsEnabled(true);
    }

    public void OnConnectionDown(BasicSelnoRelter caller)
    {
        core_SetButtonsEnabled(false);
    }


    void core_SetButtonsEnabled(bool enabled)
    {
        for (int i = 0; i < OnlineOnlyButtons.Length; i++)
        {
            UIButton button = UI.Instance.GetButton(OnlineOnlyButtons[i]);
            
            // A name with no matching button is logged and skipped; the remaining buttons are
            // still updated.
            if (button == null)
            {
                Debug.LogError("Attempted to (" + (enabled ? "enable" : "disable") + ") the button: "  + OnlineOnlyButtons[i] + ", but this button was not found.");
                continue;
            }
            
            EnableButton(button, enabled);
        }
    }
    
    public static void EnableButton(UIButton button, bool enabled)
    {
        // So I EnableButton is called before Awake on the buttons you'll get a NullReferenceException, 
        //      so Disable all the buttons via game object then re-Enable to trigger the awake, the re-set their enabled.
        bool wasActive = button.gameObject.activeInHierarchy;

        if (wasActive)
        {
            button.gameObject.SetActive(false);
        }

        // Only the BoxCollider2D changes, so the button stays visible while its collider is off. A
        // button inactive in the hierarchy gets its collider set without being toggled.
        button.gameObject.GetComponent<BoxCollider2D>().enabled = enabled;

        if (wasActive)
        {
            button.gameObject.SetActive(true); 
        }
    }
}
