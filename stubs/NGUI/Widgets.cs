// Stand-in for the NGUI kit: widgets and controls. Not NGUI's code; only the members the game
// calls, written from its callers. Nothing is drawn: each widget keeps the state its callers set
// and read, and controls call their event receivers as the kit does.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

	/// <summary>
	/// Both do nothing here; in NGUI MakePixelPerfect sizes the widget to its sprite or texture and
	/// MarkAsChanged queues it to be rebuilt.
	/// </summary>
	public virtual void MakePixelPerfect() { }
	public virtual void MarkAsChanged() { }
}

public class UIFont : MonoBehaviour
{
	public int size = 20;
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] string mText = "";

	public UIFont font;
	public int lineWidth;
	public int maxLineCount;
	public bool multiLine = true;
	public bool supportEncoding = true;
	public bool shrinkToFit;
	public bool password;
	public Effect effectStyle;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// <summary>The text as shown: colour tags such as [ff0000] and [-] taken out.</summary>
	public string processedText { get { return NGUITools.StripSymbols(mText); } }

	public void MarkAsChangedLite() { }
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	[SerializeField] string mSpriteName = "";
	[SerializeField] UIAtlas mAtlas;

	public Type type = Type.Simple;
	public float fillAmount = 1f;
	public bool invert;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "";
	}

	public List<Sprite> spriteList = new List<Sprite>();
	public Material spriteMaterial;
	public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

	public Sprite GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public float alpha = 1f;
	public void Refresh() { }
}

/// <summary>Sends its function name to its target (or itself) when clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)) Send();
	}

	public void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject to = target != null ? target : gameObject;
		if (includeChildren) to.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A button whose sprite follows its state; a disabled one takes no clicks (its collider is off).</summary>
public class UIImageButton : MonoBehaviour
{
	/// <summary>
	/// Adds a BoxCollider when the object has none, so reading or setting isEnabled can add a
	/// component; NGUI's UIImageButton adds no collider.
	/// </summary>
	Collider Collider() { return GetComponent<Collider>() ?? gameObject.AddComponent<BoxCollider>(); }

	public UISprite target;
	/// <summary>
	/// hoverSprite and pressedSprite are never shown here; NGUI swaps to them on hover and press.
	/// </summary>
	public string normalSprite = "";
	public string hoverSprite = "";
	public string pressedSprite = "";
	public string disabledSprite = "";

	public bool isEnabled
	{
		get { return enabled && Collider().enabled; }
		set
		{
			Collider().enabled = value;
			if (target != null) target.spriteName = value ? normalSprite : (string.IsNullOrEmpty(disabledSprite) ? normalSprite : disabledSprite);
		}
	}
}

public class UISlider : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	public delegate void OnValueChange(float val);

	[SerializeField] float rawValue = 1f;

	/// <summary>
	/// Neither is moved here: the value is kept and foreground and thumb stay where they are,
	/// unlike NGUI, which resizes the foreground and moves the thumb to the value.
	/// </summary>
	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps;
	public Vector2 fullSize = Vector2.zero;
	public OnValueChange onValueChange;

	public float sliderValue
	{
		get
		{
			float v = rawValue;
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return v;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (Mathf.Approximately(v, rawValue)) return;
			rawValue = v;
			if (onValueChange != null) onValueChange(sliderValue);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, sliderValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ForceUpdate() { }
}

/// <summary>A toggle: a click flips it; a change calls its event receiver and the other boxes of its radio group go off.</summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	[SerializeField] bool mChecked = false;

	public UISprite checkSprite;
	/// <summary>
	/// Never applied here, as there is no Start; NGUI's UICheckbox sets its state from it when it
	/// starts.
	/// </summary>
	public bool startsChecked;
	[NonSerialized] public Transform radioButtonRoot;	// no scene here puts a box in a group: only the code does
	public bool optionCanBeNone;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone) Set(value); }
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (mChecked == state) return;
		if (radioButtonRoot != null && state)
			foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (other != this && other.radioButtonRoot == radioButtonRoot) other.Set(false);
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (onStateChange != null) onStateChange(mChecked);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A text field: its text shows on its label; submitting calls its event receiver.</summary>
public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	[SerializeField] string mText = "";

	public UILabel label;
	public int maxChars;
	public string defaultText = "";
	public bool isPassword;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	public bool selected { get; set; }

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			if (label != null) label.text = mText.Length == 0 ? defaultText : mText;
		}
	}

	public void Submit()
	{
		if (onSubmit != null) onSubmit(mText);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A drop-down list: a new selection shows on its label and calls its event receiver.</summary>
public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	[SerializeField] string mSelectedItem = "";

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public bool isLocalized;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;

	/// <summary>With none selected, the first item is, as the kit does when it starts.</summary>
	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0)
			selection = items[0];
	}

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = isLocalized ? Localization.Localize(value) : value;
			if (onSelectionChange != null) onSelectionChange(value);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Lays its children out in cells, by row or by column.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	protected virtual void Sort(List<Transform> list) { list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); }

	public void Reposition()
	{
		var list = new List<Transform>();
		foreach (Transform child in transform)
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		if (sorted) Sort(list);
		for (int i = 0; i < list.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int pos = maxPerLine > 0 ? i % maxPerLine : i;
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * pos, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * pos, z);
		}
	}
}

/// <summary>Lays its children out in columns, each row under the one before.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	/// <summary>
	/// These fixed cell sizes set the layout here; NGUI's UITable measures each child's widget
	/// bounds instead.
	/// </summary>
	public float cellHeight = 100f;
	public float cellWidth = 200f;

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public void Reposition()
	{
		var list = new List<Transform>();
		foreach (Transform child in transform)
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++)
		{
			int col = columns > 0 ? i % columns : 0;
			int row = columns > 0 ? i / columns : i;
			float y = (cellHeight + padding.y * 2f) * row * (direction == Direction.Down ? -1f : 1f);
			list[i].localPosition = new Vector3((cellWidth + padding.x * 2f) * col, y, list[i].localPosition.z);
		}
	}
}

/// <summary>A scrolled panel: keeps the drag amount; the content is not clipped.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public Vector2 relativePositionOnReset = Vector2.zero;
	public bool repositionClipping;
	public bool disableDragIfFits;
	public OnDragFinished onDragFinished;

	public Vector2 dragAmount { get; private set; }

	/// <summary>
	/// Only the drag amount is recorded; NGUI's ResetPosition also moves the content to that
	/// relative position.
	/// </summary>
	public void ResetPosition() { dragAmount = relativePositionOnReset; }

	/// <summary>Stops the spring that eases the panel back (none runs here: nothing is drawn).</summary>
	public void DisableSpring() { }
	public void SetDragAmount(float x, float y, bool updateScrollbars) { dragAmount = new Vector2(x, y); }
	public void MoveRelative(Vector3 relative) { transform.localPosition += relative; }
	public void UpdateScrollbars(bool recalculateBounds) { }
	/// <summary>
	/// Always false here; NGUI returns true when it had to move the panel back inside its bounds.
	/// </summary>
	public bool RestrictWithinBounds(bool instant) { return false; }
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

public class UIMultiDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
	public UIDraggablePanel secondDraggablePanel;
}

/// <summary>Shows the localized text of its key on its label.</summary>
public class UILocalize : MonoBehaviour
{
	public string key = "";

	void Start() { Localize(); }

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Localize(key);
	}
}
