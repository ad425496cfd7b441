/*
 * Holds one party as an array of character table ids indexed by slot, with tableId naming the
 * contents table row the party belongs to. Slot 0 is the hero and slots 1 and up are guardians, so
 * the guardian queries start at index 1 while whole-party queries start at 0. A value of 0 (or
 * below 0) means an empty slot. The array length comes from
 * ContentsInfoTableKey.slot_id_type_count.
 */
using System.Collections;
using UnityEngine;
using LitJson;

namespace Torvaria
{
    [System.Serializable]
    public partial class Party
    {
        public int tableId;
        /// <summary>
        /// The field initialiser already allocates the array, so the copy constructor can fill it
        /// before InitParty is ever called.
        /// </summary>
        public int[] party = new int[ContentsInfoTableKey.slot_id_type_count];

        public Party()
        {
            InitParty();
        }

        public Party(Party _Party)
        {
            tableId = _Party.tableId;
            // SetParty copies by this array's length, so the source party's array must be at least
            // as long or indexing throws.
            SetParty(_Party);
        }

        /// <summary>
        /// set party
        /// </summary>
        /// <param name="_Party"></param>
        public void SetParty(Party _Party)
        {
            for (int i = 0; i < party.Length; i++)
            {
                party[i] = _Party.party[i];
            }
        }

        /// <summary>
        /// init party
        /// </summary>
        public void InitParty()
        {
            party = new int[ContentsInfoTableKey.slot_id_type_count];
        }

        /// <summary>
        /// 파티에 들어가 있나
        /// </summary>
        public bool IsParty(int _tableID)
        {
            // Searches every slot including the hero slot; passing 0 returns true whenever any
            // slot is empty.
            foreach (int i in party)
            {
                if (i == _tableID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 파티칸이 꽉차 있나
        /// </summary>
        public bool IsFull()
        {
            // Only guardian slots are checked, so a party with an empty hero slot can still count
            // as full.
            for (int i = 1; i < party.Length; i++)
            {
                if (party[i] == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 파티가 비어있나
        /// </summary>
        public bool IsEmpty()
        {
            for (int i = 0; i < party.Length; i++)
            {
                if (party[i] > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 수호신 칸이 비어있나
        /// </summary>
        public bool IsGuardianEmpty()
        {
            for (int i = 1; i < party.Length; i++)
            {
                if (party[i] > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 파티 슬롯이 비어있나
        /// </summary>
        public bool IsSlotEmpty(int _Slot)
        {
            if (party[_Slot] > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 영웅이 비어있나
        /// </summary>
        public bool IsHeroEmpty()
        {
            if (party[0] > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 비어있는 슬롯을 뽑는다
        /// </summary>
        public int GetEmptySlot()
        {
            // Returns the first guardian slot holding 0 or less; when all are filled it falls back
            // to slot 1, so callers cannot tell "slot 1 free" from "none free".
            for (int i = 1; i < party.Length; i++)
            {
                if (party[i] <= 0)
                {
                    return i;
                }
            }

            return 1;
        }

        /// <summary>
        /// 파티원 갯수
        /// </summary>
        public int GetCount()
        {
            int count = 0;
            for (int i = 0; i < party.Length; i++)
            {
                if (party[i] > 0)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 파티에서 슬롯 찾기
        /// </summary>
        public int GetSlot(int _tableID)
        {
            // The hero slot is skipped, so a hero id returns -1 just like an id that is absent.
            for (int i = 1; i < party.Length; i++)
            {
                if (party[i] == _tableID)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 값 가져오기
        /// </summary>
        public int GetValue(int _slotId)
        {
            return party[_slotId];
        }

        /// <summary>
        /// 값 셋팅 하기
        /// </summary>
        public void SetValue(int _slotId, int _servantId)
        {
            party[_slotId] = _servantId;
        }

        /// <summary>
        /// 파티 전투력
        /// </summary>
        /// <returns></returns>
        public int GetPower()
        {
            // Each non-zero id is looked up through the gamer data and its servant power is added;
            // for ids 5 and 9 with powers 1200 and 800 the result is 2000.
            ArrayList aServants = new System.Collections.ArrayList();
            foreach (int i in party)
            {
                if (i == 0)
                {
                    continue;
                }

                aServants.Add(References._GamerData.GetServantByTableID(i));
            }

            int power = 0;
            foreach (Servant s in aServants)
            {
                power += s.GetPower();
            }

            return power;
        }

        ///
        /// Table Access.
        ///

        public ContentsInfoTable.SlotIdType GetSlotIdType(int _index)
        {
            // The key is slot_id_type, the array separator and a one-based suffix, so index 0
            // reads the first table entry.
            return (ContentsInfoTable.SlotIdType)(this.GetTableData().GetValueInt(ContentsInfoTableKey.slot_id_type + Define.String.ArraySep + (_index + 1)));
        }

        /// <summary>
        /// 테이블 가져오기
        /// </summary>
        public Fensanix.ANewGDR.AData GetTableData()
        {
            return GameDataRepository.Inst.GetContentsInfoTableData(tableId);
        }

        /// <summary>
        /// 같은 Party 인지 확인
        /// </summary>
        public bool Equals(Party _Party)
        {
            // Only the slot arrays are compared, element by element over this party's length;
            // tableId is ignored. This is an overload, not an override of object.Equals.
            for (int i = 0; i < party.Length; i++)
            {
                if (party[i] != _Party.party[i])
                    return false;
            }

            return true;
        }
    }
}
