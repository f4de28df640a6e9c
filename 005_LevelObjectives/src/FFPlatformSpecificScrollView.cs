/*
 * Extends the scroll view so that, each time it is enabled in play mode, it clones one of two
 * pairs of scroll bar prefabs: the mouse pair when a mouse is present, otherwise the touch pair.
 * It also applies the show condition that goes with that pair. CreateScrollBars first removes any
 * bars it made earlier, then clones the prefabs under a chosen parent and anchors them to the
 * right and bottom edges of an attach widget. It can also shrink that widget's panel by the bars'
 * thickness. DestroyPotentialChildren undoes the shrink by the size of the bars it destroys, so
 * repeated enables do not keep shrinking the panel.
 */
using UnityEngine;

public class FFPlatformSpecificScrollView : UIScrollView
{
	[SerializeField]
	UIProgressBar _mouseScrollBarHorizontal;

	[SerializeField]
	UIProgressBar _mouseScrollBarVertical;

	[SerializeField]
	ShowCondition _mouseShowCondition;

	[SerializeField]
	UIProgressBar _touchScrollBarHorizontal;

	[SerializeField]
	UIProgressBar _touchScrollBarVertical;

	[SerializeField]
	ShowCondition _touchShowCondition;

	[SerializeField]
	Transform _generatedScrollBarParent;

	[SerializeField]
	Transform _scrollBarAttachWidget;

	[SerializeField]
	bool _insetAttachPanel;

	/// <summary>
	/// Raised at the end of CreateScrollBars with the horizontal and vertical bars; either argument
	/// may be null when that axis has no prefab.
	/// </summary>
	public System.Action<UIProgressBar, UIProgressBar> OnScrollBarInstantiated;

	protected override void OnEnable ()
	{
		// Runs before base.OnEnable, so horizontalScrollBar and verticalScrollBar already hold the
		// new clones when the base enable code runs.
		CreatePlatformSpecificBars ();

		base.OnEnable();
	}

	public void CreatePlatformSpecificBars()
	{
		// Only acts in play mode; in the editor the context menu entries call the mouse or touch
		// variant directly.
		if ( Application.isPlaying )
		{
			if ( Input.mousePresent )
			{
				CreateMouseScrollBars();
			}
			else
			{
				CreateTouchScrollBars();
			}
		}
	}

	[ContextMenu("Create Mouse Scroll Bars")]
	void CreateMouseScrollBars()
	{
		CreateScrollBars( _mouseScrollBarHorizontal, _mouseScrollBarVertical );

		// The bar set and the show condition are switched together, so each platform keeps its own
		// visibility rule.
		showScrollBars = _mouseShowCondition;
	}

	[ContextMenu("Create Touch Scroll Bars")]
	void CreateTouchScrollBars()
	{
		CreateScrollBars( _touchScrollBarHorizontal, _touchScrollBarVertical );

		showScrollBars = _touchShowCondition;
	}

	void CreateScrollBars( UIProgressBar hbarReference, UIProgressBar vbarReference )
	{
		// Clears bars from a previous call first, which also restores any panel inset they caused,
		// before new bars and a new inset are applied.
		DestroyPotentialChildren ();

		if ( hbarReference != null )
		{
			// A null prefab skips that axis, so no new bar is cloned for it.
			horizontalScrollBar = Instantiate ( hbarReference );
			Generic.ObjectAttach ( horizontalScrollBar.transform, _generatedScrollBarParent );
		}
	
		if ( vbarReference != null )
		{
			verticalScrollBar = Instantiate ( vbarReference );
			Generic.ObjectAttach ( verticalScrollBar.transform, _generatedScrollBarParent );
		}

		// Insets are negative thicknesses, taking the larger of background and foreground: a
		// vertical bar with background width 20 and foreground width 12 gives insetX = min(-20,
		// -12) = -20.
		float insetX = 0f;
		float insetY = 0f;

		if ( verticalScrollBar != null )
		{
			if ( verticalScrollBar.backgroundWidget != null )
			{
				// Anchors left to the attach widget's right edge and right to that edge plus the
				// widget's own width, bottom at 0 and top at 1, giving a full-height strip along
				// the right side.
				verticalScrollBar.backgroundWidget.SetAnchor ( _scrollBarAttachWidget.gameObject, 1f, 0, 0f, 0, 1f, verticalScrollBar.backgroundWidget.width, 1f, 0 );
				insetX = -verticalScrollBar.backgroundWidget.width;
			}

			if ( verticalScrollBar.foregroundWidget != null )
			{
				verticalScrollBar.foregroundWidget.SetAnchor ( _scrollBarAttachWidget.gameObject, 1f, 0, 0f, 0, 1f, verticalScrollBar.foregroundWidget.width, 1f, 0 );
				insetX = Mathf.Min ( insetX, -verticalScrollBar.foregroundWidget.width );
			}
		}

		if ( horizontalScrollBar != null )
		{
			if ( horizontalScrollBar.backgroundWidget != null )
			{
				// Anchors bottom at the attach widget's bottom minus the bar height and top at
				// that bottom, full width, giving a strip along the bottom edge.
				horizontalScrollBar.backgroundWidget.SetAnchor ( _scrollBarAttachWidget.gameObject
				                                                , 0f, 0, 0f, -horizontalScrollBar.backgroundWidget.height
				                                                , 1f, 0, 0f, 0 );
				insetY = -horizontalScrollBar.backgroundWidget.height;
			}

			if ( horizontalScrollBar.foregroundWidget != null )
			{
				horizontalScrollBar.foregroundWidget.SetAnchor ( _scrollBarAttachWidget.gameObject
				                                                , 0f, 0, 0f, -horizontalScrollBar.foregroundWidget.height
				                                                , 1f, 0, 0f, 0 );
				insetY = Mathf.Min ( insetY, -horizontalScrollBar.foregroundWidget.height );
			}
		}

		// Shrinks the panel so the bars fit beside it. With insetX -20 and insetY -16, an anchored
		// panel gets rightAnchor.absolute reduced by 20 and bottomAnchor.absolute raised by 16. An
		// unanchored panel's clip width and height shrink by 20 and 16; the int casts drop any
		// fraction.
		if ( _insetAttachPanel )
		{
			UIPanel panel = _scrollBarAttachWidget.GetComponent<UIPanel> ();
			if ( panel != null )
			{
				if ( panel.isAnchored )
				{
					panel.rightAnchor.absolute += (int)insetX;
					panel.bottomAnchor.absolute -= (int)insetY;
				}
				else
				{
					panel.SetRect ( panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z + insetX, panel.baseClipRegion.w + insetY );
				}
			}
		}

		if ( OnScrollBarInstantiated != null )
		{
			OnScrollBarInstantiated( horizontalScrollBar, verticalScrollBar );
		}
	}

	[ContextMenu("Destroy Scroll Bars")]
	void DestroyPotentialChildren()
	{
		// Positive thicknesses, again the larger of background and foreground, so the panel change
		// below mirrors the inset applied in CreateScrollBars.
		float removedX = 0f;
		float removedY = 0f;

		// Play mode uses deferred Destroy and clears the fields; edit mode must use
		// DestroyImmediate, which Unity requires outside play mode.
		if ( Application.isPlaying )
		{
			if ( horizontalScrollBar != null )
			{
				if ( horizontalScrollBar.backgroundWidget != null )
				{
					removedY = horizontalScrollBar.backgroundWidget.height;
				}
				if ( horizontalScrollBar.foregroundWidget != null )
				{
					removedY = Mathf.Max ( removedY, horizontalScrollBar.foregroundWidget.height );
				}
				Destroy ( horizontalScrollBar.gameObject );
				horizontalScrollBar = null;
			}

			if ( verticalScrollBar != null )
			{
				if ( verticalScrollBar.backgroundWidget != null )
				{
					removedX = verticalScrollBar.backgroundWidget.width;
				}
				if ( verticalScrollBar.foregroundWidget != null )
				{
					removedX = Mathf.Max ( removedX, verticalScrollBar.foregroundWidget.width );
				}
				Destroy ( verticalScrollBar.gameObject );
				verticalScrollBar = null;
			}
		}
		else
		{
			if ( horizontalScrollBar != null )
			{
				if ( horizontalScrollBar.backgroundWidget != null )
				{
					removedY = horizontalScrollBar.backgroundWidget.height;
				}
				if ( horizontalScrollBar.foregroundWidget != null )
				{
					removedY = Mathf.Max ( removedY, horizontalScrollBar.foregroundWidget.height );
				}
				DestroyImmediate ( horizontalScrollBar.gameObject );
			}
			
			if ( verticalScrollBar != null )
			{
				if ( verticalScrollBar.backgroundWidget != null )
				{
					removedX = verticalScrollBar.backgroundWidget.width;
				}
				if ( verticalScrollBar.foregroundWidget != null )
				{
					removedX = Mathf.Max ( removedX, verticalScrollBar.foregroundWidget.width );
				}
				DestroyImmediate ( verticalScrollBar.gameObject );
			}
		}

		// When no bars existed, both removed values stay 0 and the panel is left as it was.
		if ( _insetAttachPanel )
		{
			UIPanel panel = _scrollBarAttachWidget.GetComponent<UIPanel> ();
			if ( panel != null )
			{
				if ( panel.isAnchored )
				{
					panel.rightAnchor.absolute += (int)removedX;
					panel.bottomAnchor.absolute -= (int)removedY;
				}
				else
				{
					// Adding the removed thickness back to the clip width and height restores the
					// size taken away by the earlier inset.
					panel.SetRect ( panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z + removedX, panel.baseClipRegion.w + removedY );
				}
			}
		}
	}
}
