/*
 * Shows the detail panel for one equipped gear of a guardian, which is either a levelled gear or a
 * super gear, and runs level-up, max level-up, limit break, grade-up and random-option actions on
 * it. Show stores the gear, the guardian and the item id, then SetGear redraws the labels, the
 * item slot, the option text and the buttons; for levelled gear, SetLimitBtn picks one of three
 * panel heights and the limit-break widgets that go with it. Each direct action passes a
 * feature-unlock check and a gold check, asks for confirmation through the shared system message
 * UI, and then sends a network request. Its response handler checks for errors, updates player
 * data and redraws through SetGear. Grade-up and option changes go to two child panels, and
 * opening either one hides the other.
 */
namespace Torvaria
{
    using Torvaria.ServerDataScheme;
    //using Torvaria.Vo;
    //using Torvaria.ContentHolder;
    //using GDConst;
    using UnityEngine;
    //using CDT;
    //using CDT.Ad;
    using Fensanix;
    using static Fensanix.ANewGDR;
    using System;
    using System.Collections.Generic;
    using LitJson;

    public class EquipInfoUI : BaseSceneUI
    {
        /// <summary>
        /// Child panels for grade-up and option rerolls. ShowGradeUp and ShowRadomOptionUI each
        /// hide the other before showing, and Hide closes both.
        /// </summary>
        public UpgradeEquipUI mUpgradeEquipUI;
        public RandomOptionUI mRandomOptionUI;

        public GameObject mLimitBreakInfo;
        public UISprite mBox;
        public GameObject mLimitBreak;

        public GameObject mGradeBtn;
        public GameObject mOptionBtn;
        public GameObject mLevelBtn;

        public GameObject mLock;

        // 아이템 정보
        public EquipItemSlot mItem;
        public EquipItemSlot mLimitBreakInfoItem;

        // 옵션 정보
        public UIScrollView mOptionView;

        // 돌파 재료
        public UIGrid mLimitBreakItemGrid;
        public UIScrollView mLimitBreakView;
        public GameObject mLimitBreakItem;

        // 아이템 정보
        public UILabel mName;
        public UILabel mDesc;
        public UILabel mOption;

        // 레밸 업 골드
        public UILabel mGold;

        // 돌파 정보
        public UILabel mLimitBreakName;
        public UILabel mLimitBreakLv;

        // label
        public UILabel mLimitBreakDescLabel;
        public UILabel mLimitBreakBtnLabel;
        public UILabel mGradeBtnLabel;
        public UILabel mOptionBtnLabel;
        public UILabel mMaxLevelBtnLabel;

        public UILabel mOkBtnLabel;
        public UILabel mNoLimitLabel;

        public UILabel mLockLabel;

        /// <summary>
        /// Only one of the two gear references is in use at a time, chosen by IsSuperGear. Hide
        /// sets both to null, so SetGear and the click handlers need a new Show after a Hide.
        /// </summary>
        ServantGear mServantGear;
        ServantSuperGear mServantSuperGear;
        Servant mGuardian;

        bool IsSuperGear;
        bool IsHeroGear;
        /// <summary>
        /// Item table id that Show gets from the guardian for the gear's position; it is used for
        /// the name and description lookups.
        /// </summary>
        int mItemId;
        /// <summary>
        /// Max level recorded in YesLimitBreak just before the request, so that SetLimitBreakInfo
        /// can show how far it rose.
        /// </summary>
        int PerMaxLevel;
        /// <summary>
        /// Filled only when SetLimitBtn takes its limit-break branch; OnClickLimitBreak reads it to
        /// check the inventory.
        /// </summary>
        GearMaterial[] mGearMaterials;

        /// <summary>
        /// Heights for mBox: Orisize for the plain panel, UpSize when the limit-break materials are
        /// shown, and NoLimitSize when the no-limit label is shown instead.
        /// </summary>
        private int Orisize = 534;
        private int UpSize = 649;
        private int NoLimitSize = 581;

        void Start()
        {
            SetLabel();
        }

        /// <summary>
        /// Removes every material icon under the grid, so that SetLimitBtn and Hide start from an
        /// empty list.
        /// </summary>
        void ClearIcon()
        {
            foreach (Transform child in mLimitBreakItemGrid.transform)
            {
                UnityEngine.GameObject.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Clones the mLimitBreakItem template under the grid, fills it from one material and
        /// activates it after filling.
        /// </summary>
        void AddIcon(GearMaterial _Material)
        {
            GameObject obj = Util.InstantiatePrefab(mLimitBreakItem, mLimitBreakItemGrid.transform);

            obj.GetComponent<HeroItemSlot>().SetMaterialData(_Material);
            obj.SetActive(true);
        }

        protected override void OnShow(object _param)
        {
        }

        /// <summary>
        /// Redraws the panel for a levelled gear. SetLimitBtn, SetOption and mItem.Init read the
        /// mServantGear field, so Show must assign it first; the parameter is used only for the
        /// grade check. IsSuperGear is cleared first because SetOption branches on it.
        /// </summary>
        void SetGear(ServantGear _ServantGear) 
        {
            IsSuperGear = false;
            mOptionBtn.SetActive(false);

            mLock.SetActive(false);

            SetLimitBtn();
            SetOption();

            mItem.Init(mServantGear, mGuardian, 0);

            AData gearData = GameDataRepository.Inst.GetItemTableData(mItemId);
            string name = StringTable.GetItemText(mItemId, ItemTableKey.name_str, gearData);
            string desc = StringTable.GetItemText(mItemId, ItemTableKey.desc_str, gearData);

            // Title is the name followed by the level over the max level, for example "Name Lv
            // 5/20".
            mName.text = name + " Lv " + mServantGear.level + "/" + mServantGear.maxLevel;
            mDesc.text = desc;

            // The grade button is shown only below max grade. This runs after SetLimitBtn, so it
            // decides the button's state even when SetLimitBtn had hidden it.
            if (_ServantGear.grade >= GradeUpItemTableKey.max_grade)
            {
                mGradeBtn.SetActive(false);
            }
            else 
            {
                mGradeBtn.SetActive(true);
            }
        }

        /// <summary>
        /// Redraws for a super gear with a fixed base height, the level and limit-break widgets
        /// hidden, and a title without a level. Grade 0 or below hides the option button and shows
        /// the lock notice; a grade of 1 or more shows the button and keeps the lock hidden.
        /// </summary>
        void SetGear(ServantSuperGear _ServantGear) 
        {
            IsSuperGear = true;

            mBox.height = Orisize;

            mLock.SetActive(false);

            if (_ServantGear.grade <= 0)
            {
                mOptionBtn.SetActive(false);
            }
            else
            {
                mOptionBtn.SetActive(true);
            }

            if (_ServantGear.grade <= 0)
            {
                mLock.SetActive(true);
            }

            mLevelBtn.SetActive(false);

            mLimitBreak.SetActive(false);
            mNoLimitLabel.gameObject.SetActive(false);

            SetOption();

            // Uses the stored field, which Show assigns from the same argument before calling.
            mItem.Init(mServantSuperGear, mGuardian, 0);

            AData gearData = GameDataRepository.Inst.GetItemTableData(mItemId);
            string name = StringTable.GetItemText(mItemId, ItemTableKey.name_str, gearData);
            string desc = StringTable.GetItemText(mItemId, ItemTableKey.desc_str, gearData);

            mName.text = name;
            mDesc.text = desc;

            if (_ServantGear.grade >= GradeUpItemTableKey.max_grade)
            {
                mGradeBtn.SetActive(false);
            }
            else
            {
                mGradeBtn.SetActive(true);
            }
        }

        /// <summary>
        /// Redraws whichever kind of gear was shown last, as IsSuperGear records; it can be called
        /// from outside the class.
        /// </summary>
        public void SetGear() 
        { 
            if (IsSuperGear) 
            {
                SetGear(mServantSuperGear);
            }
            else 
            {
                SetGear(mServantGear);            
            }
        }

        /// <summary>
        /// Shows the base panel, stores the gear and the guardian, gets the item id from the gear's
        /// position, and redraws. The fields are assigned before SetGear because its helpers read
        /// them.
        /// </summary>
        public void Show(ServantGear _ServantGear, Servant _Guardian)
        {
            Show();

            mServantGear = _ServantGear;
            mGuardian = _Guardian;

            mItemId = mGuardian.GetGearItemId(_ServantGear.position);

            SetGear(mServantGear);
        }

        /// <summary>
        /// Same as the levelled-gear Show. IsHeroGear is kept for the grade-up and random-option
        /// panels, which take it as an argument.
        /// </summary>
        public void Show(ServantSuperGear _ServantSuperGear, Servant _Guardian, bool _IsHeroGear)
        {
            Show();

            mServantSuperGear = _ServantSuperGear;
            mGuardian = _Guardian;

            IsHeroGear = _IsHeroGear;

            mItemId = mGuardian.GetGearItemId(_ServantSuperGear.position);

            SetGear(_ServantSuperGear);
        }

        void SetLabel()
        { 
            mLimitBreakDescLabel.text = StringTable.Get("$$LimitLevel");
            mLimitBreakBtnLabel.text = StringTable.Get("$$LimitBreak");
            mGradeBtnLabel.text = StringTable.Get("$$GearGradeUp");
            mOptionBtnLabel.text = StringTable.Get("$$Option");
            mMaxLevelBtnLabel.text = StringTable.Get("$$AutomaticLevelUp");

            mOkBtnLabel.text = StringTable.Get("$$Confirm");
            mNoLimitLabel.text = StringTable.Get("$$NoLimitLevel"); ;

            mLockLabel.text = StringTable.Get("$$GradeUpLockDesc");
        }

        /// <summary>
        /// Lays out the level and limit-break area for a levelled gear.
        /// </summary>
        void SetLimitBtn() 
        {
            ClearIcon();

            // When the level-up gold is zero or below, it hides the grade and limit-break widgets
            // and returns early. This leaves the mBox height, the level button, the gold text and
            // the no-limit label as they were, and the grid is not repositioned.
            if (mServantGear.LevelUpGold() <= 0)
            {
                mGradeBtn.SetActive(false);
                mLimitBreak.SetActive(false);

                return;
            }
   
            mLevelBtn.SetActive(!mServantGear.IsMaxLevel());
            mGold.text = mServantGear.LevelUpGold().ToString();

            mLimitBreak.SetActive(false);
            mNoLimitLabel.gameObject.SetActive(false);

            // Three layouts. Below max level the panel uses Orisize. At max level with gear level
            // at or below guardian level, the material list shows with UpSize. Otherwise the
            // no-limit label shows with NoLimitSize. Example: a gear at 20/20 on a level 25
            // guardian takes the material branch, while a level 15 guardian gets the no-limit
            // label.
            if (!mServantGear.IsMaxLevel())
            {
                mBox.height = Orisize;
            }
            else 
            {
                if (mServantGear.level <= mGuardian.level)
                {
                    mLimitBreak.SetActive(true);
                    mBox.height = UpSize;
                    mGearMaterials = mServantGear.GetLimitMaterialTableId();

                    for(int i=0;i<mGearMaterials.Length;i++)
                    {
                        AddIcon(mGearMaterials[i]);
                    }
                    
                }
                else
                {
                    mBox.height = NoLimitSize;
                    mNoLimitLabel.gameObject.SetActive(true);
                }

            }

            // Lays out the grid again after the icons change and scrolls the view back to its
            // start.
            mLimitBreakItemGrid.Reposition();
            mLimitBreakView.ResetPosition();
        }

        /// <summary>
        /// Fills the limit-break result popup and shows it; it is called after a successful limit
        /// break.
        /// </summary>
        public void SetLimitBreakInfo()
        {
            AData gearData = GameDataRepository.Inst.GetItemTableData(mItemId);
            string name = StringTable.GetItemText(mItemId, ItemTableKey.name_str, gearData);
            // Gain since the request. If 30 was recorded in YesLimitBreak and maxLevel reads 40
            // now, the label ends with (+10) inside the [46BF00] color tag.
            int up = mServantGear.maxLevel - PerMaxLevel;

            mLimitBreakName.text = name;
            mLimitBreakLv.text = "Lv " + mServantGear.level + "/" + mServantGear.maxLevel + "[46BF00](+"+ up +")";

            mLimitBreakInfoItem.Init(mServantGear, mGuardian, 0);

            mLimitBreakInfo.SetActive(true);
        }

        /// <summary>
        /// Joins the stat lines with "\r\n" between them and no trailing break, so ["A","B"]
        /// becomes "A\r\nB" and an empty array gives empty text. Levelled gear takes its stats from
        /// the gear and the guardian; super gear takes them from its options list.
        /// </summary>
        public void SetOption()
        {
            string option = string.Empty;
            if (!IsSuperGear)
            {
                string[] _stat = ItemTable.GetItemStatDesc(mServantGear, mGuardian, false);

                for (int i = 0; i < _stat.Length; i++)
                {
                    if (i < _stat.Length - 1)
                    {
                        option = option + _stat[i] + "\r\n";
                    }
                    else
                    {
                        option = option + _stat[i];
                    }
                }

                mOption.text = option;
            }
            else 
            {
                string[] _stat = ItemTable.SetOption(mServantSuperGear.options);

                for (int i = 0; i < _stat.Length; i++)
                {
                    if (i < _stat.Length - 1)
                    {
                        option = option + _stat[i] + "\r\n";
                    }
                    else
                    {
                        option = option + _stat[i];
                    }
                }

                mOption.text = option;
            }

            // Fits the label's collider to the new text, then scrolls the option view back to its
            // start.
            mOption.ResizeCollider();
            mOptionView.ResetPosition();
        }

        /// <summary>
        /// Clears the material icons, drops both gear references and closes both child panels
        /// before the base hide.
        /// </summary>
        public override void Hide()
        {
            ClearIcon();

            mServantGear = null;
            mServantSuperGear = null;

            mUpgradeEquipUI.Hide();
            mRandomOptionUI.Hide();

            base.Hide();
        }

        public void OnClickGradeUp()
        { 
            ShowGradeUp();
        }

        /// <summary>
        /// Does nothing if the upgrade panel is already open. Otherwise it closes the option panel
        /// and opens the upgrade panel for the current kind of gear.
        /// </summary>
        public void ShowGradeUp()
        {
            if (mUpgradeEquipUI.IsShow)
            {
                return;
            }

            mRandomOptionUI.Hide();

            if (IsSuperGear)
            {
                mUpgradeEquipUI.Show(mServantSuperGear, mGuardian, IsHeroGear);
            }
            else 
            {
                mUpgradeEquipUI.Show(mServantGear, mGuardian);
            }
        }

        public void OnClickRandomOption()
        {
            ShowRadomOptionUI();
        }

        /// <summary>
        /// Always passes the super gear. It is opened from mOptionBtn, which SetGear shows only for
        /// super gears of grade above 0.
        /// </summary>
        public void ShowRadomOptionUI()
        {
            mUpgradeEquipUI.Hide();
            mRandomOptionUI.Show(mServantSuperGear, mGuardian, IsHeroGear);
        }

        /// <summary>
        /// No-op used as the confirmation dialog's no-callback, so declining changes nothing here.
        /// </summary>
        void Cancel(params object[] _params)
        {
        }

        /// <summary>
        /// Checks run in order: feature lock, then the gold check against LevelUpGold, then the
        /// confirmation dialog whose yes-callback is YesLevelUp. No dialog opens when the feature
        /// is locked or gold is short.
        /// </summary>
        public void OnClickLevelUp()
        {
 			if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp))
			{
                int Available = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);

                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + Available.ToString() + " " + StringTable.Get("$$TeamPossible"));
				return;
			}

            if (!LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, mServantGear.LevelUpGold()))
            {
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(YesLevelUp);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$SetGearLevelUp"), false);
        }

        /// <summary>
        /// Same checks as single level-up, but gold is checked against MaxLevelUpGold; both paths
        /// use the same confirmation text.
        /// </summary>
        public void OnClickMaxLevelUp()
        {
 			if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp))
			{
                int Available = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);

                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + Available.ToString() + " " + StringTable.Get("$$TeamPossible"));
				return;
			}

            if (!LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, mServantGear.MaxLevelUpGold()))
            {
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(YesMaxLevelUp);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$SetGearLevelUp"), false);
        }

        /// <summary>
        /// Uses the same unlock type as level-up, then checks the materials, then gold, before
        /// confirming.
        /// </summary>
        public void OnClickLimitBreak()
        {
 			if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp))
			{
                int Available = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);

                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + Available.ToString() + " " + StringTable.Get("$$TeamPossible"));
				return;
			}

            int cnt = 0;

            // Stops at the first material the inventory lacks. For example, needing 3 with 2 held
            // shows the no-material message and sends nothing.
            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                cnt = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);

                if(cnt < mGearMaterials[i].mCount)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoMaterial"));

                    return;
                }
            }

            if (!LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, mServantGear.GetLimitBreakGold()))
            {
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(YesLimitBreak);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$SetGearLimiBreak"), false);
        }

        /// <summary>
        /// The request names the slot by the guardian's table id and the gear's slot number.
        /// </summary>
        public void YesLevelUp(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotLevelUp(mGuardian.tableID, mServantGear.GetSlotNum()), OnResponseEquipLevelUp);
        }

        public void YesMaxLevelUp(params object[] _params)
        {
            // Shares its response handler with single level-up.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotMaxLevelUp(mGuardian.tableID, mServantGear.GetSlotNum()), OnResponseEquipLevelUp);
        }

        public void YesLimitBreak(params object[] _params)
        {
            // Has to be recorded before the request so that the gain can be worked out once the
            // response arrives.
            PerMaxLevel = mServantGear.maxLevel;

            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotLimitBreak(mGuardian.tableID, mServantGear.GetSlotNum()), OnResponseEquipLimitBreak);
        }

        /// <summary>
        /// Handles both level-up requests. On error it returns before touching any data. Otherwise
        /// it updates the time and payment data, applies the new gear levels from the returned
        /// guardians map, then redraws and plays a sound.
        /// </summary>
        void OnResponseEquipLevelUp(Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.NowTimePass(System.Double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            Dictionary<string, Servant> _servats = JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearLevel(_servats);
            
            SetGear(mServantGear);

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSkillUP);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        /// <summary>
        /// Updates only the time and payment data, then redraws from mServantGear as it stands.
        /// </summary>
        void OnResponseEquipMaxLevelUp(Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.NowTimePass(System.Double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            SetGear(mServantGear);

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        /// <summary>
        /// Applies the new max level from the returned guardians and the inventory changes from the
        /// returned items. It then fills the popup and redraws the panel.
        /// </summary>
        void OnResponseEquipLimitBreak(Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.NowTimePass(System.Double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            Dictionary<string, Servant> _servats = JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearMaxLevel(_servats);

            Dictionary<string, NItem> _items = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
            References._GamerData.Inven.AddItem(_items);

            SetLimitBreakInfo();

            SetGear(mServantGear);

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.CharCard);         
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        /// <summary>
        /// Closes the limit-break result popup.
        /// </summary>
        public void OnClickOk()
        {
            mLimitBreakInfo.SetActive(false);
        }
    }
}
