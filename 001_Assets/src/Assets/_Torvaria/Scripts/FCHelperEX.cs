/*
 * Runs a configured list of function entries. Entries with groupID 0 or less run at once in array
 * order, then each positive groupID runs one randomly chosen subgroup. Each HelperEX skips itself
 * when inactive and otherwise calls now or after its delay.
 */
using System;
using System.Collections;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	[Serializable]
	public class FCHelperEX
	{
		[Serializable]
		public class HelperEX : FunctionCollection.Helper
		{
			public int groupID;
			public int subGroupID;
			public float delay;
			public bool inactive;

			public void Call()
			{
				if(inactive)
				{
					return;
				}
				
				if(delay > 0.0f)
				{
					MonoBehaviourFunctions.Inst.FunctionCallAfterSeconds(delay, this, false);
				}
				else
				{
					FunctionCollection.Inst.Call(this);
				}
			}
		}
		
		public HelperEX[] functions;
		
		/// <summary>
		/// Every entry passed in shares one groupID, so this returns false exactly when the list
		/// already holds an entry with the same subGroupID.
		/// </summary>
		private bool CheckUniqueGroupID(ArrayList _list, HelperEX _comp)
		{
			foreach(HelperEX comp in _list)
			{
				if(comp.groupID != _comp.groupID)
				{
					continue;
				}
				
				if(comp.subGroupID == _comp.subGroupID)
				{
					return false;
				}
			}
			
			return true;
		}
		
		private ArrayList GetListUniqueGroupID(ArrayList _src)
		{
			ArrayList newList = new ArrayList();
			
			foreach(HelperEX comp in _src)
			{
				if(!CheckUniqueGroupID(newList, comp))
				{
					continue;
				}
				
				newList.Add(comp);
			}
			
			return newList;
		}

		public void Call()
		{
			Hashtable comps = new Hashtable();

			foreach(HelperEX func in functions)
			{
				if(func.groupID > 0)
				{
		            ArrayList list = comps[func.groupID] as ArrayList;
		            if(null == list)
		            {
		                comps.Add(func.groupID, list = new ArrayList());
		            }

					list.Add(func);
					continue;
				}
				
				func.Call();
			}
			
			// Hashtable order is unspecified, so groups run in no fixed order.
			foreach(DictionaryEntry entry in comps)
			{
				ArrayList arrayList = entry.Value as ArrayList;
				ArrayList listUnique = GetListUniqueGroupID(arrayList);
				
				// Picking among distinct subgroups gives each subgroup equal odds; e.g. A(sub 2),
				// B(sub 2), C(sub 3) yield [A, C], and picking A runs both A and B.
				int randomIndex = UnityEngine.Random.Range(0, listUnique.Count);
				HelperEX comp = listUnique[randomIndex] as HelperEX;
				if(comp.subGroupID > 0)
				{
					foreach(HelperEX element in arrayList)
					{
						if(element.subGroupID == comp.subGroupID)
						{
							element.Call();
						}
					}
					continue;
				}
				
				comp.Call();
			}
		}
	}
}
