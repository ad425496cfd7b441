using UnityEngine;

namespace Torvaria
{
    //가디언 목록의 분류 탭.. 탭 이름이 곧 파티 번호(GamerData.selectPartyID, PartyType)이다.
    public class GuardianListCategoryTab : MonoBehaviour
    {
        public enum Name
        {
            Normal = 1,                 //스테이지 (일반)
            Boss_Battle = 2,            //스테이지 (보스)
            League = 3,                 //리그 방어
            Opponent = 4,               //리그 공격
            Unlimited_Dungeon = 16,     //차원의 문 (무한 던전)
        }
    }
}
