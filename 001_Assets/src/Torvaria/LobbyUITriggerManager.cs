/*
 * Drives the lobby's panels from numbered events. RegisterFuncs binds each lobby event to a
 * handler that shows or hides a panel component on this same object. SetupLayerMap gives each
 * event the layer it must be raised from and the layer it moves to. The layers branch from
 * Default: character status leads to the leader list, equipment and skill panels, and each of
 * their hide events returns to Default. Handlers cast their parameter to the type they expect,
 * which is an int or an int-based tab enum.
 */
using UnityEngine;

using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Fensanix;
using static Fensanix.ANewGDR;
//using PacketClass;

namespace Torvaria
{
    /// <summary>
    /// Guarantees the LobbySceneLogic that ChangeNewLeader refreshes; the other panel components
    /// are looked up on this object without that guarantee.
    /// </summary>
    [RequireComponent(typeof(LobbySceneLogic))]
    public class LobbyUITriggerManager : ABaseUITriggerManager
    {
        protected override int NumEvents
        {
            get { return 24; }
        }

        protected override int NumLayers
        {
            get { return 7; }
        }

        protected override void RegisterFuncs()
        {
            AddFunc(LobbyUIEvent.ShowCharacterStat, ShowCharacterStat);
            AddFunc(LobbyUIEvent.HideCharacterStat, HideCharacterStat);
            AddFunc(LobbyUIEvent.ShowLeaderList, ShowLeaderList);
            AddFunc(LobbyUIEvent.HideLeaderList, HideLeaderList);
            AddFunc(LobbyUIEvent.ChangeNewLeader, ChangeNewLeader);
            AddFunc(LobbyUIEvent.CreateLeader, CreateLeader);

            AddFunc(LobbyUIEvent.ShowEquipments, ShowEquipments);
            AddFunc(LobbyUIEvent.HideEquipments, HideEquipments);
            AddFunc(LobbyUIEvent.SelectInvenTab, SelectInvenTab);
            AddFunc(LobbyUIEvent.ShowStorage, ShowStorage);
            AddFunc(LobbyUIEvent.HideStorage, HideStorage);
            AddFunc(LobbyUIEvent.SelectStorageTab, SelectStorageTab);

            AddFunc(LobbyUIEvent.ShowSkill, ShowSkill);
            AddFunc(LobbyUIEvent.HideSkill, HideSkill);
            AddFunc(LobbyUIEvent.SelectSkillTab, SelectSkillTab);

            AddFunc(LobbyUIEvent.SelectInvenItem, SelectInvenItem);
            AddFunc(LobbyUIEvent.SelectStorageItem, SelectStorageItem);
            AddFunc(LobbyUIEvent.SelectEquippedItem, SelectEquippedItem);
            AddFunc(LobbyUIEvent.ShowItemInfo, ShowItemInfo);
            AddFunc(LobbyUIEvent.HideItemInfo, HideItemInfo);

            AddFunc(LobbyUIEvent.ShowBattleMode, ShowBattleMode);
            AddFunc(LobbyUIEvent.HideBattleMode, HideBattleMode);
        }

        /// <summary>
        /// Typed wrapper so the table below can be written with lobby enums instead of raw ints.
        /// </summary>
        void SetLayerMap(
            LobbyUIEvent _event,
            LobbyUILayer _checkLayer,
            LobbyUILayer _setLayer
            )
        {
            SetLayerMap((int)_event, (int)_checkLayer, (int)_setLayer);
        }

        protected override void SetupLayerMap()
        {
            // Opening character status requires Default and makes CharacterStatus active, which is
            // the check layer for the three sub-panel show events below.
            SetLayerMap(LobbyUIEvent.ShowCharacterStat, LobbyUILayer.Default, LobbyUILayer.CharacterStatus);
            // Hides go to Default rather than back to CharacterStatus, and the show handlers hide
            // the status panel, so closing a sub-panel does not reopen it.
            SetLayerMap(LobbyUIEvent.HideCharacterStat, LobbyUILayer.CharacterStatus, LobbyUILayer.Default);
            SetLayerMap(LobbyUIEvent.ShowLeaderList, LobbyUILayer.CharacterStatus, LobbyUILayer.LeaderList);
            SetLayerMap(LobbyUIEvent.HideLeaderList, LobbyUILayer.LeaderList, LobbyUILayer.Default);
            SetLayerMap(LobbyUIEvent.ChangeNewLeader, LobbyUILayer.LeaderList, LobbyUILayer.Default);
            SetLayerMap(LobbyUIEvent.CreateLeader, LobbyUILayer.LeaderList, LobbyUILayer.Default);

            SetLayerMap(LobbyUIEvent.ShowEquipments, LobbyUILayer.CharacterStatus, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.HideEquipments, LobbyUILayer.Equipments, LobbyUILayer.Default);
            // Tab, storage and item events are checked on Equipments and set Equipments, so they
            // only work inside the equipment panel and leave the layer where it is.
            SetLayerMap(LobbyUIEvent.SelectInvenTab, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.ShowStorage, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.HideStorage, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.SelectStorageTab, LobbyUILayer.Equipments, LobbyUILayer.Equipments);

            SetLayerMap(LobbyUIEvent.ShowSkill, LobbyUILayer.CharacterStatus, LobbyUILayer.Skill);
            SetLayerMap(LobbyUIEvent.HideSkill, LobbyUILayer.Skill, LobbyUILayer.Default);
            SetLayerMap(LobbyUIEvent.SelectSkillTab, LobbyUILayer.Skill, LobbyUILayer.Skill);

            SetLayerMap(LobbyUIEvent.SelectInvenItem, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.SelectStorageItem, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.SelectEquippedItem, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.ShowItemInfo, LobbyUILayer.Equipments, LobbyUILayer.Equipments);
            SetLayerMap(LobbyUIEvent.HideItemInfo, LobbyUILayer.Equipments, LobbyUILayer.Equipments);

            SetLayerMap(LobbyUIEvent.ShowSystemMsg, LobbyUILayer.ManualLayer, LobbyUILayer.SystemMsg);
            SetLayerMap(LobbyUIEvent.HideSystemMsg, LobbyUILayer.SystemMsg, LobbyUILayer.ManualLayer);

            SetLayerMap(LobbyUIEvent.ShowBattleMode, LobbyUILayer.Default, LobbyUILayer.BattleMode);
            SetLayerMap(LobbyUIEvent.HideBattleMode, LobbyUILayer.BattleMode, LobbyUILayer.Default);
        }

        void AddFunc(LobbyUIEvent _event, OnEvent _func)
        {
            AddFunc((int)_event, _func);
        }

        void ShowCharacterStat(object _param)
        {
            // _param is passed through untouched, so the status panel receives whatever the
            // trigger supplied.
            GetComponent<CharacterStatusUI>().Show(_param);
        }

        void HideCharacterStat(object _param)
        {
            GetComponent<CharacterStatusUI>().Hide();
        }

        void ShowLeaderList(object _param)
        {
            // The status panel is hidden before the leader list opens; HideLeaderList does not
            // reopen it.
            GetComponent<CharacterStatusUI>().Hide();
            GetComponent<LeaderListUI>().Show(_param);
        }

        void HideLeaderList(object _param)
        {
            GetComponent<LeaderListUI>().Hide();
        }

        void ChangeNewLeader(object _param)
        {
            GetComponent<LeaderListUI>().Hide();
            GetComponent<LobbySceneLogic>().Refresh();
        }

        void CreateLeader(object _param)
        {

        }

        void ShowEquipments(object _param)
        {
            GetComponent<CharacterStatusUI>().Hide();
            // Opens with a null parameter; the event parameter is ignored.
            GetComponent<EquipmentUI>().Show(null);
        }

        void HideEquipments(object _param)
        {
            GetComponent<EquipmentUI>().Hide();
        }

        void SelectInvenTab(object _param)
        {
            // The double cast unboxes either a boxed int or the boxed TabIndex from EquipTabParam,
            // because an int-based enum unboxes to int.
            EquipmentUI.TabIndex param = (EquipmentUI.TabIndex)(int)_param;
            GetComponent<EquipmentUI>().ActiveTab(param);
        }

        void ShowStorage(object _param)
        {
            // The equipment close button is disabled while storage is open and enabled again by
            // HideStorage, so the two calls must stay paired.
            GetComponent<EquipmentUI>().EnableCloseBtn(false);
            GetComponent<StorageUI>().Show(null);
        }

        void HideStorage(object _param)
        {
            GetComponent<EquipmentUI>().EnableCloseBtn(true);
            GetComponent<StorageUI>().Hide();
        }

        void SelectStorageTab(object _param)
        {
            // Same unboxing as SelectInvenTab, fed by StorageTabParam.
            StorageUI.TabIndex param = (StorageUI.TabIndex)(int)_param;
            GetComponent<StorageUI>().ActiveTab(param);
        }

        void ShowSkill(object _param)
        {
            GetComponent<CharacterStatusUI>().Hide();
            GetComponent<SkillUI>().Show(null);
        }

        void HideSkill(object _param)
        {
            GetComponent<SkillUI>().Hide();
        }

        void SelectSkillTab(object _param)
        {
            // Same unboxing, fed by SkillTabParam.
            SkillUI.TabIndex param = (SkillUI.TabIndex)(int)_param;
            GetComponent<SkillUI>().ActiveSkillTab(param);
        }

        void SelectInvenItem(object _param)
        {
            // Item number 0 and CAN_CHANGE_ITEM (-1) are ignored; any other number shows item info
            // only while the storage window is inactive.
            int itemNo = (int)_param;

            if (itemNo == 0)
            {
                return;
            }
            else if (itemNo == CAN_CHANGE_ITEM)
            {
                return;
            }

            if (GetComponent<StorageUI>().window.activeSelf)
            {
            }
            else
            {
                ShowItemInfo(_param);
            }
        }

        void SelectStorageItem(object _param)
        {
            int itemNo = (int)_param;

            if (itemNo == 0)
            {
                return;
            }
            else if (itemNo == CAN_CHANGE_ITEM)
            {
                return;
            }
        }

        void SelectEquippedItem(object _param)
        {
            // Reuses ShowItemInfo, so the parameter must be a positive boxed int.
            ShowItemInfo(_param);
        }

        void ShowItemInfo(object _param)
        {
            int itemId = (int)_param;
            // Item ids must be positive; SelectInvenItem filters out 0 and -1 before calling here.
            Util.CheckCondition(itemId > 0);
            GetComponent<ItemInfoUI>().Show(itemId);
        }

        void HideItemInfo(object _param)
        {
            GetComponent<ItemInfoUI>().Hide();
        }

        /// <summary>
        /// Sentinel item number that SelectInvenItem and SelectStorageItem ignore, along with 0.
        /// </summary>
        const int CAN_CHANGE_ITEM = -1;
    }
}
