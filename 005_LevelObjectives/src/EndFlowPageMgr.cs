/*
 * Runs a chain of end-of-run pages. PushEndFlow pushes the pages from last to first so the first
 * page ends on top, makes the manager their delegate, and stores the final page and a callback.
 * Each page's Next calls Continue. Earlier pages just hide, revealing the next, and the final page
 * clears the state and fires the callback. A second chain throws while one is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EndFlowPage : UIScreen
{
	public interface IDelegate
	{
		void Continue(EndFlowPage last);
	}

	private IDelegate m_Delegate;

	public virtual void Next()
	{
		m_Delegate.Continue(this);
	}

	protected override void BackButton()
	{
		Next();
	}

	public void SetDelegate(IDelegate thisDelegate)
	{
		m_Delegate = thisDelegate;
	}
}
public class EndFlowPageMgr : SingletonMonoBehaviour<EndFlowPageMgr>, EndFlowPage.IDelegate
{
	[Tooltip("Add EndFlowPages in any order, this just allows the pages to be accessible from code")]
	[SerializeField]
	private EndFlowPage[] m_AllPages;

	private EndFlowPage m_VisiblePage;

	private Action<EndFlowPage> m_Callback;

	/// <summary>
	/// Matches the exact runtime type, not subclasses, and returns null when no listed page has
	/// that type.
	/// </summary>
	public T GetEndFlowPage<T>() where T : EndFlowPage
	{
		Type typeFromHandle = typeof(T);
		for (int i = 0; i < m_AllPages.Length; i++)
		{
			if (m_AllPages[i].GetType() == typeFromHandle)
			{
				return (T)m_AllPages[i];
			}
		}
		return (T)null;
	}

	/// <summary>
	/// menuChain must not be empty, because its last entry becomes the page that ends the flow.
	/// </summary>
	public void PushEndFlow(IList<EndFlowPage> menuChain, Action<EndFlowPage> callback)
	{
		if (m_VisiblePage != null)
		{
			throw new Exception("Another EndFlow is already in progress");
		}
		m_VisiblePage = menuChain[menuChain.Count - 1];
		m_Callback = callback;
		int num = menuChain.Count;
		while (--num >= 0)
		{
			menuChain[num].SetDelegate(this);
			UIScreenBase.PushWithoutShowing(menuChain[num]);
		}
		UIScreenBase.ShowTopStack();
	}

	void EndFlowPage.IDelegate.Continue(EndFlowPage last)
	{
		if (m_VisiblePage == last)
		{
			last.SetDelegate(null);
			m_VisiblePage = null;
			// The callback is cleared before it runs, so the callback can start a new chain.
			Action<EndFlowPage> callback = m_Callback;
			m_Callback = null;
			callback(last);
		}
		else
		{
			last.HideMenu();
		}
	}
}
