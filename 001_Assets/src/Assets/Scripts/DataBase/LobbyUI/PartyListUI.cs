using UnityEngine;
using System.Collections;

namespace Torvaria
{
    public class PartyListUI : BaseSceneUI
    {
		public UIReuseGrid creatureSlot;
        public GameObject portraitPrefab;

        /// <summary>
        /// Sorts the guardian list in place. The loop only skips current party members and builds
        /// no slots.
        /// </summary>
        protected override void OnShow(object _param)
        {
            // 파티 정보 셋 팅 
            System.Collections.ArrayList party = References._GamerData.GetParty(References._GamerData.selectPartyID);

			// 파티에 참여 시키지 않은 사람은, 레벨,배치 순으로 리스트 
			References._GamerData.guardians.SortGuadianList();
			foreach (Servant c in References._GamerData.guardians.mGuardianList)
            {
				Fensanix.ANewGDR.AData servantTable = c.GetCharacterTableData();
                // 현재 파티에 참여 시키지 않은 길드원 
                if (party != null && party.Contains(c)) continue;
            }
        }

    }
}
