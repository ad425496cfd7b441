/*
 * Scroll-view cell that stores its row's TableData and index and passes the row to
 * servantUI.Init5; a null row leaves servantUI unchanged.
 */
using UnityEngine;
using static Fensanix.ABDR;

namespace Torvaria
{
	public class ServantPromotionGearInfoBoxUI : UIReuseScrollViewCell
	{
		public ServantUI servantUI;
		// 테이블 데이터
		private TableData td;
		private int index;
		
		public override void UpdateData(object _CellData, int _index)
		{
			// The cast throws if the cell data is not a TableData; null passes through.
			td = (TableData)_CellData;
			index = _index;
			
			SetData();
		}
		
		public void SetData()
		{
			if(td != null)
			{
				servantUI.Init5(td);
			}
		}
		
		public void Refresh()
		{
			if(td != null)
			{ SetData(); }
		}
	}
}
