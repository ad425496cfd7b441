/*
 * Holds a servant's item slot: the slotted item id, a preloaded item id, grade, position and
 * experience. SetSlotGrade derives the grade and a clamped experience from an upgrade-table row
 * id. IsInfoView uses the equip state or ServantTable's icon status to decide whether the slot has
 * something to show.
 */
using System;
using Fensanix;
using static Fensanix.ANewGDR;
using UnityEngine;

namespace Torvaria
{
    [Serializable]
    public class ServantSlot
    {
        public int                  tableID;
        public int                  grade;
        public int                  position;
        public int tableIDPreloaded;

        		// 테스트용
		public int					exp;
		// 테스트용

		public ServantSlot(int _position)
		{
			tableID				= 0;
			grade				= 0;

			// 테스트 용
			exp					= 0;
			//테스트 용

			this.tableIDPreloaded = 0;
			this.position       = _position;
		}

        /// <summary>
        /// Equipped only when the preloaded id is non-zero and matches tableID; two zeros count as
        /// not equipped.
        /// </summary>
        public bool                 IsEquiped()
        {
            if (this.tableIDPreloaded != 0 &&
                this.tableIDPreloaded == this.tableID)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// _Id is an upgrade-table row id, and the grade is its offset from the start of its rarity
		/// band, e.g. rarity_three_start + 2 gives grade 2.
		/// </summary>
		public int				SetSlotGrade(int _Id, int _Exp)
		{
			AData		itemTable		= GameDataRepository.Inst.GetItemUpgardeTableData(_Id);			// 아이템 등급 테이블
			AData		svtTable		= GameDataRepository.Inst.GetItemTableData(this.tableID);		// 서번트 캐릭터 아이템 등급 테이블
			int			MaxGrade		= svtTable.GetValueInt(ItemTableKey.MAX_UPGRADE);				// 서번트 등급 반환
			// Stays 0 when no upgrade row exists for _Id.
			int			MaxExp			= 0;															// 최대 경험치

			// 최대 경험치 획득
			if (itemTable != null)
			{
				MaxExp					= itemTable.GetValueInt(ItemUpgradeTableKey.UPGRADE_EXP);				// 캐릭터 업그레이드 테이블 중 경험치 량
			}

			// 서번트 경험치값 세팅
			this.exp					= _Exp;

			// 서번트 성급 체크

			if ((_Id >= ItemUpgradeTableKey.rarity_two_start && _Id < ItemUpgradeTableKey.rarity_three_start))
			{
				this.grade				= _Id - ItemUpgradeTableKey.rarity_two_start;
				// At the last grade below MaxGrade with experience filled, the grade goes up once
				// more and experience is clamped; e.g. MaxGrade 5, offset 4 and exp 900 against
				// MaxExp 800 give grade 5 and exp 800.
				if (this.grade >= (MaxGrade - 1) && this.exp >= MaxExp)
				{
					this.exp			= MaxExp;
					this.grade			+= 1;
				}
			}
			else if ((_Id >= ItemUpgradeTableKey.rarity_three_start && _Id < ItemUpgradeTableKey.rarity_four_start))
			{
				this.grade				= _Id - ItemUpgradeTableKey.rarity_three_start;
				if (this.grade >= (MaxGrade - 1) && this.exp >= MaxExp)
				{
					this.exp			= MaxExp;
					this.grade			+= 1;
				}
			}
			else if (_Id >= ItemUpgradeTableKey.rarity_four_start)
			{
				this.grade				= _Id - ItemUpgradeTableKey.rarity_four_start;
				if (this.grade >= (MaxGrade - 1) && this.exp >= MaxExp)
				{
					this.exp			= MaxExp;
					this.grade			+= 1;
				}
			}



			// An _Id below rarity_two_start matches no band, so grade keeps its earlier value
			// while exp is still overwritten.
			return this.grade;
		}

        public int                  GetItemCount()
        {
            return References._GamerData.Inven.GetItemCount(this.tableIDPreloaded);
        }

        public AData                GetTableDataPreloaded()
        {
            return GameDataRepository.Inst.GetItemTableData(this.tableIDPreloaded);
        }

		public AData				GetTableData()
		{
			return GameDataRepository.Inst.GetItemTableData(this.tableID);
		}

		public int					GetRarity()
		{
			AData					Table	= GetTableData();
			int						Rare	= Table.GetValueInt(ItemTableKey.rarity_type);
			return Rare;
		}
        
        /// <summary>
        /// Status is Equip when equipped, otherwise ServantTable is asked for the preloaded item at
        /// _Level; only Equip and Craft return true.
        /// </summary>
        public bool                 IsInfoView(int _Level)
        {
            var status = IsEquiped()
                ? ServantTable.SlotIconStatus.Equip
                : ServantTable.GetSlotIconStatus(this.tableIDPreloaded, _Level);
            if (status == ServantTable.SlotIconStatus.Equip ||
                status == ServantTable.SlotIconStatus.Craft)
            {
                return true;
            }
            return false;
        }
	}
}
