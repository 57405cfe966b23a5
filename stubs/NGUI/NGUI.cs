// Stand-in for the NGUI plug-in: widgets, sprites, labels, the grid, buttons and their delegates,
// tweens, drag and drop, UICamera's messages and Localization. There is no layout engine or
// renderer: widgets keep their sizes and the host prints what is active.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = new Color(1, 1, 1);
	public float alpha = 1;

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>
	/// Both are empty in this stub; in NGUI, UpdateAnchors repositions an anchored widget and
	/// ResizeCollider fits its box collider to the widget.
	/// </summary>
	public void UpdateAnchors() { }

	public void ResizeCollider() { }
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 100;

	/// <summary>Places the active children in a row, one cellWidth apart.</summary>
	public void Reposition()
	{
		int i = 0;
		for (int c = 0; c < transform.childCount; c++)
		{
			Transform child = transform.GetChild(c);
			if (child.gameObject.activeSelf) child.localPosition = new Vector3(cellWidth * i++, 0, 0);
		}
	}
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback callback) { this.callback = callback; }

	/// <summary>Runs over a copy, so a callback may change the list.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray()) d.callback();
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;

	public void SetOnFinished(EventDelegate.Callback callback)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(callback));
	}

	public void ResetToBeginning()
	{
		factor = 0;
		Sample(0);
	}

	protected abstract void Sample(float factor);

	/// <summary>
	/// Here a tween plays forward once in a straight line; NGUI's UITweener also offers Loop and
	/// PingPong styles, an animation curve and a start delay.
	/// </summary>
	void Update()
	{
		factor = Math.Min(1, factor + Time.deltaTime / duration);
		Sample(factor);
		if (factor < 1) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void Sample(float factor) => transform.localPosition = Vector3.Lerp(from, to, factor);

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		// worldSpace is ignored here, so positions are always local; NGUI's Begin uses world
		// positions when it is true.
		TweenPosition tween = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.duration = duration;
		tween.ResetToBeginning();
		tween.enabled = true;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from, to;

	protected override void Sample(float factor) => transform.localScale = Vector3.Lerp(from, to, factor);
}

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	bool dragging;

	protected virtual void Awake() => mTrans = transform;

	protected virtual void OnDragStart()
	{
		dragging = true;
		OnDragDropStart();
	}

	protected virtual void OnDragDropStart() { }

	protected virtual void OnDragDropMove(Vector2 delta) => mTrans.localPosition += (Vector3)delta;

	protected virtual void OnDragDropRelease(GameObject surface) { }

	protected void StopDragging(GameObject go)
	{
		if (!dragging) return;
		dragging = false;
		OnDragDropRelease(go);
	}

	void OnDrag(Vector2 delta)
	{
		if (dragging) OnDragDropMove(delta);
	}

	void OnDragEnd() => StopDragging(UICamera.hoveredObject);
}

public static class UICamera
{
	public static GameObject hoveredObject;

	/// <summary>Calls the named method on each behaviour of go.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Host.Call(c, funcName, obj);
	}
}

public static class Localization
{
	static Dictionary<string, string> texts;

	public static string Get(string key)
	{
		if (texts == null)
		{
			texts = new Dictionary<string, string>();
			string[] lines = Resources.Load<TextAsset>("Localization").text.Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				int comma = lines[i].IndexOf(',');
				// Everything after the first comma becomes a single text; NGUI's Localization
				// reads one column per language and returns the selected one.
				if (comma > 0) texts[lines[i].Substring(0, comma)] = lines[i].Substring(comma + 1).TrimEnd('\r');
			}
		}
		return texts.TryGetValue(key, out string text) ? text : key;
	}
}
