/// <summary>
/// Base class for one store section that fills a UIGrid with tiles. Subclasses override Populate,
/// build tiles with CreateTile and finish with PopulationComplete so the grid repositions.
/// ActivatePage shows and populates the section, DeactivatePage empties and hides it, and buy
/// clicks start a purchase through the StoreManager singleton.
/// </summary>
public class StorePanelGroup : global::UnityEngine.MonoBehaviour
{
	[global::UnityEngine.SerializeField]
	private global::UnityEngine.GameObject m_HeaderTemplate;
	[global::UnityEngine.SerializeField]
	protected global::UnityEngine.GameObject m_TileTemplate;
	[global::UnityEngine.SerializeField]
	protected global::UIGrid m_Grid;
	protected global::System.Action m_ItemRefreshCallback;

	public bool IsGroupActive
	{
		get
		{
			return base.gameObject.activeSelf;
		}
	}

	public void ClearGrid()
	{
		global::NGUITools.DestroyChildren(this.m_Grid.transform);
		this.PopulationComplete();
	}

	protected virtual void Populate()
	{
	}

	protected void PopulationComplete()
	{
		this.m_Grid.onReposition = new global::UIGrid.OnReposition(this.OnGridRepositioned);
		this.m_Grid.repositionNow = true;
		this.m_Grid.Reposition();
	}

	private void OnGridRepositioned()
	{
	}

	public void SetItemRefreshCallback(global::System.Action action)
	{
		this.m_ItemRefreshCallback = action;
	}

	public void RefreshStorePages()
	{
		// SetItemRefreshCallback must have run first, because the callback is invoked without a
		// null check.
		this.m_ItemRefreshCallback();
	}

	protected virtual global::UnityEngine.GameObject CreateTile(string name = null)
	{
		// Each tile is parented to the grid at unit scale and moved to a fixed named layer. A null
		// name keeps the name Unity gives the instantiated object.
		global::UnityEngine.GameObject tile = global::UnityEngine.Object.Instantiate<global::UnityEngine.GameObject>(this.m_TileTemplate);
		global::UnityEngine.Transform tileTransform = tile.transform;
		tileTransform.parent = this.m_Grid.transform;
		tileTransform.localScale = global::UnityEngine.Vector3.one;
		tile.layer = global::UnityEngine.LayerMask.NameToLayer(global::jf.axu(375728045));
		if (name != null)
		{
			tile.name = name;
		}
		return tile;
	}

	public void ActivatePage()
	{
		base.gameObject.SetActive(true);
		this.Populate();
	}

	public void DeactivatePage()
	{
		this.ClearGrid();
		base.gameObject.SetActive(false);
	}

	public virtual void OnBuyButtonClicked(global::UnityEngine.Transform itemTransform, global::SelnoRelClient.Store.Core.StoreItem item)
	{
		global::StoreManager storeManager = global::StoreManager.instance;
		// No failure handler is passed; on success, the next queued card pack screen is tried.
		storeManager.PurchaseAtUITransform(itemTransform, item, new global::BrivaRo.Store.StoreManagerBase.SuccessHandler(global::StorePanelGroup.OnItemPurchased), null);
	}

	public float CalculateGridHeight()
	{
		// Rows round up; for example, 7 tiles at 3 per line give 3 rows. With cellHeight 200 and
		// the grid at y -40, the height is 600 plus a margin of 73, so 673.
		float rowCount = global::UnityEngine.Mathf.Ceil((float)this.m_Grid.transform.childCount / (float)this.m_Grid.maxPerLine);
		float margin = 33f - this.m_Grid.transform.localPosition.y;
		return this.m_Grid.cellHeight * rowCount + margin;
	}

	private static void OnItemPurchased(global::SelnoRelClient.Store.Core.StoreItem purchasedItem)
	{
		global::UISingletonScreen<global::OpenCardPackScreen>.Instance.TryShowNextPackInQueue(false, null);
	}
}
