/// <summary>
/// Lays out a vertical column of store sections each time the parent screen is pushed. Each
/// StorePanelGroup is activated and populated, sized to its grid, then stacked below the previous
/// one. Every group gets ActivatePages as its refresh callback, so a refresh from any group
/// repopulates all of them and recomputes the layout.
/// </summary>
public class StorePanel : global::MainMenuPanelController
{
	[global::UnityEngine.SerializeField]
	private global::StorePanelGroup[] m_PageSections;
	[global::UnityEngine.SerializeField]
	private float m_SectionSpacing;

	public override bool AllowMessageManagerMessages
	{
		get
		{
			return true;
		}
	}

	public override string MessageManagerSpaceName
	{
		get
		{
			return global::jf.axu(375681411);
		}
	}

	public override void OnParentScreenPushed()
	{
		base.OnParentScreenPushed();
		this.ActivatePages();
	}

	private void ActivatePages()
	{
		for (int i = 0; i < this.m_PageSections.Length; i++)
		{
			this.m_PageSections[i].ActivatePage();
			this.m_PageSections[i].SetItemRefreshCallback(new global::System.Action(this.ActivatePages));
		}
		this.CalculateSectionBounds();
	}

	[global::UnityEngine.ContextMenu("Recalculate Bounds")]
	private void CalculateSectionBounds()
	{
		float sectionOffset = 0f;
		float previousExtent = 0f;
		for (int i = 0; i < this.m_PageSections.Length; i++)
		{
			float gridHeight = this.m_PageSections[i].CalculateGridHeight();
			global::UIWidget widget = this.m_PageSections[i].GetComponent<global::UIWidget>();
			widget.height = (int)gridHeight;
			global::UnityEngine.Bounds bounds = widget.CalculateBounds();
			if (i > 0)
			{
				// Extents are half heights, so each step equals the previous half height plus the
				// current half height plus spacing. For example, half heights of 100 and 60 with
				// spacing 20 place the second section at y -180.
				sectionOffset += bounds.extents.y + previousExtent + this.m_SectionSpacing;
			}
			previousExtent = bounds.extents.y;
			global::UnityEngine.Vector3 localPosition = widget.transform.localPosition;
			localPosition.y = -sectionOffset;
			widget.transform.localPosition = localPosition;
		}
	}
}
