/*
 * Fills the labelled widgets of a seal info panel from item table rows. Each Info pairs a StatType
 * with a GameObject, and Set writes one string into the first element of that type as label text,
 * or else as a sprite name. Init fills the main view: icon, name, owned count, stat lines and
 * message. Init2 fills the recipe view: ingredient icons, owned/needed counts, rarity colors and
 * gold. InitRightName only updates the name.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ServantItemUI : MonoBehaviour
	{
		/// <summary>
		/// Keys matched against Info.statType. A type with no matching element is silently skipped
		/// by Set.
		/// </summary>
		public enum StatType
		{
			Name,
			Icon,
			StoneCount,
			DescSimple,
			DescState,
			DescOhter,
			MaterialItemIcon1,
			MaterialItemIcon2,
			MaterialItemIcon3,
			MaterialItemIcon4,
			MaterialItemIcon5,
			MaterialItemIcon6,
			MaterialItemCount1,
			MaterialItemCount2,
			MaterialItemCount3,
			MaterialItemCount4,
			MaterialItemCount5,
			MaterialItemCount6,
			Gold,
			Message,
			Remark1,
			Remark2,
			Remark3,
			Remark4,
			Remark5,
		}

		[System.Serializable]
		public class Info
		{
			public StatType statType;
			public GameObject obj;

			/// <summary>
			/// A UILabel takes priority over a UISprite. An object with neither is left unchanged.
			/// </summary>
			public void Set(string _value)
			{
				Component label = obj.GetComponent(typeof(UILabel));
				if (label != null)
				{
					(label as UILabel).text = _value;
				}
				else
				{
					Component sprite = obj.GetComponent(typeof(UISprite));
					if (sprite != null)
					{
						(sprite as UISprite).spriteName = _value;
					}
				}
			}
		}

		public Info[] elements;
		public UISprite[] itemBack;
		public UISprite[] itemFrame;


		/// <summary>
		/// Only the first element with the matching type is written. A later duplicate of the same
		/// type is never updated.
		/// </summary>
		public void Set(StatType _statType, string _value)
		{
			foreach (Info e in elements)
			{
				if (e.statType == _statType)
				{
					e.Set(_value);
					break;
				}
			}
		}

		#region Start
		public void Init(AData _tdItem, AData _tdItemParam, string _message)
		{
			string icon = _tdItem.GetValue(ItemTableKey.icon);
			string name = _tdItem.GetValue(ItemTableKey.name_str);

			Set(StatType.Icon, icon);
			Set(StatType.Name, name);

			//보유 개수 갱신
			{
				int imageType = (int)StatType.StoneCount;
				int itemCount = References._GamerData.Inven.GetItemCount(_tdItem.GetValueInt(ItemTableKey.id));
				Set((StatType)imageType, itemCount.ToString());
			}

			{
				// Rate-type stats are multiplied by 100 for display, so an ATK_SPEED of 0.15 shows
				// as 15. Flat stats are shown as stored.
				float physicalDmg = 		Stat.GetParameter(_tdItemParam, 	Stat.Parameter.ElementIndex.DMG_PHYSICAL);
				float magicDmg =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.DMG_MAGIC);
				float physicalDef =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_PHYSICAL);
				float magicDef =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_MAGIC);
				float maxHP =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.HP_MAX);
				float attackSpeed =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.ATK_SPEED) * 100;
				float moveSpeed =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.MOVE_SPEED) * 100;
				float criticalPercent =		Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.CRI_RATE) * 100;
				float criticalDmg =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.CRI_DMG) * 100;

				float ColdRes =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_COLD);
				float FireRes =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_FIRE);
				float ElecRes =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_ELEC);
				float SlowRes =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_SLOW);
				float StunRes =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.RES_STUN);
				float GaugeBonus =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.GAUGE_UP) * 100;
                float Recover =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.HP_RESTORE) * 100;
                float Penetration =			Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.PIERCE_RATE) * 100;
                float GaugeRecover =		Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.GAUGE_RESTORE) * 100;
				float Evasion =				Stat.GetParameter(_tdItemParam,		Stat.Parameter.ElementIndex.EVASION) * 100;

				// Zero-valued stats are left out, and each line ends with CRLF. An item with no
				// non-zero stats yields an empty description.
				string description = string.Empty;

				if (physicalDmg != 0)
					description += "물리공격력 : " + physicalDmg + "\r\n";

				if (magicDmg != 0)
					description += "마법공격력 : " + magicDmg + "\r\n";

				if (physicalDef != 0)
					description += "물리방어력 : " + physicalDef + "\r\n";

				if (magicDef != 0)
					description += "마법방어력 : " + magicDef + "\r\n";

				if (maxHP != 0)
					description += "최대HP : " + maxHP + "\r\n";

				if (attackSpeed != 0)
					description += "공격속도 : " + attackSpeed + "\r\n";

				if (moveSpeed != 0)
					description += "이동속도 : " + moveSpeed + "\r\n";

				if (criticalPercent != 0)
					description += "크리티컬확율 : " + criticalPercent + "\r\n";

				if (criticalDmg != 0)
					description += "크리티컬데미지 : " + criticalDmg + "\r\n";

				if (ColdRes != 0)
					description += "빙결저항 : " + ColdRes + "\r\n";

				if (FireRes != 0)
					description += "화상저항 : " + FireRes + "\r\n";

				if (ElecRes != 0)
					description += "감전저항 : " + ElecRes + "\r\n";

				if (SlowRes != 0)
					description += "둔화저항 : " + SlowRes + "\r\n";

				if (StunRes != 0)
					description += "기절저항 : " + StunRes + "\r\n";

				if (GaugeBonus != 0)
					description += "게이지보너스 : " + GaugeBonus + "\r\n";

                if (Recover != 0)
					description += "회복력 : " + Recover + "\r\n";

                if (Penetration != 0)
					description += "관통력 : " + Penetration + "\r\n";

                if (GaugeRecover != 0)
					description += "게이지회복력 : " + GaugeRecover + "\r\n";

				if (Evasion != 0)
					description += "회피율 : " + Evasion + "\r\n";

				Set(StatType.DescOhter, description);
			}

			Set(StatType.Message, _message);
		}

		public void InitRightName(AData _td)
		{

			string name = _td.GetValue(ItemTableKey.name_str);
			Set(StatType.Name, name);

		}

		/// <summary>
		/// Expects the item to have a recipe row, since tdSealCreation is read with no null check.
		/// The loop runs over itemFrame.Length, so itemBack must be at least that long, and every
		/// index from 3 up uses the fourth ingredient.
		/// </summary>
		public void Init2(AData _td)
		{
			string icon = _td.GetValue(ItemTableKey.icon);
			string name = _td.GetValue(ItemTableKey.name_str);
			Set(StatType.Icon, icon);
			Set(StatType.Name, name);
			int tableID = _td.GetValueInt(ItemTableKey.id);
			AData tdSealCreation = GameDataRepository.Inst.GetServantSealCreationTableData(tableID);

			int itemRarityType = _td.GetValueInt(ItemTableKey.rarity_type);
			int itemId_1 = tdSealCreation.GetValueInt(SealCreationTableKey.item1_id);
			int itemId_2 = tdSealCreation.GetValueInt(SealCreationTableKey.item2_id);
			int itemId_3 = tdSealCreation.GetValueInt(SealCreationTableKey.item3_id);
			int itemId_4 = tdSealCreation.GetValueInt(SealCreationTableKey.item4_id);

			for (int i = 0; i < itemFrame.Length; i++)
			{
				AData tdItem = null;
				if(i == 0)
					tdItem = GameDataRepository.Inst.GetItemTableData(itemId_1);
				else if(i == 1)
					tdItem = GameDataRepository.Inst.GetItemTableData(itemId_2);
				else if(i == 2)
					tdItem = GameDataRepository.Inst.GetItemTableData(itemId_3);
				else
					tdItem = GameDataRepository.Inst.GetItemTableData(itemId_4);

				// An ingredient with no item row keeps its previous colors.
				if(tdItem == null)
					continue;
				
				// Reuses the variable that held the parent item's rarity. Each ingredient's own
				// rarity replaces it before coloring.
				itemRarityType = tdItem.GetValueInt(ItemTableKey.rarity_type);

				if (itemRarityType != 0)
				{
					itemBack[i].color = ServantTable.GetRarityColor((ServantTable.RarityType)itemRarityType);
					itemFrame[i].color = ServantTable.GetRarityColor((ServantTable.RarityType)itemRarityType);
				}
				else
				{
					itemBack[i].color = Define.Color.rarityColorTop1;
					itemFrame[i].color = Define.Color.rarityColorTop1;
				}

			}


			// For id 0 or an unknown id, the icon text is the empty string.
			Set(StatType.MaterialItemIcon1, GetMaterialItemIcon(itemId_1));
			Set(StatType.MaterialItemIcon2, GetMaterialItemIcon(itemId_2));
			Set(StatType.MaterialItemIcon3, GetMaterialItemIcon(itemId_3));
			Set(StatType.MaterialItemIcon4, GetMaterialItemIcon(itemId_4));

			// Shown as owned/needed, so 2 held with 3 required gives "2/3".
			string itemCount1 = References._GamerData.Inven.GetItemCount(itemId_1) + "/" + tdSealCreation.GetValueInt(SealCreationTableKey.item1_count);
			string itemCount2 = References._GamerData.Inven.GetItemCount(itemId_2) + "/" + tdSealCreation.GetValueInt(SealCreationTableKey.item2_count);
			string itemCount3 = References._GamerData.Inven.GetItemCount(itemId_3) + "/" + tdSealCreation.GetValueInt(SealCreationTableKey.item3_count);
			string itemCount4 = References._GamerData.Inven.GetItemCount(itemId_4) + "/" + tdSealCreation.GetValueInt(SealCreationTableKey.item4_count);

			Set(StatType.MaterialItemCount1, itemCount1);
			Set(StatType.MaterialItemCount2, itemCount2);
			Set(StatType.MaterialItemCount3, itemCount3);
			Set(StatType.MaterialItemCount4, itemCount4);

			int gold = tdSealCreation.GetValueInt(SealCreationTableKey.gold);
			// N0 adds group separators and drops decimals, so 12500 gives "12,500" under a culture
			// that uses commas.
			Set(StatType.Gold, string.Format("{0:N0}", gold));
		}

		/// <summary>
		/// Only positive ids with a table row return an icon name. Every other id returns the empty
		/// string.
		/// </summary>
		private string GetMaterialItemIcon(int _itemId)
		{
			if (_itemId > 0)
			{
				AData tdItem = GameDataRepository.Inst.GetItemTableData(_itemId);
				if (tdItem != null)
				{
					return tdItem.GetValue(ItemTableKey.icon);
				}
			}

			return string.Empty;
		}
		#endregion
	}
}
