// Stand-in for NGUI's UICamera: the UI's event state and message sending; the host taps widgets through HostClick instead of screen raycasts.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>
	/// One pointer's state: where it is, how far it moved and what it is over and pressing.
	/// </summary>

	public class MouseOrTouch
	{
		public KeyCode key = KeyCode.None;
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;

		public Camera pressedCam;

		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;

		public float pressTime = 0f;
		public float clickTime = 0f;

		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;

		public float deltaTime { get { return RealTime.time - pressTime; } }

		public bool isOverUI { get { return current != null && NGUITools.FindInParents<UIRoot>(current) != null; } }
	}

	/// <summary>
	/// The enabled UI cameras, deepest camera first.
	/// </summary>

	static public List<UICamera> list = new List<UICamera>();

	static public ControlScheme currentScheme = ControlScheme.Touch;

	static public Vector2 lastTouchPosition = Vector2.zero;

	static public Vector3 lastWorldPosition = Vector3.zero;

	static public RaycastHit lastHit;

	static public UICamera current = null;

	static public Camera currentCamera = null;

	static public int currentTouchID = -100;

	static public MouseOrTouch currentTouch = null;

	/// <summary>
	/// Gets the events sent to any object as well.
	/// </summary>

	static public GameObject genericEventHandler;

	static public bool isDragging = false;

	/// <summary>
	/// Whether the selected object is a text input.
	/// </summary>

	static public bool inputHasFocus { get { return mInputFocus; } }

	static GameObject mHover;
	static GameObject mCurrentSelection;
	static bool mInputFocus = false;
	static int mNotifying = 0;

	/// <summary>
	/// Shows the object under the pointer; no overlay is drawn here.
	/// </summary>

	public bool debug = false;

	public LayerMask eventReceiverMask = -1;

	Camera mCam;

	static UICamera ()
	{
		Engine.OnReset += () =>
		{
			list.Clear();
			currentScheme = ControlScheme.Touch;
			lastTouchPosition = Vector2.zero;
			lastWorldPosition = Vector3.zero;
			current = null;
			currentCamera = null;
			currentTouchID = -100;
			currentTouch = null;
			genericEventHandler = null;
			isDragging = false;
			mHover = null;
			mCurrentSelection = null;
			mInputFocus = false;
		};
	}

	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	/// <summary>
	/// The first enabled UI camera.
	/// </summary>

	static public UICamera eventHandler
	{
		get
		{
			for (int i = 0; i < list.Count; ++i)
			{
				UICamera cam = list[i];
				if (cam == null || !cam.enabled || !NGUITools.GetActive(cam.gameObject)) continue;
				return cam;
			}
			return null;
		}
	}

	static public Camera mainCamera
	{
		get
		{
			UICamera mouse = eventHandler;
			return (mouse != null) ? mouse.cachedCamera : null;
		}
	}

	static public GameObject hoveredObject
	{
		get { return mHover; }
		set
		{
			if (mHover == value) return;
			if (mHover != null) Notify(mHover, "OnHover", false);
			mHover = value;
			if (mHover != null) Notify(mHover, "OnHover", true);
		}
	}

	/// <summary>
	/// The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.
	/// </summary>

	static public GameObject selectedObject
	{
		get { return mCurrentSelection; }
		set
		{
			if (mCurrentSelection == value) return;

			if (mCurrentSelection != null) Notify(mCurrentSelection, "OnSelect", false);

			mCurrentSelection = value;
			mInputFocus = (mCurrentSelection != null && mCurrentSelection.GetComponent<UIInput>() != null);

			if (mCurrentSelection != null) Notify(mCurrentSelection, "OnSelect", true);
		}
	}

	static public bool IsPressed (GameObject go)
	{
		return currentTouch != null && currentTouch.pressed == go;
	}

	static public bool IsHighlighted (GameObject go)
	{
		return mHover == go;
	}

	/// <summary>
	/// Sends the message to the object's components, and to the generic event handler.
	/// </summary>

	static public void Notify (GameObject go, string funcName, object obj)
	{
		if (mNotifying > 10) return;

		if (NGUITools.GetActive(go))
		{
			++mNotifying;
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			if (genericEventHandler != null && genericEventHandler != go)
				genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			--mNotifying;
		}
	}

	/// <summary>
	/// Whether a tap on the object would reach it: it is active, a collider on it is enabled (or it
	/// has none but carries a button, listener or trigger), a button on it is enabled, and, as
	/// NGUI's raycast requires, its widget is visible and inside its panels' clipping.
	/// </summary>

	static public bool HostClickable (GameObject target)
	{
		if (target == null || !target.activeInHierarchy) return false;

		UIButton button = target.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;

		UIWidget w = target.GetComponent<UIWidget>();
		if (w != null && !w.isVisible) return false;

		Vector3 point = (w != null) ? w.worldCenter : target.transform.position;

		for (UIPanel p = NGUITools.FindInParents<UIPanel>(target); p != null; p = p.parentPanel)
		{
			if (!p.IsVisible(point)) return false;
		}

		Collider col = target.GetComponent<Collider>();
		if (col != null) return col.enabled;

		return button != null || target.GetComponent<UIEventListener>() != null || target.GetComponent<UIEventTrigger>() != null;
	}

	/// <summary>
	/// Taps the object as a finger would: the touch is set up over it, then OnPress(true), the
	/// selection, OnPress(false) and OnClick are sent to it. False when it would not take the tap.
	/// </summary>

	static public bool HostClick (GameObject target)
	{
		if (!HostClickable(target)) return false;

		currentScheme = ControlScheme.Touch;
		currentCamera = NGUITools.FindCameraForLayer(target.layer);
		current = null;

		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].cachedCamera == currentCamera)
			{
				current = list[i];
				break;
			}
		}
		if (current == null) current = eventHandler;

		UIWidget w = target.GetComponent<UIWidget>();
		Vector3 world = (w != null) ? w.worldCenter : target.transform.position;
		Vector2 screen = (currentCamera != null) ? (Vector2)currentCamera.WorldToScreenPoint(world) : Vector2.zero;

		MouseOrTouch touch = new MouseOrTouch();
		touch.pos = screen;
		touch.lastPos = screen;
		touch.pressedCam = currentCamera;
		touch.current = target;
		touch.last = target;
		touch.pressed = target;
		touch.pressTime = RealTime.time;
		touch.pressStarted = true;

		currentTouchID = 0;
		currentTouch = touch;
		lastTouchPosition = screen;
		lastWorldPosition = world;
		isDragging = false;

		// Press
		hoveredObject = target;
		Notify(target, "OnPress", true);
		selectedObject = target;

		// Release over the same object: a click
		Notify(target, "OnPress", false);

		if (touch.clickNotification != ClickNotification.None)
		{
			touch.clickTime = RealTime.time;
			Notify(target, "OnClick", null);
		}

		touch.pressed = null;
		touch.pressStarted = false;
		hoveredObject = null;

		currentTouch = null;
		currentTouchID = -100;
		current = null;
		return true;
	}

	void Awake ()
	{
		mCam = GetComponent<Camera>();
	}

	void OnEnable ()
	{
		if (!list.Contains(this)) list.Add(this);
		list.Sort(CompareFunc);
	}

	void OnDisable ()
	{
		list.Remove(this);
	}

	static int CompareFunc (UICamera a, UICamera b)
	{
		float da = a.cachedCamera != null ? a.cachedCamera.depth : 0f;
		float db = b.cachedCamera != null ? b.cachedCamera.depth : 0f;
		if (da < db) return 1;
		if (da > db) return -1;
		return 0;
	}
}
