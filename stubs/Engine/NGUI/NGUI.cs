// Stand-in for NGUI (the UI library) as this project uses it: widgets keep their values and sizes; nothing is drawn.
using System;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	protected float mAlpha = 1f;

	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 30;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	/// <summary>
	/// Label size comes from a fixed 12 units per character and 30 per line here, unlike NGUI,
	/// which measures the text with its font.
	/// </summary>
	public const int CharWidth = 12, LineHeight = 30;
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			string[] lines = mText.Replace("\r\n", "\n").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			width = Math.Max(1, longest * CharWidth);
			height = lines.Length * LineHeight;
		}
	}
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;

	public override void MakePixelPerfect()
	{
		if (sprite2D == null || sprite2D.rect.width <= 0f) return;
		width = (int)Math.Round(sprite2D.rect.width);
		height = (int)Math.Round(sprite2D.rect.height);
	}
}

public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipOffset;
}

public class UITable : MonoBehaviour
{
	public const int DefaultRowHeight = 40;
	public Vector2 padding;

	/// <summary>
	/// Active children are stacked in one column, each below the last by its widget height (or 40)
	/// plus twice padding.y, so heights 30 and 40 with padding.y 5 give y 0 and -40, while NGUI's
	/// UITable also handles columns and sorting.
	/// </summary>
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -y, 0f);
			UIWidget w = child.GetComponent<UIWidget>();
			y += (w != null ? w.height : DefaultRowHeight) + padding.y * 2f;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UIScrollView : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public static class NGUITools
{
	public static void MarkParentAsChanged(GameObject go) { }
}

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		Vector3 min = Vector3.zero, max = Vector3.zero;
		bool any = false;
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			Vector3 pos = Vector3.zero, scale = Vector3.one;
			for (Transform c = w.transform; c != null && c != t; c = c.parent)
			{
				pos = c.localPosition + Vector3.Scale(pos, c.localScale);
				scale = Vector3.Scale(scale, c.localScale);
			}
			Vector3 half = new Vector3(w.width * scale.x / 2f, w.height * scale.y / 2f, 0f);
			Vector3 lo = pos - half, hi = pos + half;
			if (!any) { min = lo; max = hi; }
			min = new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), 0f);
			max = new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), 0f);
			any = true;
		}
		return new Bounds((min + max) / 2f, max - min);
	}
}

public class TweenPosition : MonoBehaviour
{
	public Vector3 from, to;
	public float duration;
	float elapsed;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tp = go.GetComponent<TweenPosition>();
		if (tp == null) tp = go.AddComponent<TweenPosition>();
		tp.from = go.transform.localPosition;
		tp.to = pos;
		tp.duration = duration;
		tp.elapsed = 0f;
		tp.enabled = true;
		if (duration <= 0f) go.transform.localPosition = pos;
		return tp;
	}

	void Update()
	{
		if (elapsed >= duration) return;
		elapsed += Time.unscaledDeltaTime;
		float k = Mathf.Clamp01(elapsed / duration);
		transform.localPosition = from + (to - from) * k;
	}
}

public class TypewriterEffect : MonoBehaviour
{
	public void ResetToBeginning() { }
}
