/*
 * Scene component that hands out lobby UI objects by prefab path. GetObject maps each known path
 * string to an object assigned in the inspector, so callers reuse scene objects instead of loading
 * prefabs. The first instance to wake becomes the static Inst. The lobby UI path is loaded from
 * Resources under a different folder, and any path not listed returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria
{
    public class LobbyUIReferences : MonoBehaviour
    {
        /// <summary>
        /// Each field is set in the inspector; a field left empty makes GetObject return null for
        /// its path, the same as an unknown path.
        /// </summary>
        public GameObject achievementList;
        public GameObject achievemenetConfim;
        public GameObject chatting;
        public GameObject levelSelect;
        public GameObject bonus;
        public GameObject pvP;
        public GameObject guild;
        public GameObject mission; // 미션메뉴
        public GameObject contentLevelLock;
        public GameObject expedition;
        public GameObject infiniteDungeonInfo;
                              
        public GameObject friend;
        public GameObject guardianInfo;
        public GameObject guildSearch;
        public GameObject myGuildInfo;
        public GameObject inven;
        public GameObject mailList;
        /// <summary>
        /// sysMsgUIObj serves the 00_SysMsgUI path and systemMsgUI serves 08_SystemMsgUI; they are
        /// separate fields.
        /// </summary>
        public GameObject sysMsgUIObj;
        public GameObject characterInfo;
        public GameObject party_list;


        public GameObject attend;
        public GameObject rewardInfo;
        public GameObject vipInfo;
        public GameObject systemMsgUI;
        public GameObject shopEffect;
        public GameObject shopMain;
        public GameObject savantCard;
        public GameObject shop;
        public GameObject shopSpecial;
        public GameObject shopItemSell;
        public GameObject crystalShop;
        public GameObject shopSoulStone;

        /// <summary>
        /// Returned for the two UIPrefabs/World paths.
        /// </summary>
        public GameObject stage;
        public GameObject stageInfo;

        /// <summary>
        /// Stays null until some instance's Awake runs, so reading Inst before that returns null.
        /// </summary>
        private static LobbyUIReferences instReferences = null;
        public static LobbyUIReferences Inst
        {
            get
            {
                return instReferences;
            }       
        }

        void Awake()
        {
            // The first instance wins, and a later LobbyUIReferences leaves Inst pointing at the
            // earlier one. Nothing in this class sets it back to null.
            if(null == instReferences)
            {
                instReferences = this; 
            }
        }

        public static void Init()
        {

        }

        /// <summary>
        /// Matching is exact and case-sensitive, as in any C# string switch. A null or unlisted
        /// path falls through with destObject still null. Example: "UIPrefabs/Shop/03_Shop" returns
        /// shop.
        /// </summary>
        public GameObject GetObject(string _Path)
        {
            GameObject destObject = null;

            switch(_Path)
            {
                case "UIPrefabs/MainUI/00_SysMsgUI":
                    destObject = sysMsgUIObj;
                    break;
                case "UIPrefabs/MainUI/01_LobbyUI":
                    // Unlike the other cases, this returns a prefab asset from a Resources folder
                    // rather than a scene object, and loads it again on every call; Resources.Load
                    // returns null if nothing is at Switch/01_LobbyUI.
                    destObject = Resources.Load<GameObject>("Switch/01_LobbyUI");
                    break;               
                case "UIPrefabs/MainUI/02_CharacterInfo":
                    destObject = characterInfo;
                    break;
                case "UIPrefabs/MainUI/04_Party_list":
                    destObject = party_list;
                    break;
                case "UIPrefabs/MainUI/08_SystemMsgUI":
                    destObject = systemMsgUI;
                    break;
                case "UIPrefabs/MainUI/05_Attend":
                    destObject = attend;
                    break;
                case "UIPrefabs/MainUI/06_RewardInfo":
                    destObject = rewardInfo;
                    break;
                case "UIPrefabs/MainUI/07_VipInfo":
                    destObject = vipInfo;
                    break;
                case "UIPrefabs/Guardian/01_GuardianInfo":
                    destObject = guardianInfo;
                    break;
                case "UIPrefabs/Shop/00_ShopEffect":
                    destObject = shopEffect;
                    break;
                case "UIPrefabs/Shop/01_ShopMain":
                    destObject = shopMain;
                    break;
                case "UIPrefabs/Shop/02_SavantCard":
                    destObject = savantCard;
                    break;
                case "UIPrefabs/Shop/03_Shop":
                    destObject = shop;
                    break;
                case "UIPrefabs/Shop/04_ShopSpecial":
                    destObject = shopSpecial;
                    break;
                case "UIPrefabs/Shop/05_ShopItemSell":
                    destObject = shopItemSell;
                    break;
                case "UIPrefabs/Shop/06_CrystalShop":
                    destObject = crystalShop;
                    break;
                case "UIPrefabs/Shop/08_ShopSoulStone":
                    destObject = shopSoulStone;
                    break;
                case "UIPrefabs/Inventory/01_Inven":
                    destObject = inven;
                    break;
                case "UIPrefabs/Achievement/01_AchievementList":
                    destObject = achievementList;
                    break;
                case "UIPrefabs/Achievement/03_AchievemenetConfim":
                    destObject = achievemenetConfim;
                    break;
                case "UIPrefabs/Contents/01_Bonus":
                    destObject = bonus;
                    break;
                case "UIPrefabs/Contents/00_LevelSelect":
                    destObject = levelSelect;
                    break;
                case "UIPrefabs/Contents/03_PvP":
                    destObject = pvP;
                    break;
                case "UIPrefabs/Contents/04_Guild":
                    destObject = guild;
                    break;
                case "UIPrefabs/Contents/05_Mission":
                    destObject = mission;
                    break;
                // These three Contents keys have no number prefix, so callers must pass them
                // exactly as written.
                case "UIPrefabs/Contents/Expedition":
                    destObject = expedition;
                    break;
                case "UIPrefabs/Contents/InfiniteDungeonInfo":
                    destObject = infiniteDungeonInfo;
                    break;
                case "UIPrefabs/Contents/ContentLevelLock":
                    destObject = contentLevelLock;
                    break;
                case "UIPrefabs/Friend/01_Friend":
                    destObject = friend;
                    break;
                case "UIPrefabs/Chatting/01_Chatting":
                    destObject = chatting;
                    break;
                case "UIPrefabs/Mail/01_MailList":
                    destObject = mailList;
                    break;
                case "UIPrefabs/Guild/01_GuildSearch":
                    destObject = guildSearch;
                    break;
            
                case "UIPrefabs/Guild/02_MyGuildInfo":
                    destObject = myGuildInfo;
                    break;
                case "UIPrefabs/World/01_Stage":
                    destObject = stage;
                    break;
                case "UIPrefabs/World/02_StageInfo":
                    destObject = stageInfo;
                    break;
            }

            return destObject;
        }     

        static Dictionary<string, int> pathTable = null;
    }
}
