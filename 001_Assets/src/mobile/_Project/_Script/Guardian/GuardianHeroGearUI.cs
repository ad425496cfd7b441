/*
 * Drives the guardian's hero gear panel: the necklace and ring slots, the selected piece's
 * options, and the buttons for grade-up and for rerolling options with an item or with crystals.
 * OnShow stores the guardian, passes it to the gear list and selects the necklace. Later view
 * updates go through SetGearInfo on the selected slot's gear. Each paid action runs in three
 * steps: a click handler checks costs and opens a confirmation dialog, the dialog's callback sends
 * the server request, and the response handler writes the returned data into player data before
 * refreshing the views. Static helpers turn skill-effect table rows into text.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections.Generic;
using Torvaria.ServerDataScheme;
using Torvaria.Msg;
namespace Torvaria
{
    public class GuardianHeroGearUI : BaseSceneUI
    {
        public EquipItemSlot mHeroNecklace;
        public EquipItemSlot mHeroRing;
        public GuardianSkillDescSlot[] mOptionSlots;
        public UILabel mTitleLabel;
        public GameObject mParamsEnable;
        public UISprite mChangeOptionItemIcon;
        public UILabel mChangeToItemBtnLabel;
        public UILabel mChangeToCrystalBtnLabel;
        public UILabel mGradeUpBtnLabel;
        public UILabel mDisableLabel;
        public UILabel mEffectLabel;
        public UILabel[] mNames;
        public UILabel[] mDescs;
        public Collider mItemBtnCol;
        public Collider mCrystalBtnCol;
        public HeroGearListUI mHeroGearListUI;
        /// <summary>
        /// The slot whose gear is currently shown. SetHeroGear sets it to the necklace and
        /// Refresh(EquipItemSlot) replaces it. The grade-up and option-change paths read its gear,
        /// so it must be set before those buttons are used.
        /// </summary>
        private EquipItemSlot mSelectGear;
        /// <summary>
        /// Grade-up materials stored by GearGradeUp and read again by GradeUp after the dialog is
        /// confirmed, so GradeUp relies on GearGradeUp having run first.
        /// </summary>
        private GearMaterial[] mGearMaterials;
        /// <summary>
        /// Set by OnShow and cleared by Hide. Refresh does nothing while it is null.
        /// </summary>
        private Servant mGuardian;
        /// <summary>
        /// Reroll item id read from the random_option_hero cost entry, stored again on every
        /// SetBtn.
        /// </summary>
        private int mItemId;
        /// <summary>
        /// Grade of the gear last passed to SetBtn. Both option-change click handlers return early
        /// when it is zero or less.
        /// </summary>
        private int mGrade;
        /// <summary>
        /// True when at least one reroll item was owned as of the last SetBtn.
        /// </summary>
        private bool IsItemChange;
        #region MONOBEHAVIOUR METHODS
        void Awake()
        {
            SetLabel();
        }
        /// <summary>
        /// Both option buttons use the same text key. mNames and mDescs need at least two entries
        /// each.
        /// </summary>
        void SetLabel()
        {
            mTitleLabel.text = StringTable.Get("$$HeroGear");

            mChangeToItemBtnLabel.text = StringTable.Get("$$ObtionChange");

            mChangeToCrystalBtnLabel.text = StringTable.Get("$$ObtionChange");

            mEffectLabel.text = StringTable.Get("$$GearEffect");

            mNames[0].text = StringTable.Get("$$HeroCostumeName01");

            mNames[1].text = StringTable.Get("$$HeroCostumeName02");

            mDescs[0].text = StringTable.Get("$$HeroCostumeText01");

            mDescs[1].text = StringTable.Get("$$HeroCostumeText02");
        }

        /// <summary>
        /// Redraws the selected slot and its info panel. It returns before touching anything when
        /// the panel has no guardian (after Hide) or no selection.
        /// </summary>
        public void Refresh()
        {
            if (mGuardian == null)
                return;

            if (mSelectGear == null)
                return;
            mSelectGear.Refresh();
            SetGearInfo(mSelectGear.mServantSuperGear);
        }
        #endregion

        #region IUIEvents Interface

        protected override void OnShow(object _param)
        {
            // The show parameter must be a Servant; the cast throws for any other type.
            mGuardian = (Servant)_param;
            mHeroGearListUI.SetGuardian(mGuardian);
            SetHeroGear(mGuardian);
        }

        #region Hero Gear
        /// <summary>
        /// Index 0 of heroGear fills the necklace slot and index 1 the ring slot, each cast to
        /// ServantSuperGear. The necklace always starts selected and the ring released.
        /// </summary>
        public void SetHeroGear(Servant _Guardian)
        {

            mHeroNecklace.Init((ServantSuperGear)_Guardian.heroGear[0], _Guardian, (int)HeroGear.HeroGearSlotType.HeroNeck);
            mHeroNecklace.SetInfoView((ServantSuperGear)_Guardian.heroGear[0]);

            mHeroRing.Init((ServantSuperGear)_Guardian.heroGear[1], _Guardian, (int)HeroGear.HeroGearSlotType.HeroRing);
            mHeroRing.SetInfoView((ServantSuperGear)_Guardian.heroGear[1]);

            mHeroNecklace.Select();
            mHeroRing.Release();

            mSelectGear = mHeroNecklace;

            // When the necklace has FakeOptions, the random option panel is opened for it straight
            // away.
            if (mSelectGear.mServantSuperGear.FakeOptions != null)
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mRandomOptionInfoUI.Show(mSelectGear.mServantSuperGear, mGuardian, true);
            }

            SetGearInfo(_Guardian.heroGear[0]);
        }
        /// <summary>
        /// Switches the selection to another slot. A slot whose gear has the same tableID as the
        /// current one returns at once, so repeated taps leave the child panels alone. Otherwise
        /// the old slot is released and the guardian select UI's child panels are hidden before the
        /// new gear is drawn.
        /// </summary>
        public void Refresh(EquipItemSlot _HeroSlot)
        {
            if (mSelectGear != null && _HeroSlot.mServantSuperGear.tableID == mSelectGear.mServantSuperGear.tableID)
                return;
            if (mSelectGear != null)
                mSelectGear.Release();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.ChildUIHide();

            mSelectGear = _HeroSlot;

            SetGearInfo(_HeroSlot.mServantSuperGear);
        }
        public void RefreshSelect()
        {
            if (mSelectGear == null)
                return;

            SetGearInfo(mSelectGear.mServantSuperGear);
        }
        /// <summary>
        /// SetBtn stores mGrade and mItemId, which the option-change click handlers read later.
        /// </summary>
        public void SetGearInfo(ServantSuperGear _HeroGear)
        {
            SetGear(_HeroGear);
            SetOption(_HeroGear);
            SetBtn(_HeroGear);
        }

        public void SetGear(ServantSuperGear _HeroGear)
        {
            // The parameter block is active only for gear at grade 0 or lower.
            mParamsEnable.SetActive(_HeroGear.grade <= 0);

        }

        /// <summary>
        /// Above grade zero, the crystal button is always enabled and the item button only when at
        /// least one reroll item is owned; otherwise its label is greyed. At grade zero or lower,
        /// both buttons are disabled and greyed and the grade-up label switches text. For example,
        /// grade 2 with no items gives item collider off and crystal collider on.
        /// </summary>
        public void SetBtn(ServantSuperGear _HeroGear)
        {
            mGrade = _HeroGear.grade;
            mItemId = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero).GetValueInt(CostTableKey.item_id);
            AData itemTd = GameDataRepository.Inst.GetItemTableData(mItemId);
            int countItem = References._GamerData.Inven.GetItemCount(mItemId);

            mChangeOptionItemIcon.spriteName = itemTd.GetValue(ItemTableKey.icon);

            // Both colliders are re-enabled first so a disabled state left from the previously
            // shown gear does not carry over.
            mItemBtnCol.enabled = true;
            mCrystalBtnCol.enabled = true;
            if (mGrade > 0)
            {
                if(countItem > 0)
                    mChangeToItemBtnLabel.color = Color.white;
                else
                {
                    mItemBtnCol.enabled = false;
                    mChangeToItemBtnLabel.color = Color.gray;
                }
                IsItemChange = countItem > 0 ? true : false;
                mChangeToCrystalBtnLabel.color = Color.white;

                mGradeUpBtnLabel.text = StringTable.Get("$$GearGradeUp");
            }
            else
            {
                mItemBtnCol.enabled = false;
                mCrystalBtnCol.enabled = false;

                mChangeToItemBtnLabel.color = Color.gray;
                mChangeToCrystalBtnLabel.color = Color.gray;

                mGradeUpBtnLabel.text = StringTable.Get("$$GradeUpBreak");
            }
        }
        /// <summary>
        /// Shows one option slot per string returned by ItemTable.SetOption and hides the rest; for
        /// example, 2 options on 4 slots leave slots 2 and 3 hidden.
        /// </summary>
        public void SetOption(ServantSuperGear _HeroGear)
        {
            string[] options = ItemTable.SetOption(_HeroGear.options);

            for (int i = 0; i < options.Length; i++)
            {
                mOptionSlots[i].gameObject.SetActive(true);
                mOptionSlots[i].Init(options[i]);
            }

            for (int i = options.Length; i < mOptionSlots.Length; ++i)
                mOptionSlots[i].gameObject.SetActive(false);
        }
        #endregion

        public override void Hide()
        {
            // Clearing the guardian turns later Refresh calls into no-ops until the panel is shown
            // again.
            mGuardian = null;
            base.Hide();
        }

 

        #endregion

        #region 버튼
        public void OnClickGradeUp()
        {
            GearGradeUp();
        }
        /// <summary>
        /// Checks run in this order: max grade, whether the gear grade-up system is open (the
        /// message names the required level), then gold. Only when all pass does it build the cost
        /// rows and open the dialog, whose confirm calls GradeUp.
        /// </summary>
        public void GearGradeUp()
        {
            if (mSelectGear.mServantSuperGear.grade >= GradeUpItemTableKey.max_grade)
            {
                // 최대 만뎅
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Equip_Evo_End"));
                return;
            }

            bool isCheck = true;
            int openLevel = 0;
            // 장비 승급 오픈 레벨
            isCheck = SystemOpenTable.IsAvailable(SystemOpenTable.Type.HighEquipGradeUp);
            openLevel = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.HighEquipGradeUp);

            if (isCheck == false)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + openLevel + " " + StringTable.Get("$$TeamPossible"));
                return;
            }

            // The same GradeUpGold value is checked here and shown in the dialog's gold row.
            if (!LobbySceneLogic.Inst.CheckGold(mSelectGear.mServantSuperGear.GradeUpGold()))
            {
                return;
            }

            // Stored in the field so GradeUp can recheck the same list after confirmation.
            mGearMaterials = mSelectGear.mServantSuperGear.GetGradeUpItemId();

            // Row 0 is the gold cost. Each material follows at index i + 1 with the owned count
            // and the required count, so two materials give three rows.
            AttendUI.AttendRewardData[] rewardData = new AttendUI.AttendRewardData[mGearMaterials.Length + 1];
            rewardData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, mSelectGear.mServantSuperGear.GradeUpGold(), 0);

            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                int materiaCount = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
                rewardData[i + 1] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, mGearMaterials[i].mTableId, materiaCount, mGearMaterials[i].mCount);
            }
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(rewardData, 0, StringTable.Get("$$GearGradeUp"), StringTable.Get("$$SetGearGradeUp"),
                                                                                                                                                                        new GuardianSystemMsgUI.Click(GradeUp));
        }
        public void GradeUp()
        {
            // Material counts are checked again at confirm time. The first material with fewer
            // owned than required shows a message, and no request is sent.
            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                int materiaCount = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
                if (materiaCount < mGearMaterials[i].mCount)
                {
                    // 재료 부족
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoMaterial"));
                    return;
                }
            }

            // The request names the guardian and the selected gear's slot number.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroSlotGredeUp(mGuardian.tableID, mSelectGear.mServantSuperGear.GetSlotNum()), new NetworkProcessor.DelegateOnResponse(OnResponseEquipGradeUp));
        }
        /// <summary>
        /// Stops on an error result. Otherwise server time, payment, guardian gear grades and items
        /// from the response are written into player data first. Then this panel, both slots, the
        /// guardian select UI and the player info are refreshed, so they read the new values.
        /// </summary>
        private void OnResponseEquipGradeUp(ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            // "now" is read as JSON text and parsed to a double to advance the local clock.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            Dictionary<string, ServerDataScheme.Servant> guardians = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearGrade(guardians);

            Dictionary<string, NItem> items = LitJson.JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
            References._GamerData.Inven.AddItem(items);

            Refresh();
            mHeroNecklace.Refresh();
            mHeroRing.Refresh();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            LobbySceneLogic.Inst.UpdatePlayerInfo();

        }
        /// <summary>
        /// Gear at grade 0 or lower does nothing. Otherwise shows a one-row confirmation with the
        /// crystal cost from the random_option_hero cost entry; confirming calls
        /// CrystalChangeOption.
        /// </summary>
        public void OnClickCrystalChangeOption()
        {
            if (mGrade <= 0)
                return;

            int changeCash = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero).GetValueInt(CostTableKey.cash);

            AttendUI.AttendRewardData[] rewardData = new AttendUI.AttendRewardData[1];
            rewardData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, changeCash, 0);
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(rewardData, 0, StringTable.Get("$$ObtionChange"), StringTable.Get("$$SetRadomOption"), new GuardianSystemMsgUI.Click(CrystalChangeOption));
        }
        private void CrystalChangeOption()
        {
            // The cost is read again and checked against the player's crystals; on failure no
            // request is sent.
            int changeCash = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero).GetValueInt(CostTableKey.cash);

            if (!LobbySceneLogic.Inst.CheckCrystal(changeCash))
            {
                return;
            }
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroSlotRandomOption(mGuardian.tableID, mSelectGear.mServantSuperGear.GetSlotNum()), new NetworkProcessor.DelegateOnResponse(OnResponseChangeOption));
        }
       
        /// <summary>
        /// Same flow as the crystal variant, but the single row shows the reroll item with the
        /// owned count and a required count of one.
        /// </summary>
        public void OnClickItemChangeOption()
        {

            if (mGrade <= 0)
                return;



            int itemIndex = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero).GetValueInt(CostTableKey.item_id);
            int countItem = References._GamerData.Inven.GetItemCount(itemIndex);
            AttendUI.AttendRewardData[] rewardData = new AttendUI.AttendRewardData[1];
            rewardData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, itemIndex, countItem, 1);
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(rewardData, 0, StringTable.Get("$$ObtionChange"), StringTable.Get("$$SetRadomOption"), new GuardianSystemMsgUI.Click(ItemChangeOption));
        }
        private void ItemChangeOption()
        {
            int itemIndex = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero).GetValueInt(CostTableKey.item_id);
            int countItem = References._GamerData.Inven.GetItemCount(itemIndex);
            // Needs at least one reroll item at confirm time; with none, confirming does nothing.
            if (countItem <= 0)
            {
                return;
            }
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroSlotRandomOption(mGuardian.tableID, mSelectGear.mServantSuperGear.GetSlotNum()), new NetworkProcessor.DelegateOnResponse(OnResponseChangeOption));
        }
        /// <summary>
        /// Items are applied before the guardian options. Then the random option panel is shown for
        /// the selected gear and a gacha sound plays.
        /// </summary>
        private void OnResponseChangeOption(ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            Dictionary<string, NItem> items = LitJson.JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
            References._GamerData.Inven.AddItem(items);

            Dictionary<string, ServerDataScheme.Servant> guardians = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearOption(guardians);

            LobbySceneLogic.Inst.UpdatePlayerInfo();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mRandomOptionInfoUI.Show(mSelectGear.mServantSuperGear, mGuardian, true);
            ReferencesSound.Inst.Play(GUIACType.Gacha);
        }
        #endregion
        // 정적 함수
        #region
        static string SetDmg(float _Plus, float _Per)
        {
            // Returns only the percent text when _Plus is zero, only the flat text when _Per is
            // zero, and "percent, flat" otherwise. With both zero the percent text wins; for
            // example, _Plus 0 and _Per 25 give the $$PhysicalDmg text followed by " : 25%".
            string str = string.Empty;

            string strAmount = StringTable.Get("$$PhysicalDmg") + _Plus + "%";
            string strPercent = StringTable.Get("$$PhysicalDmg") + " : " + SetAmount(_Per) + "%";

            if (_Plus == 0f)
            {
                strAmount = string.Empty;
                str = strPercent;
            }
            else if (_Per == 0f)
            {
                strPercent = string.Empty;
                str = strAmount;
            }
            else
            {
                str = strPercent + ", " + strAmount;
            }
            return str;
        }
        /// <summary>
        /// Builds the text for a skill effect row: the effect's name and a colon, then each affect
        /// slot's text appended with no separator. Column names join the key, ArraySep and the slot
        /// number, with _1, _2 or _3 suffixes for the value columns. Returns an empty string when
        /// the effect id has no table data.
        /// </summary>
        public static string SetEffectDesc(int _EffectID, int _Level)
        {
            string str = string.Empty;

            AData EffectTD = GameDataRepository.Inst.GetSkillEffectTableData(_EffectID);
            if (null == EffectTD)
                return str;

            str += EffectTD.GetValue(SkillEffectKey.name) + ":";

            // Slots start at 1, so with count_affect 4 the loop reads slots 1 to 3.
            for (int i = 1; i < SkillEffectKey.count_affect; ++i)
            {
                string strDesc = string.Empty;
                int affectType = EffectTD.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i.ToString());

                // Type 0 marks an empty slot. Types not handled below are skipped by the final
                // continue.
                if (0 == affectType)
                    continue;

                // 데미지
                if (1 == affectType)
                {
                    // Column _3 holds the damage type.
                    ServantSkillDescUI.DmgType dmgType = (ServantSkillDescUI.DmgType)(int)EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_3");

                    float amount = 0f;
                    float percent = 0f;
                    float plus = 0f;

                    if (dmgType == ServantSkillDescUI.DmgType.Physical)
                    {
                        plus = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                        // Percent grows with level and is scaled to percent; for example, _2 =
                        // 0.5, growth 0.02 and level 10 give (0.5 + 0.2) × 100 = 70.
                        percent = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") +
                                                EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;

                        strDesc = SetDmg(plus, percent);
                    }
                    else if (dmgType == ServantSkillDescUI.DmgType.Magic)
                    {
                        plus = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                        percent = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") +
                                                EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;

                        strDesc = SetDmg(plus, percent);
                    }
                    else if (dmgType == ServantSkillDescUI.DmgType.Pierce)
                    {
                        plus = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                        percent = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") +
                                                EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;

                        strDesc = SetDmg(plus, percent);
                    }
                    else if (dmgType == ServantSkillDescUI.DmgType.Persent)
                    {
                        percent = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") +
                                                EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;

                        // Only the percent is shown, with no damage label.
                        strDesc = SetAmount(percent) + "%";
                    }
                }
                // 데미지 흡수, Cc면역, 피격시 추가데미지
                else if (3 == affectType)
                {
                    float result = 0f;
                    // Whichever way the _2 column reads, the text is (_1 + growth × level) × 100
                    // with a percent sign.
                    if (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") == 0)
                    {
                        result = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") +
                                EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;
                        strDesc = SetAmount(result) + "%";
                    }
                    else
                    {
                        result = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") +
                                EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;
                        strDesc = SetAmount(result) + "%";
                    }
                }
                // 스탯 데미지%, 회복%, 생명력%, 방어력%, 명중%, 크리%, 면역%, 관통%, 회피%, 전투력%
                else if (8 == affectType)
                {
                    // Growth is scaled by 100 as well; for example, _1 = 0.1, growth 0.01 and
                    // level 5 give 10 + 5 = 15%.
                    float amount = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100f +
                        EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level * 100f;
                    int ElementIndex = (int)EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                    strDesc = SetAmount(amount) + "%";
                }
                // 어빌리티 발동
                else if (9 == affectType)
                {
                    // Type 9 takes another effect id from column _1 and appends that effect's
                    // whole description at the same level.
                    int model_desc = (int)EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                    strDesc = SetEffectDesc(model_desc, _Level);
                }
                // 어빌리티 발동 시간
                else if (6 == affectType)
                {
                    // Shown with the $$Second unit instead of a percent sign.
                    float amount = (EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") +
                        EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level) * 100f;
                    int ElementIndex = (int)EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                    strDesc = SetAmount(amount) + " " + StringTable.Get("$$Second");
                }
                else if (23 == affectType)
                {
                    float amount = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100f +
                        EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level * 100f;
                    // Column _2 selects one of three cases, and all three produce the same percent
                    // text.
                    float result = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2");
                    // 장비
                    if (result == 0f)
                    {
                        strDesc = SetAmount(amount) + "%";
                    }
                    // 변신
                    else if (result == 1f)
                    {
                        strDesc = SetAmount(amount) + "%";
                    }
                    // 모든 변신
                    else
                    {
                        strDesc = SetAmount(amount) + "%";
                    }
                }
                // 스탯 디버프 증가%, 영웅 무시%
                else if (24 == affectType)
                {
                    float amount = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100f +
                        EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level * 100f;
                    float ElementIndex = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2");
                    if (ElementIndex == 0f)
                    {
                        strDesc = SetAmount(amount) + "%";
                    }
                    else if (ElementIndex == 1f)
                    {
                        strDesc = SetAmount(amount) + "%";
                    }
                    else
                    {
                        strDesc = SetAmount(amount) + "%";
                    }
                }
                // 일반스킬 쿨타임 감소
                else if (10 == affectType)
                {
                    float amount = EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100f +
                        EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i.ToString()) * _Level * 100f;
                    strDesc = SetAmount(amount) + "%";
                }
                // 스탯
                else if (5 == affectType)
                {
                    // Type 5 takes the stat index from column _2 and formats the value through
                    // SetStat.
                    Stat.Parameter.ElementIndex ElementIndex = (Stat.Parameter.ElementIndex)(int)(EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2"));
                    strDesc = SetStat(ElementIndex, EffectTD, _Level, i);
                }
                // 스탯 디버프 증가
                else if (11 == affectType)
                {
                    // Type 11 nests like type 9 but reads the effect id from column _2.
                    int ElementIndex = (int)(EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2"));
                    strDesc = SetEffectDesc(ElementIndex, _Level);
                }
                else
                    continue;

                str += strDesc;
            }
            return str;

        }
        /// <summary>
        /// Column _3 of the slot picks the format. A value of 2 or 4 gives the flat value _1 +
        /// growth × level; 3 or 5 gives that value times 100 with a percent sign; any other value
        /// leaves the amount at 0. For example, _3 = 3, _1 = 0.5, growth 0.25 and level 2 give
        /// 100%.
        /// </summary>
        static string SetStat(Stat.Parameter.ElementIndex _Index, AData _EffectTD, int _Level, int _Slot)
        {
            string str = string.Empty;

            float result = _EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _Slot.ToString() + "_3");
            float amount = 0f;

            string percentString = string.Empty;

            if (result == 2f || result == 4)
            {
                amount = _EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _Slot.ToString() + "_1") + _EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _Slot.ToString()) * _Level;
            }
            else if (result == 3f || result == 5f)
            {
                amount = (_EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _Slot.ToString() + "_1") + _EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _Slot.ToString()) * _Level) * 100f;
                percentString = "%";
            }

            // Zero counts as non-negative and gets no colour tags. Negative amounts are wrapped in
            // NGUI colour tags, starting with red.
            if (amount >= 0f)
            {
                str = amount.ToString() + percentString;
            }
            else
            {
                str = "[FF0000]" + amount.ToString() + percentString + "[1DDB16]";
            }
            return str;
        }
        /// <summary>
        /// Returns true for the eight stat indices listed below and false for any other.
        /// </summary>
        static bool SetPersentAmount(Stat.Parameter.ElementIndex _Index)
        {
            bool result = false;
            switch (_Index)
            {
                case Stat.Parameter.ElementIndex.ATK_SPEED:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.CRI_RATE:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.CRI_DMG:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.GAUGE_UP:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.GAUGE_RESTORE:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.HP_RESTORE:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.PIERCE_RATE:
                    result = true;
                    break;
                case Stat.Parameter.ElementIndex.EVASION:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Formats a number with at most two decimals: 0 gives "0", 150 gives "150" through the
        /// integer parse, and 7.5 gives "7.5".
        /// </summary>
        static string SetAmount(float _Amount)
        {
            if (_Amount == 0f)
                return "0";

            string result = string.Format("{0:0.##}", _Amount);

            int intResult;
            // A formatted value that parses as an int has no fraction left and is returned as is.
            if (int.TryParse(result, out intResult))
            {
                return result;
            }

            int length = result.Length;
            string cutZero = result.Remove(0, result.Length - 1);
            if (result.Remove(0, result.Length - 1) == "0")
            {
                if (result.Remove(0, result.Length - 2) == "0")
                {
                    return ((int)_Amount).ToString();
                }
                result = result.Remove(result.Length - 1);
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Shows the update warning for every index.
        /// </summary>
        public void OnClickCostume(int _Index)
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$UpdateWarning"));
        }
        public void OnClickItem(int _Index)
        {
        }

    }
}
