// Stands in for the NGUI library: base of every widget; it keeps its state, nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth = 0;

	GameObject mGo;
	Transform mTrans;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	/// <summary>Size in local units before the transform's scale (1x1; a label's is its printed size).</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>No art here, so the scale stays as it is.</summary>
	public virtual void MakePixelPerfect () { }
	public virtual void MarkAsChanged () { }
	public void MarkAsChangedLite () { }
}
