// Stand-in for the NGUI UI kit's UIScrollBar (the kit can't be had here).
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange (UIScrollBar sb);

	// Called whenever scrollValue or barSize changes.
	public OnScrollBarChange onChange;

	float mSize = 1f;
	float mScroll;

	// Both values are held to 0..1.
	public float scrollValue {
		get { return mScroll; }
		set { Change (ref mScroll, value); }
	}

	public float barSize {
		get { return mSize; }
		set { Change (ref mSize, value); }
	}

	void Change (ref float field, float value)
	{
		float val = Mathf.Clamp01 (value);
		if (field != val) {
			field = val;
			if (onChange != null)
				onChange (this);
		}
	}
}
