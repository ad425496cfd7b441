using UnityEngine;

//UIReuseGrid 가 재사용하는 셀.. 보이는 줄만큼만 만들어 두고 스크롤될 때 데이터만 바꿔 끼운다.
//상속받은 슬롯은 UpdateData 에서 받은 데이터로 자기 위젯을 채운다.
public class UIReuseScrollViewCell : MonoBehaviour
{
	[System.NonSerialized] public UIReuseGrid	m_Grid;
	[System.NonSerialized] public int			m_DataIndex = -1;
	[System.NonSerialized] public object		m_CellData;

	public int DataIndex { get { return m_DataIndex; } }
	public object CellData { get { return m_CellData; } }

	//그리드가 이 셀에 _index 번째 데이터를 맡길 때 불린다.
	public virtual void UpdateData(object CellData, int index)
	{
	}

	internal void SetData(UIReuseGrid _grid, object _data, int _index)
	{
		m_Grid = _grid;
		m_CellData = _data;
		m_DataIndex = _index;
		UpdateData(_data, _index);
	}
}
