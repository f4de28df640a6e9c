// Stand-in for NGUI's UIInput: a text field's value shown in its label, with onChange and onSubmit delegates; no keyboard is read.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
		Filename,
	}

	public delegate char OnValidate(string text, int charIndex, char addedChar);

	/// <summary>
	/// The input whose delegates are running.
	/// </summary>

	static public UIInput current;

	/// <summary>
	/// The input that is selected.
	/// </summary>

	static public UIInput selection;

	public UILabel label;

	public InputType inputType = InputType.Standard;

	public Validation validation = Validation.None;

	/// <summary>
	/// The most characters the value may hold, 0 for no limit.
	/// </summary>

	public int characterLimit = 0;

	/// <summary>
	/// The PlayerPrefs key the value is kept under, if any.
	/// </summary>

	public string savedAs;

	public Color activeTextColor = Color.white;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public OnValidate onValidate;

	[SerializeField][HideInInspector] protected string mValue;

	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] protected Color mDefaultColor = Color.white;
	[System.NonSerialized] protected bool mDoInit = true;
	[System.NonSerialized] protected bool mLoadSavedValue = true;

	/// <summary>
	/// The text the label shows while the value is empty.
	/// </summary>

	public string defaultText
	{
		get
		{
			if (mDoInit) Init();
			return mDefaultText;
		}
		set
		{
			if (mDoInit) Init();
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get
		{
			if (mDoInit) Init();
			return mValue;
		}
		set
		{
			Set(value);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value) { if (isSelected) UICamera.selectedObject = null; }
			else UICamera.selectedObject = gameObject;
		}
	}

	/// <summary>
	/// The caret widget shown while typing; there is none as no typing happens here.
	/// </summary>

	public UITexture caret { get { return null; } }

	/// <summary>
	/// Sets the value after validation; a change is saved, shown and sent to onChange.
	/// </summary>

	public void Set (string value, bool notify = true)
	{
		if (mDoInit) Init();
		if (value == null) value = "";
		value = Validate(value);

		if (mValue != value)
		{
			mValue = value;
			mLoadSavedValue = false;
			SaveToPlayerPrefs(value);
			UpdateLabel();
			if (notify) ExecuteOnChange();
		}
	}

	/// <summary>
	/// The value cut to the character limit, with the characters the validation refuses left out.
	/// </summary>

	public string Validate (string val)
	{
		if (string.IsNullOrEmpty(val)) return "";

		System.Text.StringBuilder sb = new System.Text.StringBuilder(val.Length);

		for (int i = 0; i < val.Length; ++i)
		{
			char c = val[i];
			if (onValidate != null) c = onValidate(sb.ToString(), sb.Length, c);
			else if (validation != Validation.None) c = Validate(sb.ToString(), sb.Length, c);
			if (c != 0) sb.Append(c);
		}

		if (characterLimit > 0 && sb.Length > characterLimit)
			return sb.ToString(0, characterLimit);
		return sb.ToString();
	}

	protected char Validate (string text, int pos, char ch)
	{
		if (validation == Validation.None || !enabled) return ch;

		if (validation == Validation.Integer)
		{
			if (ch >= '0' && ch <= '9') return ch;
			if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
		}
		else if (validation == Validation.Float)
		{
			if (ch >= '0' && ch <= '9') return ch;
			if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
			if (ch == '.' && !text.Contains(".")) return ch;
		}
		else if (validation == Validation.Alphanumeric)
		{
			if (ch >= 'A' && ch <= 'Z') return ch;
			if (ch >= 'a' && ch <= 'z') return ch;
			if (ch >= '0' && ch <= '9') return ch;
		}
		else if (validation == Validation.Username)
		{
			if (ch >= 'A' && ch <= 'Z') return (char)(ch - 'A' + 'a');
			if (ch >= 'a' && ch <= 'z') return ch;
			if (ch >= '0' && ch <= '9') return ch;
		}
		else if (validation == Validation.Filename)
		{
			if (ch == ':' || ch == '/' || ch == '\\' || ch == '<' || ch == '>' || ch == '|' || ch == '^' || ch == '*' || ch == ';' || ch == '"' || ch == '`' || ch == '\t' || ch == '\n') return (char)0;
			return ch;
		}
		else if (validation == Validation.Name)
		{
			char lastChar = (text.Length > 0) ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';

			if (ch >= 'a' && ch <= 'z')
			{
				if (lastChar == ' ') return (char)(ch - 'a' + 'A');
				return ch;
			}
			else if (ch >= 'A' && ch <= 'Z')
			{
				if (lastChar != ' ' && lastChar != '\'') return (char)(ch - 'A' + 'a');
				return ch;
			}
			else if (ch == '\'')
			{
				if (lastChar != ' ' && lastChar != '\'' && !text.Contains("'")) return ch;
			}
			else if (ch == ' ')
			{
				if (lastChar != ' ' && lastChar != '\'') return ch;
			}
		}
		return (char)0;
	}

	void Start ()
	{
		if (mLoadSavedValue && !string.IsNullOrEmpty(savedAs)) LoadValue();
		else value = (mValue ?? "").Replace("\\n", "\n");
	}

	/// <summary>
	/// Takes the label's text as the default text.
	/// </summary>

	protected void Init ()
	{
		if (mDoInit && label != null)
		{
			mDoInit = false;
			mDefaultText = label.text;
			mDefaultColor = label.color;
			label.supportEncoding = false;
		}
	}

	protected void SaveToPlayerPrefs (string val)
	{
		if (!string.IsNullOrEmpty(savedAs))
		{
			if (string.IsNullOrEmpty(val)) PlayerPrefs.DeleteKey(savedAs);
			else PlayerPrefs.SetString(savedAs, val);
		}
	}

	public void LoadValue ()
	{
		if (!string.IsNullOrEmpty(savedAs))
		{
			string val = mValue.Replace("\\n", "\n");
			mValue = "";
			value = PlayerPrefs.HasKey(savedAs) ? PlayerPrefs.GetString(savedAs) : val;
		}
	}

	/// <summary>
	/// Called when the input is selected or deselected.
	/// </summary>

	protected virtual void OnSelect (bool isSelected)
	{
		if (isSelected) OnSelectEvent();
		else OnDeselectEvent();
	}

	protected void OnSelectEvent ()
	{
		selection = this;
		if (mDoInit) Init();
		UpdateLabel();
	}

	protected void OnDeselectEvent ()
	{
		if (mDoInit) Init();
		if (selection == this) selection = null;
		UpdateLabel();
	}

	/// <summary>
	/// Sends the value to onSubmit and keeps it.
	/// </summary>

	public void Submit ()
	{
		if (NGUITools.GetActive(this))
		{
			mValue = value;

			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onSubmit);
				current = null;
			}
			SaveToPlayerPrefs(mValue);
		}
	}

	/// <summary>
	/// Shows the value in the label, the default text while it is empty and not selected.
	/// </summary>

	public void UpdateLabel ()
	{
		if (label != null)
		{
			if (mDoInit) Init();
			bool isEmpty = string.IsNullOrEmpty(mValue);
			string processed;

			if (isEmpty)
			{
				processed = isSelected ? "" : mDefaultText;
				label.color = isSelected ? activeTextColor : mDefaultColor;
			}
			else
			{
				processed = (inputType == InputType.Password) ? new string('*', mValue.Length) : mValue;
				if (isSelected) label.color = activeTextColor;
			}
			label.text = processed;
		}
	}

	protected void ExecuteOnChange ()
	{
		if (current == null && EventDelegate.IsValid(onChange))
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	public void RemoveFocus ()
	{
		isSelected = false;
	}
}
