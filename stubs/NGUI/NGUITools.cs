// Stand-in for NGUI's NGUITools: hierarchy helpers, activity checks, camera lookups and sounds through the engine's AudioSource.
using UnityEngine;

public static class NGUITools
{
	static AudioListener mListener;
	static float mGlobalVolume = 1f;
	static Vector3[] mSides = new Vector3[4];

	/// <summary>
	/// Volume of the sounds PlaySound plays.
	/// </summary>

	static public float soundVolume
	{
		get { return mGlobalVolume; }
		set { mGlobalVolume = value; }
	}

	/// <summary>
	/// The screen size in pixels.
	/// </summary>

	static public Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	static public AudioSource PlaySound (AudioClip clip) { return PlaySound(clip, 1f, 1f); }

	static public AudioSource PlaySound (AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

	/// <summary>
	/// Plays the clip once on an AudioSource kept beside the audio listener.
	/// </summary>

	static public AudioSource PlaySound (AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;

		if (clip != null && volume > 0.01f)
		{
			if (mListener == null || !GetActive(mListener))
			{
				AudioListener[] listeners = Object.FindObjectsOfType<AudioListener>();

				for (int i = 0; i < listeners.Length; ++i)
				{
					if (GetActive(listeners[i]))
					{
						mListener = listeners[i];
						break;
					}
				}

				if (mListener == null)
				{
					Camera cam = Camera.main;
					if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
					if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
				}
			}

			if (mListener != null && mListener.enabled && GetActive(mListener.gameObject))
			{
				AudioSource source = mListener.GetComponent<AudioSource>();
				if (source == null) source = mListener.gameObject.AddComponent<AudioSource>();
				source.pitch = pitch;
				source.PlayOneShot(clip, volume);
				return source;
			}
		}
		return null;
	}

	/// <summary>
	/// The first camera that draws the layer: a UI camera first, then the main camera, then any enabled one.
	/// </summary>

	static public Camera FindCameraForLayer (int layer)
	{
		int layerMask = 1 << layer;
		Camera cam;

		for (int i = 0; i < UICamera.list.Count; ++i)
		{
			cam = UICamera.list[i].cachedCamera;
			if (cam && (cam.cullingMask & layerMask) != 0)
				return cam;
		}

		cam = Camera.main;
		if (cam && (cam.cullingMask & layerMask) != 0) return cam;

		Camera[] cameras = Camera.allCameras;

		for (int i = 0; i < cameras.Length; ++i)
		{
			cam = cameras[i];
			if (cam && cam.enabled && (cam.cullingMask & layerMask) != 0)
				return cam;
		}
		return null;
	}

	/// <summary>
	/// A new empty child with a reset transform on the parent's layer.
	/// </summary>

	static public GameObject AddChild (GameObject parent)
	{
		GameObject go = new GameObject();

		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// A copy of the prefab as a child with a reset transform on the parent's layer.
	/// </summary>

	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;

		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// A new child holding a new component of that type, named after the type.
	/// </summary>

	static public T AddChild<T> (GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		string s = typeof(T).Name;
		if (s.StartsWith("UI")) s = s.Substring(2);
		go.name = s;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The component on the object or the nearest of its parents, active or not.
	/// </summary>

	static public T FindInParents<T> (GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = go.GetComponent<T>();

		if (comp == null)
		{
			Transform t = go.transform.parent;

			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return comp;
	}

	static public T FindInParents<T> (Transform trans) where T : Component
	{
		if (trans == null) return null;
		return FindInParents<T>(trans.gameObject);
	}

	static public bool GetActive (Behaviour mb)
	{
		return mb && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	static public bool GetActive (GameObject go)
	{
		return go && go.activeInHierarchy;
	}

	static public void SetActive (GameObject go, bool state) { SetActive(go, state, true); }

	static public void SetActive (GameObject go, bool state, bool compatibilityMode)
	{
		if (go) go.SetActive(state);
	}

	/// <summary>
	/// Destroys every child of the transform, detaching them first so the count drops at once.
	/// </summary>

	static public void DestroyChildren (this Transform t)
	{
		bool isPlaying = Application.isPlaying;

		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);

			if (isPlaying)
			{
				child.SetParent(null);
				Object.Destroy(child.gameObject);
			}
			else Object.DestroyImmediate(child.gameObject);
		}
	}

	/// <summary>
	/// Brings the widgets and panels under the object up to date at once: anchors applied and labels wrapped.
	/// </summary>

	static public void ImmediatelyCreateDrawCalls (GameObject root)
	{
		if (root == null) return;
		UIRect[] rects = root.GetComponentsInChildren<UIRect>();

		for (int i = 0; i < rects.Length; ++i)
		{
			UIRect r = rects[i];
			r.UpdateAnchors();
			UILabel lbl = r as UILabel;
			if (lbl != null) lbl.ProcessText();
		}
	}

	/// <summary>
	/// The middles of the camera's left, top, right and bottom edges halfway between its clip planes.
	/// </summary>

	static public Vector3[] GetSides (this Camera cam, Transform relativeTo)
	{
		return cam.GetSides(Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f), relativeTo);
	}

	static public Vector3[] GetSides (this Camera cam, float depth, Transform relativeTo)
	{
		mSides[0] = cam.ViewportToWorldPoint(new Vector3(0f, 0.5f, depth));
		mSides[1] = cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, depth));
		mSides[2] = cam.ViewportToWorldPoint(new Vector3(1f, 0.5f, depth));
		mSides[3] = cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, depth));

		if (relativeTo != null)
		{
			for (int i = 0; i < 4; ++i)
				mSides[i] = relativeTo.InverseTransformPoint(mSides[i]);
		}
		return mSides;
	}

	/// <summary>
	/// The camera's bottom-left, top-left, top-right and bottom-right corners at that depth.
	/// </summary>

	static public Vector3[] GetWorldCorners (this Camera cam, float depth, Transform relativeTo)
	{
		Vector3[] corners = new Vector3[4];
		corners[0] = cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth));
		corners[1] = cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth));
		corners[2] = cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth));
		corners[3] = cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth));

		if (relativeTo != null)
		{
			for (int i = 0; i < 4; ++i)
				corners[i] = relativeTo.InverseTransformPoint(corners[i]);
		}
		return corners;
	}
}
