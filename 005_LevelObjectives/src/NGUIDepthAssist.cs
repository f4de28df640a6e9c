/// <summary>
/// The relevance of this script has been reduced significantly by being able to set up WidgetIdAssignmentHandler method.
/// Now the only thing this script really does is set up widget IDs for children of panels it attaches to.
/// </summary>

using UnityEngine;

public class NGUIDepthAssist
{
	/// <summary>
	/// Depths are adjusted before the object is attached.
	/// </summary>
	public static void ObjectAttachDepth(Transform command, Transform parent = null)
	{
		if (parent != null)
		{
			DepthAdjuster(command, parent);
		}
		Generic.ObjectAttach(command, parent);
    }

	// Adjust the widget id by using the parent panel depth
	private static void DepthAdjuster(Transform client, Transform parent)
	{
		// Check the parent(transform) as a known panel
		UIPanel uiPanel = parent.GetComponent<UIPanel>();

		// If it's a panel start here and go down the hiearchy
		if (uiPanel != null)
		{
			// Found directly under a panel: every panel in client, including inactive ones, is
			// offset by that panel's depth, e.g. 5 plus a parent depth of 10 gives 15.
			UIPanel[] widgetsChildren = client.GetComponentsInChildren<UIPanel>(true);

			if (widgetsChildren != null || widgetsChildren.Length > 0)
			{
				for (int j = 0; j < widgetsChildren.Length; j++)
				{
					widgetsChildren[j].depth += uiPanel.depth;
				}
			}
		}
		else
		{
			// Else go up the hierarchy until find a panel
			UIPanel[] widgetsParent = parent.GetComponentsInParent<UIPanel>(true);
	
			if (widgetsParent != null && widgetsParent.Length > 0)
			{
				UIPanel uiPanelFound = widgetsParent[0];
				if (uiPanelFound != null)
				{
					DepthAdjuster(client, uiPanelFound.transform);
				}
			}
		}
	}

	/// <summary>
	/// GetComponentsInChildren includes the client itself, so a root panel also appears in the loop
	/// below and gets the offset twice.
	/// </summary>
	private static void DepthAdjuster(Transform client, int depth)
	{
		UIPanel[] widgetsChildren = client.GetComponentsInChildren<UIPanel>(true);
		UIPanel widgetRoot = client.GetComponent<UIPanel>();

		if (widgetRoot != null)
    	{
            widgetRoot.depth += depth;
		}

		if (widgetsChildren != null || widgetsChildren.Length > 0)
		{
			for (int j = 0; j < widgetsChildren.Length; j++)
			{
				widgetsChildren[j].depth += depth;
			}
		}
	}
}
