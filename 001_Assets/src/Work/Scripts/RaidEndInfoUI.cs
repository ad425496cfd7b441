/*
 * Fills one raid result card with a count or potion label, the stage's base gold and gold bonus,
 * the team exp, and one icon per distinct dropped item id. The gold bonus is the guild gold skill
 * value plus the hot-time gold percent while that event is open. The box sprites grow and the
 * empty-drop statement moves down for each extra row of five distinct items.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Fensanix;
using Torvaria;

namespace Torvaria
{
	public class RaidEndInfoUI : MonoBehaviour {

		public UISprite[] boxSprite;
		public UISprite titleSprite;
		public UILabel indexLabel;
		public UILabel goldLabel;
		public UILabel goldPlusLabel;
		public GameObject statement;
		public GameObject itemObject;
		public UIGrid creatureSlot;

		public GameObject portraitPrefab;
		public UILabel expLabel;

		private float mGoldValue;
		private float mExpValue;

		public void SetData(int _index, int _teamExp, int _gold, ArrayList _itemSlot, bool _isPotion)
		{
			// Used as a multiplier on base gold: gold 1000 with a value of 0.15 shows "(+150)".
			mGoldValue = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Gold);
			
			if (!_isPotion)
			{
				indexLabel.text = _index.ToString() +" "+ StringTable.Get("$$NumCount");
			}
			else
			{
				indexLabel.text = StringTable.Get("$$ExpPotion");
			}
			itemObject.SetActive(!_isPotion);
			statement.GetComponent<UILabel>().text = StringTable.Get("$$NoRaidItem");

			Fensanix.ANewGDR.AData tStageTd = GameDataRepository.Inst.GetStageTableData(References._GamerData.selectStageID);
			int mGoldIndex = tStageTd.GetValueInt(StageTableKey.gold);
			goldLabel.text = string.Format("{0:N0}",mGoldIndex);

			expLabel.text = _teamExp.ToString();

			if (References._GamerData.mEventInfo.mHotTimeEvent.IsOpen(LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.mRaidEndUI.nowTime))
			{
				mGoldValue += References._GamerData.mEventInfo.mHotTimeEvent.GetGoldPercent(References._GamerData.GetDateTime());
			}
			if (mGoldValue <= 0)
			{
				goldPlusLabel.text = string.Empty;
			}
			else
			{
				goldPlusLabel.text = "(+" +(int)(mGoldIndex * mGoldValue) + ")";
			}
			

			statement.SetActive(false);
			
			// Counts repeats of each id: drops [7, 7, 9] become {7: 2, 9: 1}, giving two icons.
			Dictionary<int, int> tItemSlot = new Dictionary<int, int>();
			foreach (int i in _itemSlot)
			{
				int tIndex = i;
				if (tItemSlot.ContainsKey(tIndex))
				{
					tItemSlot[tIndex]++;
				}
				else
				{
					tItemSlot.Add( tIndex, 1);
				}
			}
			
			// Extra rows beyond the first: 0 to 5 distinct items give 0, 6 to 10 give 1, and 11
			// gives 2.
			int tSlotLv = tItemSlot.Count / 5;
			
			if (tItemSlot.Count >= 5 && tItemSlot.Count % 5 == 0)
			{
				tSlotLv--;
			}

			for(int i = 0; i < boxSprite.Length; i++)
			{
				// Each extra row adds 98 to every box height and moves the statement 62 units
				// down.
				boxSprite[i].height += ( 98 * tSlotLv );
			}

			Vector3 tPos = statement.transform.localPosition;
			tPos.y -= (62 * tSlotLv);
			statement.transform.localPosition = tPos;
			
			int tCount = tItemSlot.Count;
			foreach( KeyValuePair<int, int> kv in tItemSlot )
			{
				GameObject _Object = Util.InstantiatePrefab(portraitPrefab, creatureSlot.transform);
				_Object.SetActive(true);
				_Object.GetComponent<ShopItemSlot>().InitData(kv.Key, kv.Value, false);
			}
			
			
			// The statement hidden earlier is shown again only when nothing dropped.
			if (tCount == 0)
			{
				statement.SetActive(true);
			}
			
			creatureSlot.Reposition();
		}
	}
}
