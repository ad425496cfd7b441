/*
 * Replaces the scroll bounds with the grid's full data bounds, converted from grid space through
 * world space into this view's space. Because of this, drag limits cover every item even though
 * only a few cells exist. With no grid, or a grid with no data, the base bounds are used.
 * ResetPosition moves to the configured drag amount and then refreshes the grid's cells.
 */
using UnityEngine;

//UIReuseGrid 와 함께 쓰는 스크롤뷰.. 셀은 보이는 만큼만 있으므로 컨텐츠 영역은 그리드의 전체 데이터 크기로 계산한다.
public class UIReuseScrollView : UIScrollView
{
	//ResetPosition 때 돌아갈 위치 (0,0 = 처음(좌상단), 1 = 끝)
	public Vector2 relativePositionOnReset = Vector2.zero;

	[System.NonSerialized] UIReuseGrid mGrid;

	public UIReuseGrid reuseGrid
	{
		get
		{
			// The cached grid is looked up again when it is gone or no longer under this view.
			if (mGrid == null || !mGrid.transform.IsChildOf(transform))
				mGrid = GetComponentInChildren<UIReuseGrid>();
			return mGrid;
		}
		set { mGrid = value; }
	}

	public override Bounds bounds
	{
		get
		{
			UIReuseGrid grid = reuseGrid;
			if (grid != null && grid.Count > 0)
			{
				Bounds b = grid.GetContentBounds();
				// Only the min and max corners are converted, so the result is an axis-aligned box
				// in view space.
				Vector3 min = transform.InverseTransformPoint(grid.transform.TransformPoint(b.min));
				Vector3 max = transform.InverseTransformPoint(grid.transform.TransformPoint(b.max));
				Bounds r = new Bounds(min, Vector3.zero);
				r.Encapsulate(max);
				return r;
			}
			return base.bounds;
		}
	}

	public override void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
		UIReuseGrid grid = reuseGrid;
		if (grid != null)
			grid.RefreshVisibleCells();
	}
}
