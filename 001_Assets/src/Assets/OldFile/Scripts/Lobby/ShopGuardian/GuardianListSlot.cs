/*
 * A reusable scroll-list cell that draws one guardian. It shows the icon, rarity colour and plus
 * level, level text, class icon and a row of grade stars, plus overlays for the inactive state
 * (with stone progress) and the summonable state. UpdateData receives a SlotInfo and Init applies
 * it. Clicks route by state: an inactive guardian opens its summon info, an owned one refreshes
 * the selection view, and a summonable one asks for gold confirmation. That confirmation sends a
 * summon request whose response adds the guardian, updates this cell's SlotInfo and refreshes the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria{
public class GuardianListSlot : UIReuseScrollViewCell{    // 원래 UIReuseGridCell 였음.

            public UIReuseSprite mGrayIcon;
            public UISprite mRarity;
            public UILabel mLv;
            public UILabel mRarityPlus;         // 레어도 계급
            public UIGrid mStarGird;
            public GameObject[] mStars;
            /// <summary>
            /// Star instances created so far, reused when the cell is rebound; AddStar grows the
            /// list and nothing here removes from it.
            /// </summary>
            List<GameObject> mStarObjs = new List<GameObject>();
            public GameObject mStar;

            public GameObject mSelect;
            public GameObject mNew;

            // ++). 소환과 비활성 부분을 슬롯에서 표시 해주기 위해서 UI를 추가함.
            public GameObject mSummon;
            public GameObject mInActive;
            public UILabel mSummonLabel;
            public UILabel mInActiveLabel;

            public UISprite mClassIcon;

            /// <summary>
            /// The SlotInfo last given; the summon response writes back to it, so the state
            /// survives when the cell is rebound.
            /// </summary>
            SlotInfo mGuardianInfo;

            Servant mGuardian;

            int mIndex; 

            int mStoneId;
            bool IsActive;                  // 초기 값이 false; 클릭하면 활성 true;
            /// <summary>
            /// Summonable state copied from SlotInfo; it chooses the click path in
            /// OnClickRefreshGuardianInfo.
            /// </summary>
            bool IsSummoun;

            // 슬롯 정보, GuardianSlotSet을 받아옵니다.
            public override void UpdateData(object CellData, int index){
                mGuardianInfo = CellData as SlotInfo;
                Init(mGuardianInfo);
            }

			void AddStar(Transform _slot)
			{
				// New stars are fixed at 20 by 20 and tracked in mStarObjs.
				GameObject star = Fensanix.Util.InstantiatePrefab(mStar, _slot);
				UISprite s = star.GetComponent<UISprite>();
				s.height = 20;
				s.width = 20;
				star.SetActive(true);
				mStarObjs.Add(star);
			}
			
			void SetStar(Servant _Guardian)
			{
                // Shows one active star per grade: all stars are re-enabled, missing ones are
                // added, and those past the grade are hidden. E.g. grade 3 with five existing
                // stars hides the last two and tells the grid to skip inactive ones when it
                // repositions.
                mStarGird.maxPerLine = ServantTable.gradeMax;
                mStarGird.cellWidth = ServantTable.cellWidth;

                for (int i=0; i<mStarObjs.Count; ++i)
                {
                    mStarObjs[i].SetActive(true);
                }

				for(int i=0; i<_Guardian.grade; ++i)
				{
                    if (i+1 > mStarObjs.Count)
                    {
                        AddStar(mStarGird.transform);
                    }
				}
				 
                bool reposition = false;
				for(int i=_Guardian.grade; i<mStarObjs.Count; ++i)
				{
                    mStarObjs[i].SetActive(false);
                    reposition = true;
				}
                mStarGird.hideInactive = reposition;
                mStarGird.Reposition();
			}

            // active는 보유, summon은 소환
            void Init(SlotInfo _GuardianInfo)
            {
                Init(_GuardianInfo.mIndex, _GuardianInfo.mGuardian, _GuardianInfo.IsActive, _GuardianInfo.IsSummon, _GuardianInfo.IsSelect);
            }

            public void Init(int _Index, Servant _Guardian, bool _IsActive, bool _IsSummon, bool _IsSelect){
                mGuardian = _Guardian;    
                var tableData = GameDataRepository.Inst.GetCharacterTableData(_Guardian.tableID);
                // Rarity text and colour are reset first because cells are reused. A rarity id
                // above zero sets the colour, and sets the plus label only when rarity_level is
                // positive.
                mRarityPlus.text = string.Empty;
                mRarity.color = Color.white;
                mSummonLabel.text = StringTable.Get("$$Summon");
				if(_Guardian.rarityId > 0){
					var rarityTable = GameDataRepository.Inst.GetServantRarityTableData(_Guardian.rarityId);
			        int rarityPlus = rarityTable.GetValueInt(ServantRarityTableKey.rarity_level);
			        mRarityPlus.text = rarityPlus > 0 ? " +" + rarityPlus.ToString() : string.Empty; 
			        int rarityType = rarityTable.GetValueInt(ServantRarityTableKey.rarity_type);
			        Color rarityColor = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			        mRarity.color = rarityColor;
				}
                // An inactive guardian with a nonzero table grade shows held versus needed soul
                // stones.
                if(!_IsActive)
                {
                    if(tableData.GetValueInt(CharacterTableKey.grade) != 0)
                    {
                        Inventory.Item stone = References._GamerData.Inven.InInvenToCharacterID(_Guardian.tableID);
                        int tGetStone = (stone != null) ? stone.stackCount : 0;       // 인벤토리에 있는 자신의 영혼석 개수 자신의 stoneID로 얻어옴
                        int tNeedStone = Servant.GetNeedStoneCount(_Guardian.tableID);// 소환에 필요한 영혼석 개수
                        mInActiveLabel.text = tGetStone.ToString() + "/" + tNeedStone.ToString();
                    }                    
                }
                mGrayIcon.spriteName = tableData.GetValue(CharacterTableKey.character_icon);
                IsActive = _IsActive;
                IsSummoun = _IsSummon;
                // The inactive overlay shows when neither flag is set; the summon overlay shows
                // only when both are set.
                mInActive.SetActive(!_IsActive && !_IsSummon);
                mSummon.SetActive(_IsActive && _IsSummon);

                // Three looks: summonable and owned-normal rows use full colour, with the new
                // badge only in the normal case; every other row is dark grey.
                if (_IsActive && _IsSummon)
                {
                    mGrayIcon.color = new Color(1f, 1f, 1f);
                    if(mNew != null) mNew.SetActive(false);
                }
                else if (_IsActive && !_IsSummon)
                {
                    mGrayIcon.color = new Color(1f, 1f, 1f);
                    if (mNew != null) mNew.SetActive(_Guardian.IsInfoNew());
                }
                else
                {
                    //  어두운 회색
                    mGrayIcon.color = new Color(0.3f, 0.3f, 0.3f);
                    if(mNew != null) mNew.SetActive(false);
                }
                mSelect.SetActive(_IsSelect);
                // Level zero leaves the label blank.
                if (_Guardian.level > 0){
                    mLv.text = "Lv." + _Guardian.level;
                } else
                {
                    mLv.text = string.Empty;
                }

                SetStar(_Guardian);

                mIndex = _Index;
                SetClassIcon(_Guardian);
            }

            void SetClassIcon(Servant _Guardian)
            {
                Guardians.SetClassIcon(_Guardian, mClassIcon, mRarity);
            }

            public void SetLevel(int _Level){
                mLv.text = "Lv." + _Level;                
            }

            /// <summary>
            /// Per-row state kept by the list for a cell; IsSelect starts false because the
            /// constructor leaves it unset, and only SetSelect changes it.
            /// </summary>
            public class SlotInfo{
                public int mIndex;

                public Servant mGuardian;
                public bool IsActive;       // 보유 활성화
                public bool IsSummon;       // 소환 활성화
                public bool IsNew;
                public bool IsSelect;

                public SlotInfo(int _Index, Servant _Guardian, bool _IsActive, bool _IsSummon, bool _IsNew){
                    mIndex = _Index;
                    mGuardian = _Guardian;
                    IsActive = _IsActive;
                    IsSummon = _IsSummon;
                    IsNew = _IsNew;
                }

                public void SetSelect(bool _IsSelect){
                    IsSelect = _IsSelect;                    
                }
            }

            public void OnClickRefreshGuardianInfo()
            {
                // 소환 정보를 요청합니다.
                //상점에서 ui 상의 첫 시작이 비활성화 되어있다면
                if (IsActive == false)
                {
                    LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSummonInfoUI.Show(mGuardian);
                    return;
                }
                // Owned rows refresh the selection view with this row's index. Summonable rows
                // show a confirmation costing the grade gold for the character's table grade,
                // which calls AddSubPC.
                if (IsSummoun == false)
                {
                    LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh(mGuardian, mIndex);
                }
                else
                {
                    // 보유한 빛조각과 비용에 금액을 출력해 준다.// 정보 ui
                    Fensanix.ANewGDR.AData characterInfo = GameDataRepository.Inst.GetCharacterTableData(mGuardian.tableID);
                    int mGrade = characterInfo.GetValueInt(CharacterTableKey.grade);
                    int mGold = CostTable.GetGradeGoldMax(mGrade);
                    AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];
                    datas[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, mGold,0);
                    LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas, 0, StringTable.Get("$$Summon"), StringTable.Get("$$DoYouSummon"), new GuardianSystemMsgUI.Click(AddSubPC));
                }
                
            }

            public void OnClickColletionGuardian(){
                // 만약 비활성 상태거나 소환이 불가능할 경우에는 보유탭으로 이동 시킨다.
                if(IsActive == false || IsSummoun == true){
                    LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.OnClickGaurdianTab(1);
                }
            }

            void AddSubPC(){

                // The stone id is kept in mStoneId because the response shows the summoned card by
                // it.
                mStoneId = (int)References._GamerData.Inven.GetSoulStoneID(mGuardian.tableID);
                Fensanix.ANewGDR.AData characterInfo = GameDataRepository.Inst.GetCharacterTableData(mGuardian.tableID);
                int mGrade = characterInfo.GetValueInt(CharacterTableKey.grade);
                int mGold = CostTable.GetGradeGoldMax(mGrade); 

                // No request is sent if CheckGold fails.
                if(LobbySceneLogic.Inst.CheckGold(mGold)==false){
                    return;
                }

                Net.Request.Inventory.Summon request = new Net.Request.Inventory.Summon(mStoneId);
                NetworkProcessor.Inst.Request(request, OnResponseAddSubPC);
            }

			void OnResponseAddSubPC(Msg.ResultRequestServer _msg)
		    {
			    if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
				    return;
				
				// Saved before mGuardian is replaced by the guardian object taken from the updated
				// list.
				int tableId = mGuardian.tableID;

                References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

                // 서번트 정보를 갱신합니다.
                Dictionary<string, ServerDataScheme.Servant> guardian = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
			    References._GamerData.guardians.AddGuardian(guardian);
			
			    // 아이템 정보를 갱신합니다.
			    Dictionary<string, ServerDataScheme.NItem> items = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
				References._GamerData.Inven.AddItem(items);
				References._GamerData.SetPayment(_msg);
				
				// 전체 데이터를 갱신합니다.
                LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.SetType(-10, 0, null, ShopGachaSlot.GachCountType.One);
                LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$SoulStoneSummon");
                LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.Show(new object[] { mStoneId, false });

                mGuardian = References._GamerData.guardians.GetGuardianByTableID(tableId); 
                // The cell's SlotInfo now marks the guardian as held and no longer summonable,
                // before the list is re-sorted and redrawn.
                mGuardianInfo.IsSummon = false;
				mGuardianInfo.IsActive = true;
                // 가디언 리스트를 서버에서 가져온 정보로 갱신합니다. 하나 추가됨.
                References._GamerData.guardians.SortGuadianList();
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.RefreshList();
				LobbySceneLogic.Inst.UpdatePlayerInfo();
			}

            /// <summary>
            /// Applies the same held state as a successful summon, without sending a request.
            /// </summary>
            public void TutoSetInfo() {
                mGuardianInfo.IsSummon = false;
                mGuardianInfo.IsActive = true;
            }
    }
}
