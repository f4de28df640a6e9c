/*
 * Base for components that stand in for a prefab. In play mode, Start clones the prefab under this
 * object, keeps the clone's T component as Instance and calls the subclass's UpdateInstance. In
 * edit mode, Update keeps this widget's size equal to the prefab widget's size.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIWidget)), ExecuteInEditMode]
public abstract class UIPlaceholderBase<T> : MonoBehaviour where T : Component
{
	[SerializeField]
	private T m_Prefab;

	private T m_Instance;

	public T Prefab
	{
		get
		{
			return m_Prefab;
		}
	}

	public T Instance
	{
		get
		{
			return m_Instance;
		}
	}

	protected void CreatePrefab()
	{
		if (Prefab == null)
		{
			Debug.LogError(string.Format("Prefab not assigned to '{0}' '{1}'", base.name, GetType().Name), base.gameObject);
			return;
		}
		// Instance stays null until this point, so UpdateInstance runs only after it has been set.
		GameObject instanceObject = UnityEngine.Object.Instantiate(((Component)Prefab).gameObject);
		Generic.ObjectAttach(instanceObject.transform, base.transform);
		m_Instance = instanceObject.GetComponent<T>();
		UpdateInstance();
	}

	private void UpdatePrefabPlaceholder()
	{
		UIWidget prefabWidget = ((Component)Prefab).GetComponent<UIWidget>();
		UIWidget placeholderWidget = GetComponent<UIWidget>();
		if (prefabWidget == null)
		{
			Debug.LogWarning("Placeholder UIWidget not found on prefab " + Prefab.name, ((Component)Prefab).gameObject);
			return;
		}
		// Only width and height are copied; with no prefab widget, the warning repeats on every
		// edit-mode Update.
		placeholderWidget.width = prefabWidget.width;
		placeholderWidget.height = prefabWidget.height;
	}

	private void Start()
	{
		if (Application.isPlaying)
		{
			CreatePrefab();
		}
	}

	public void OnDrawGizmos()
	{
		DrawGizmos(isSelected: false);
	}

	public void OnDrawGizmosSelected()
	{
		DrawGizmos(isSelected: true);
	}

	protected virtual void DrawGizmos(bool isSelected)
	{
	}

	private void Update()
	{
		if (!Application.isPlaying && Prefab != null)
		{
			UpdatePrefabPlaceholder();
		}
	}

	public abstract void UpdateInstance();
}
