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
		set {
			float val = Mathf.Clamp01 (value);
			if (mScroll != val) {
				mScroll = val;
				if (onChange != null)
					onChange (this);
			}
		}
	}

	public float barSize {
		get { return mSize; }
		set {
			float val = Mathf.Clamp01 (value);
			if (mSize != val) {
				mSize = val;
				if (onChange != null)
					onChange (this);
			}
		}
	}
}
