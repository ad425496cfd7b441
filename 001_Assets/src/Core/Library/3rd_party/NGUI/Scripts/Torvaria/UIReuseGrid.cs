/*
 * Keeps data in m_Datas and cells in m_Cells. InitData binds to the scroll view and subscribes to
 * its panel's onClipMove. Data changes, clip moves and Reposition all end in RefreshVisibleCells.
 * That method works out which indexes overlap the clip rect, keeps cells that already hold the
 * same object at the same index, hands the other visible indexes to free cells or new cells, and
 * hides whatever is left. Cells are only destroyed by ClearPrefab. Most entry points call
 * CheckInit, which runs InitData with the inspector values if nothing else has.
 */
using UnityEngine;
using System.Collections.Generic;

//데이터 수만큼 슬롯을 만들지 않고 스크롤뷰에 보이는 칸만큼의 셀(m_CellPrefab)만 만들어 재사용하는 그리드.
//AddItem 으로 데이터를 쌓고 UpdateAllCellData 로 셀에 뿌린다. 스크롤(패널 clip 이동)될 때 보이는 칸의 데이터로 셀을 바꿔 끼운다.
//칸의 배치는 UIGrid 와 같다 (arrangement, maxPerLine, cellWidth, cellHeight).
public class UIReuseGrid : UIGrid
{
	public UIReuseScrollView	m_ReuseScrollView;
	public GameObject			m_CellPrefab;
	public string				m_CellPrefabPath = string.Empty;

	[System.NonSerialized] List<object>					m_Datas = new List<object>();
	[System.NonSerialized] List<UIReuseScrollViewCell>	m_Cells = new List<UIReuseScrollViewCell>();
	[System.NonSerialized] UIPanel						m_Panel;
	/// <summary>
	/// Set only by InitData. CheckInit reads it so the lazy default setup runs at most once.
	/// </summary>
	[System.NonSerialized] bool							m_Init;

	public int Count { get { return m_Datas.Count; } }
	public List<object> Datas { get { return m_Datas; } }
	public List<UIReuseScrollViewCell> Cells { get { return m_Cells; } }

	public object GetData(int _index)
	{
		// An index out of range returns null, the same as a stored null item.
		return (_index >= 0 && _index < m_Datas.Count) ? m_Datas[_index] : null;
	}

	#region Init
	//스크롤뷰, 셀 프리팹(또는 Resources 경로)을 정한다. null / 빈 값이면 인스펙터에 연결된 것을 쓴다.
	public void InitData()
	{
		InitData(null, null, string.Empty);
	}

	public void InitData(UIReuseScrollView _ScrollView, GameObject _CellPrefab)
	{
		InitData(_ScrollView, _CellPrefab, string.Empty);
	}

	public void InitData(UIReuseScrollView _ScrollView, GameObject _CellPrefab, string _CellPrefabPath)
	{
		if (_ScrollView != null)
			m_ReuseScrollView = _ScrollView;
		if (_CellPrefab != null)
			m_CellPrefab = _CellPrefab;
		if (!string.IsNullOrEmpty(_CellPrefabPath))
			m_CellPrefabPath = _CellPrefabPath;

		// The Resources path is used only when no prefab object is set.
		if (m_CellPrefab == null && !string.IsNullOrEmpty(m_CellPrefabPath))
			m_CellPrefab = Resources.Load<GameObject>(m_CellPrefabPath);

		//그리드 밑에 놓인 원본 셀은 복사용으로만 쓴다.
		if (m_CellPrefab != null && m_CellPrefab.transform.parent == transform)
			m_CellPrefab.SetActive(false);

		// A UIReuseScrollView found among the parents overrides one passed in as an argument.
		UIReuseScrollView parentView = NGUITools.FindInParents<UIReuseScrollView>(transform);
		if (parentView != null)
			m_ReuseScrollView = parentView;
		if (m_ReuseScrollView != null && transform.IsChildOf(m_ReuseScrollView.transform))
			m_ReuseScrollView.reuseGrid = this;

		UIPanel panel = (m_ReuseScrollView != null && transform.IsChildOf(m_ReuseScrollView.transform)) ? m_ReuseScrollView.panel : null;
		// The old panel is unsubscribed before the new one is bound, so calling InitData again
		// does not leave OnClipMove registered twice.
		if (m_Panel != panel)
		{
			if (m_Panel != null)
				m_Panel.onClipMove -= OnClipMove;
			m_Panel = panel;
			if (m_Panel != null)
				m_Panel.onClipMove += OnClipMove;
		}

		m_Init = true;
	}

	void CheckInit()
	{
		if (!m_Init)
			InitData();
	}

	void OnDestroy()
	{
		if (m_Panel != null)
			m_Panel.onClipMove -= OnClipMove;
	}
	#endregion

	#region Data
	public void AddItem(object _Data)
	{
		AddItem(_Data, true);
	}

	//_Update 가 true 면 바로 셀에 반영한다. 여러개를 넣을 때는 false 로 넣고 마지막에 UpdateAllCellData.
	public void AddItem(object _Data, bool _Update)
	{
		CheckInit();
		m_Datas.Add(_Data);
		if (_Update)
			UpdateAllCellData();
	}

	public void RemoveItem(object _Data)
	{
		// Only an actual removal refreshes the cells. Items after the removed one shift down by
		// one index, and the forced refresh reassigns them.
		if (m_Datas.Remove(_Data))
			UpdateAllCellData();
	}

	//데이터를 비운다. _Update 면 셀도 바로 비운다(숨김).
	public void ClearItem()
	{
		ClearItem(true);
	}

	public void ClearItem(bool _Update)
	{
		CheckInit();
		m_Datas.Clear();
		if (_Update)
			RefreshVisibleCells();
	}

	//데이터와 만들어 둔 셀을 모두 지운다.
	public void ClearPrefab()
	{
		// ClearPrefab does not call CheckInit and does not refresh. The template prefab is not
		// destroyed.
		m_Datas.Clear();
		foreach (UIReuseScrollViewCell cell in m_Cells)
		{
			if (cell != null)
			{
				// Destroy takes effect at the end of the frame, so the cell is hidden at once.
				cell.gameObject.SetActive(false);
				Object.Destroy(cell.gameObject);
			}
		}
		m_Cells.Clear();
	}

	//모든 셀의 데이터를 다시 넣는다 (데이터 내용이 바뀌었을 때).
	public void UpdateAllCellData()
	{
		CheckInit();
		RefreshVisibleCells(true);
	}
	#endregion

	#region Position
	//처음 위치로.. 스크롤뷰도 함께 되돌린다.
	public void ResetPosition()
	{
		CheckInit();
		if (m_Panel != null && m_ReuseScrollView != null)
			m_ReuseScrollView.ResetPosition();
		RefreshVisibleCells(true);
	}

	public override void Reposition()
	{
		// Unlike UIGrid, this does not lay out the child transforms. Cells are placed by their
		// data index.
		mReposition = false;
		RefreshVisibleCells(false);
		if (keepWithinPanel)
			ConstrainWithinPanel();
		if (onReposition != null)
			onReposition();
	}

	//_index 번째 데이터 칸의 위치 (그리드 로컬, UIGrid 배치와 같다).
	public Vector3 GetCellPosition(int _index)
	{
		int x, y;
		// With maxPerLine 3, index 7 gives x 1 and y 2. Horizontal places it at (cellWidth,
		// -2*cellHeight), and Vertical swaps the axes to (2*cellWidth, -cellHeight).
		if (maxPerLine > 0) { x = _index % maxPerLine; y = _index / maxPerLine; }
		else { x = _index; y = 0; }

		if (arrangement == Arrangement.Vertical)
			return new Vector3(cellWidth * y, -cellHeight * x, 0f);
		return new Vector3(cellWidth * x, -cellHeight * y, 0f);
	}

	//전체 데이터가 차지하는 영역 (그리드 로컬).
	public Bounds GetContentBounds()
	{
		if (m_Datas.Count == 0)
			return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 half = new Vector3(cellWidth * 0.5f, cellHeight * 0.5f, 0f);
		Vector3 first = GetCellPosition(0);
		Bounds b = new Bounds(first, Vector3.zero);
		b.Encapsulate(first - half);
		b.Encapsulate(first + half);
		// lastInLine is the far end of the first line and last is the final item, so together they
		// span the whole block. For 7 items, 3 per line, horizontal, the bounds run from (-0.5w,
		// -2.5h) to (2.5w, 0.5h).
		int lines = maxPerLine > 0 ? Mathf.Min(maxPerLine, m_Datas.Count) : m_Datas.Count;
		Vector3 lastInLine = GetCellPosition(lines - 1);
		Vector3 last = GetCellPosition(m_Datas.Count - 1);
		b.Encapsulate(lastInLine - half);
		b.Encapsulate(lastInLine + half);
		b.Encapsulate(last - half);
		b.Encapsulate(last + half);
		return b;
	}

	//패널에 보이는 칸의 데이터 번호들. 패널이 잘라내지 않으면 모두 보인다.
	List<int> GetVisibleIndexes()
	{
		List<int> list = new List<int>();
		Rect view;
		bool clipped = GetViewRect(out view);
		// Every data index is tested on each refresh, so the cost grows with the data count, not
		// the cell count.
		for (int i = 0; i < m_Datas.Count; ++i)
		{
			if (clipped)
			{
				Vector3 p = GetCellPosition(i);
				// Each cell is a rect of cellWidth by cellHeight centred on its position, matching
				// the half extents used in GetContentBounds.
				Rect cell = new Rect(p.x - cellWidth * 0.5f, p.y - cellHeight * 0.5f, cellWidth, cellHeight);
				if (!cell.Overlaps(view))
					continue;
			}
			list.Add(i);
		}
		return list;
	}

	bool GetViewRect(out Rect _view)
	{
		_view = new Rect();
		// With no panel, no clipping, or a clip of zero size, every item counts as visible and
		// gets its own cell.
		if (m_Panel == null || m_Panel.clipping == UIDrawCall.Clipping.None)
			return false;

		Vector4 clip = m_Panel.finalClipRegion;
		if (clip.z <= 0f || clip.w <= 0f)
			return false;

		Transform pt = m_Panel.transform;
		// The clip corners go from panel local space through world space into grid local space.
		// The min and max below reorder them in case scale flips the axes.
		Vector3 a = transform.InverseTransformPoint(pt.TransformPoint(new Vector3(clip.x - clip.z * 0.5f, clip.y - clip.w * 0.5f, 0f)));
		Vector3 b = transform.InverseTransformPoint(pt.TransformPoint(new Vector3(clip.x + clip.z * 0.5f, clip.y + clip.w * 0.5f, 0f)));
		_view = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		return true;
	}

	void OnClipMove(Vector2 _old, Vector2 _new)
	{
		RefreshVisibleCells(false);
	}
	#endregion

	#region Cells
	public void RefreshVisibleCells()
	{
		RefreshVisibleCells(true);
	}

	//보이는 칸마다 셀을 하나씩 맡긴다. _Force 면 데이터가 같아도 UpdateData 를 다시 부른다.
	void RefreshVisibleCells(bool _Force)
	{
		List<int> visible = GetVisibleIndexes();
		// Removes cells that Unity has already destroyed, since they compare equal to null.
		m_Cells.RemoveAll(c => c == null);

		//이미 그 칸을 맡은 셀은 그대로 둔다.
		Dictionary<int, UIReuseScrollViewCell> keep = new Dictionary<int, UIReuseScrollViewCell>();
		List<UIReuseScrollViewCell> free = new List<UIReuseScrollViewCell>();
		HashSet<int> want = new HashSet<int>(visible);
		foreach (UIReuseScrollViewCell cell in m_Cells)
		{
			// A cell is kept only when the refresh is not forced, its index is still visible and
			// in range, no earlier cell has claimed that index, and it holds the same object
			// reference. Any other cell goes to the free list.
			if (!_Force && want.Contains(cell.m_DataIndex) && !keep.ContainsKey(cell.m_DataIndex) && cell.m_DataIndex < m_Datas.Count
				&& ReferenceEquals(cell.m_CellData, m_Datas[cell.m_DataIndex]))
				keep.Add(cell.m_DataIndex, cell);
			else
				free.Add(cell);
		}

		int freeIndex = 0;
		foreach (int index in visible)
		{
			if (keep.ContainsKey(index))
				continue;

			// Free cells are reused in order first. New cells are created only when the free list
			// runs out.
			UIReuseScrollViewCell cell = freeIndex < free.Count ? free[freeIndex++] : CreateCell();
			// Without a prefab, CreateCell returns null, and the remaining visible indexes get no
			// cell.
			if (cell == null)
				break;

			cell.transform.localPosition = GetCellPosition(index);
			if (!cell.gameObject.activeSelf)
				cell.gameObject.SetActive(true);
			cell.SetData(this, m_Datas[index], index);
		}

		for (; freeIndex < free.Count; ++freeIndex)
		{
			// Leftover cells lose their index and data, so they cannot pass the keep test on a
			// later refresh.
			free[freeIndex].m_DataIndex = -1;
			free[freeIndex].m_CellData = null;
			free[freeIndex].gameObject.SetActive(false);
		}
	}

	//셀 프리팹에 붙은 셀 (상속받은 슬롯)
	static UIReuseScrollViewCell FindCell(GameObject _go)
	{
		foreach (UIReuseScrollViewCell c in _go.GetComponents<UIReuseScrollViewCell>())
			if (c != null && c.GetType() != typeof(UIReuseScrollViewCell))
				return c;
		return null;
	}

	//셀 프리팹에 슬롯이 없을 때 (프리팹이 비어 있는 경우): 데이터 형을 필드로 가진 슬롯이 하나뿐이면 그 슬롯을 붙인다.
	System.Type GuessCellType()
	{
		if (m_Datas.Count == 0 || m_Datas[0] == null)
			return null;

		System.Type data = m_Datas[0].GetType();
		System.Type found;
		// Results are cached per data type in a static table shared by all grids, including null
		// results.
		if (s_GuessedCellTypes.TryGetValue(data, out found))
			return found;

		found = FindCellTypeFor(data);
		s_GuessedCellTypes[data] = found;
		return found;
	}

	static Dictionary<System.Type, System.Type> s_GuessedCellTypes = new Dictionary<System.Type, System.Type>();

	static System.Type FindCellTypeFor(System.Type data)
	{
		System.Type found = null;
		foreach (System.Type t in typeof(UIReuseScrollViewCell).Assembly.GetTypes())
		{
			if (t.IsAbstract || !t.IsSubclassOf(typeof(UIReuseScrollViewCell)))
				continue;
			foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
			{
				// The field type must match the data type exactly, and only fields declared on
				// that subclass are checked.
				if (f.FieldType != data)
					continue;
				// If two different cell types both have a field of this type, the match is
				// ambiguous and null is returned.
				if (found != null && found != t)
					return null;
				found = t;
				break;
			}
		}
		return found;
	}

	UIReuseScrollViewCell CreateCell()
	{
		if (m_CellPrefab == null)
			return null;

		GameObject go = NGUITools.AddChild(gameObject, m_CellPrefab);
		// The suffix is the cell count at the moment the cell is created.
		go.name = m_CellPrefab.name + "_" + m_Cells.Count;
		// The template may be inactive, since InitData hides an in-grid template, so the copy is
		// switched on.
		go.SetActive(true);

		UIReuseScrollViewCell cell = FindCell(go);
		if (cell == null)
		{
			System.Type type = GuessCellType();
			// If no type can be found, the base cell is added. Its UpdateData does nothing.
			cell = (UIReuseScrollViewCell)go.AddComponent(type != null ? type : typeof(UIReuseScrollViewCell));
		}
		cell.m_Grid = this;
		m_Cells.Add(cell);
		return cell;
	}
	#endregion
}
