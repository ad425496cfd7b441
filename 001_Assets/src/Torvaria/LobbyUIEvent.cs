/*
 * Lists the lobby UI events as show/hide or select groups for character stats, leaders, equipment
 * and storage, skills, items, system messages and battle mode.
 */
namespace Torvaria
{
    //로비 UI 이벤트.. LobbyUITriggerManager.NumEvents(24) 만큼.
    public enum LobbyUIEvent
    {
        /// <summary>
        /// Values run from 0 to 23 in declaration order, so inserting a member shifts every later
        /// value.
        /// </summary>
        ShowCharacterStat = 0,
        HideCharacterStat,
        ShowLeaderList,
        HideLeaderList,
        ChangeNewLeader,
        CreateLeader,

        ShowEquipments,
        HideEquipments,
        SelectInvenTab,
        ShowStorage,
        HideStorage,
        SelectStorageTab,

        ShowSkill,
        HideSkill,
        SelectSkillTab,

        SelectInvenItem,
        SelectStorageItem,
        SelectEquippedItem,
        ShowItemInfo,
        HideItemInfo,

        ShowSystemMsg,
        HideSystemMsg,

        ShowBattleMode,
        HideBattleMode,
    }
}
