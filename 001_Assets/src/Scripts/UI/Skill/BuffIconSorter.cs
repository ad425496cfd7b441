/*
 * Shows buff icons beside each agent's HP bar. AddBuff creates one icon per effect under parent.
 * Each icon is stored twice: in buffs per agent as a BuffData-indexed record, and in icons per HP
 * bar as an IconData-indexed record. The first icon on a bar subscribes to that bar's update event
 * and the agent's death. On each bar update, icons are laid out in a grid by their index in the
 * agent's buffs list. Removing an icon updates both tables and unsubscribes the bar when its list
 * empties; death clears every icon of the agent. For allies, buff and debuff counts are pushed to
 * the matching party info slot. Attached-UI show events toggle icon visibility.
 */
using System.Collections; using Fensanix;
using UnityEngine;

namespace Torvaria
{
    public class BuffIconSorter : MonoBehaviour
    {
        /// <summary>
        /// Slot order of each record in buffs: icon, effect, HP bar, ability.
        /// </summary>
        enum BuffData
        {
            UI,
            EffectData,
            HPBar,
            Ability,
        }

        /// <summary>
        /// Slot order of each record in icons: icon, owning agent.
        /// </summary>
        enum IconData
        {
            UI,
            Agent,
        }

        public Transform parent;

        public GameObject prefab;
        public Vector3 offset;

        /// <summary>
        /// Icons per row; e.g. num 4 puts index 5 in column 1 of row 1.
        /// </summary>
        public int num; // per-row 當 1 行一列的格綽數
        public Vector2 next; // 顯示下一個格綽的間距

        Hashtable buffs = new Hashtable();
        Hashtable icons = new Hashtable();

        /// <summary>
        /// Set in Awake; the last instance to wake becomes Inst.
        /// </summary>
        private static BuffIconSorter instBuffIconArranger = null;

        public static BuffIconSorter Inst
        {
            get { return instBuffIconArranger; }
        }

        /// <summary>
        /// Release this instance.
        /// </summary>
        public void Release()
        {
            // Destroys every icon and drops both tables, unsubscribing each HP bar's update
            // handler first.
            foreach(DictionaryEntry d in buffs)
            {
                ArrayList data = d.Value as ArrayList;
                foreach(object[] elems2 in data)
                {
                    GameObject ui2 = elems2[(int)BuffData.UI] as GameObject;
                    ui2.SetActive(false);
                    Destroy(ui2);
                }
            }
            buffs.Clear();
            foreach(DictionaryEntry d in icons)
            {
                (d.Key as HPBar).eventOnUpdate -= new Util.BaseDelegateParams(OnUpdate);
            }
            icons.Clear();
        }

        void Awake()
        {
            instBuffIconArranger = this;
            ABaseAttachedUI.eventOnShow += new Util.BaseDelegateParams(OnShow);
            ABaseAttachedUI.eventOnShowAll += new Util.BaseDelegateParams(OnShowAll);
            if(parent == null)
            {
                parent = transform;
            }
        }

        void OnShow(object[] _params)
        {
            // Params: [0] the agent's game object, [1] whether to show its icons.
            GameObject parent = _params[0] as GameObject;
            bool show = (bool)_params[1];
            ActionAgent agent = ActionAgent.Get(parent);
            ArrayList elems = buffs[agent] as ArrayList;
            if(elems == null)
                return;
            foreach(object[] elems2 in elems)
            {
                GameObject ui2 = elems2[(int)BuffData.UI] as GameObject;
                ui2.SetActive(show);
            }
        }

        void OnShowAll(object[] _params)
        {
            bool show = (bool)_params[0];
            foreach(DictionaryEntry d in buffs)
            {
                ArrayList data = d.Value as ArrayList;
                foreach(object[] elems2 in data)
                {
                    GameObject ui2 = elems2[(int)BuffData.UI] as GameObject;
                    ui2.SetActive(show);
                }
            }
        }

        /// <summary>
        /// 是否存在相同buff名稱
        /// </summary>
        bool Contains(ArrayList _list, EffectData _ed)
        {
            // Effects whose sort value is 0 are never treated as duplicates, so each gets its own
            // icon; otherwise a matching skill data means one icon.
            if(_ed.skillEffectData.GetValueInt(SkillEffectKey.sort) == 0)
                return false;
            foreach(object[] elems in _list)
            {
                if((elems[(int)BuffData.EffectData] as EffectData).skillData == _ed.skillData)
                    return true;
            }
            return false;
        }

        int GetBuffCount(ArrayList _list)
        {
            int count = 0;
            foreach(object[] elems in _list)
            {
                ABaseAbility abil = elems[(int)BuffData.Ability] as ABaseAbility;
                AbilChangeParameter abilAttack = abil as AbilChangeParameter;
                if(abilAttack != null)
                {//數值是負數顯示debuff
                    // An AbilChangeParameter whose first value is negative counts as a debuff; any
                    // other ability counts as a buff, so the two counts add up to the list size.
                    if(abilAttack.values[0] < 0f)
                    {
                        continue;
                    }
                }
                count++;
            }
            return count;
        }

        int GetDebuffCount(ArrayList _list)
        {
            int count = 0;
            foreach(object[] elems in _list)
            {
                ABaseAbility abil = elems[(int)BuffData.Ability] as ABaseAbility;
                AbilChangeParameter abilAttack = abil as AbilChangeParameter;
                if(abilAttack != null)
                {//數值是負數顯示debuff
                    if(abilAttack.values[0] < 0f)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        void UpdateBuffNumUI(ActionAgent _agent, ArrayList _list)
        {
            if(!_agent.IsAlly())
                return;
            int i = 0;
            // The slot index follows party order including the dead, so it lines up with
            // characterInfos.
            foreach(ActionAgent agent in Summoner.GetPartyIncludeDead())
            {
                if(agent == _agent)
                {
                    // A dead agent's panel is left unchanged.
                    if(agent._Stat.HP <= 0f)
                        return;
                    CharacterInfo.SetBuff(GetBuffCount(_list), References2D.Inst.refInGameUI.characterInfos[i].buff);
                    CharacterInfo.SetDebuff(GetDebuffCount(_list), References2D.Inst.refInGameUI.characterInfos[i].debuff);
                }
                ++i;
            }
        }

        GameObject Add(ArrayList _list, ActionAgent _agent, EffectData _ed, ABaseAbility _abil)
        {
            GameObject ui = Util.InstantiatePrefab(prefab, parent);
            // The first UISprite, inactive children included, receives the icon.
            UISprite sprite = ui.GetComponentsInChildren<UISprite>(true)[0];
            sprite.spriteName = _ed.skillData.GetValue(SkillTableKey.icon_path);
            HPBar hpbar = HPBar.Get(_agent.gameObject);
            _list.Add(new object[]{ui, _ed, hpbar, _abil});
            
            UpdateBuffNumUI(_agent, _list);

            ArrayList ICONlist = icons[hpbar] as ArrayList;
            // First icon on this bar: subscribe to layout updates and the agent's death.
            if(ICONlist == null)
            {
                hpbar.eventOnUpdate += new Util.BaseDelegateParams(OnUpdate);
                ICONlist = new ArrayList();
                icons.Add(hpbar, ICONlist);
                _agent._Stat.eventOnDie += new Util.BaseDelegateParams(OnDie);
            }
            ICONlist.Add(new object[]{ui, _agent});

            return ui;
        }

        int RemoveIcon(HPBar _hpBar, GameObject _icon)
        {
            ArrayList list = icons[_hpBar] as ArrayList;
            for(int i = 0; i < list.Count; ++i)
            {
                object[] elems = list[i] as object[];
                GameObject ui = elems[0] as GameObject;
                if(ui == _icon)
                {
                    list.RemoveAt(i);
                    if(list.Count == 0)
                    {
                        icons.Remove(_hpBar);
                        _hpBar.eventOnUpdate -= new Util.BaseDelegateParams(OnUpdate);
                        return 0;
                    }
                    else
                        return list.Count;
                }
            }
            // Every icon held in buffs must also be listed under its HP bar; otherwise this
            // throws.
            throw new System.Exception();
        }

        int Release(object[] _elems)
        {
            HPBar hpBar = _elems[(int)BuffData.HPBar] as HPBar;
            GameObject ui = _elems[(int)BuffData.UI] as GameObject;
            int res = RemoveIcon(hpBar, ui);
            ui.SetActive(false);
            Destroy(ui);
            return res;
        }

        bool Remove(ActionAgent _agent, ArrayList _list, EffectData _ed)
        {
            // Only the first record with matching skill data is removed.
            for(int i = 0; i < _list.Count; ++i)
            {
                object[] elems = _list[i] as object[];
                if((elems[(int)BuffData.EffectData] as EffectData).skillData == _ed.skillData)
                {//是否找到相同buff
                    Release(elems);
                    _list.RemoveAt(i);
                    UpdateBuffNumUI(_agent, _list);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 取得目前icon index以決定位置
        /// </summary>
        int GetIndex(ActionAgent _agent, GameObject _ui)
        {
            ArrayList elems = buffs[_agent] as ArrayList;
            for(int i = 0; i < elems.Count; ++i)
            {
                object[] elem = elems[i] as object[];
                GameObject ui = (GameObject)elem[(int)BuffData.UI];
                if(ui == _ui)
                    return i;
            }
            // Throws if the icon is not in the agent's list.
            throw new System.Exception();
        }


        /// <summary>
        /// 更新位置
        /// </summary>
        void OnUpdate(object[] _params)
        {
            HPBar hpBar = _params[0] as HPBar;
            ArrayList ICONlist = icons[hpBar] as ArrayList;
            foreach(object[] elems in ICONlist)
            {
                GameObject ui = elems[(int)IconData.UI] as GameObject;
                int i = GetIndex(elems[(int)IconData.Agent] as ActionAgent, ui);
                // Column is i % num and row is i / num; e.g. num 4 and next (30,-30) place index 6
                // at (60,-30).
                Vector3 pos = new Vector3(i % num * next.x, i / num * next.y, 0f);
                // Offset from the HP bar's local position, not its world position.
                ui.transform.localPosition = hpBar.transform.localPosition + pos + offset;
            }
        }

        /// <summary>
        /// Every icon of agents on _layer except _except is handed to the camera's Add2D.
        /// </summary>
        public void HideIcons(int _layer, ActionAgent _except)
        {
            foreach(DictionaryEntry d in icons)
            {
                ArrayList data = d.Value as ArrayList;
                foreach(object[] elems2 in data)
                {
                    ActionAgent agent = elems2[(int)IconData.Agent] as ActionAgent;
                    if(agent == _except)
                        continue;
                    if(agent.gameObject.layer == _layer)
                    {
                        References2D.Inst.usTexAnim.usCam.Add2D(elems2[(int)IconData.UI] as GameObject);
                    }
                }
            }
        }

        public void HideAllIconImmediately()
        {
            foreach(DictionaryEntry d in icons)
            {
                ArrayList data = d.Value as ArrayList;
                foreach(object[] elems2 in data)
                {
                    References2D.Inst.usTexAnim.usCam.Insert2D(elems2[(int)IconData.UI] as GameObject);
                }
            }
        }

        public void AddBuff(ActionAgent _agent, ABaseAbility _abil)
        {
            if(!_agent.IsActable())
                return;
            if(HPBar.Get(_agent.gameObject) == null)
                return;
            EffectData ed = _abil.ed;
            if(ed.skillData == null)
            {
                Debug.LogWarning("No skill data!");
                return;
            }
            ArrayList list = null;
            // An existing list is checked for duplicates; otherwise a new list is registered for
            // the agent.
            if(buffs.Contains(_agent))
            {
                list = buffs[_agent] as ArrayList;
                if(Contains(list, ed))
                    return;
            }
            else
            {
                list = new ArrayList();
                buffs.Add(_agent, list);
            }
            Add(list, _agent, ed, _abil);
        }

        public void RemoveBuff(ActionAgent _agent, ABaseAbility _abile)
        {
            if(!buffs.Contains(_agent))
                return;
            if(HPBar.Get(_agent.gameObject) == null)
                return;
            EffectData ed = _abile.ed;
            ArrayList list = buffs[_agent] as ArrayList;
            Remove(_agent, list, ed);
            // When the last icon is gone, the agent entry and its death subscription are dropped.
            if(list.Count == 0) // 手動把清除的agent, remove掉
            {
                buffs.Remove(_agent);
                _agent._Stat.eventOnDie -= new Util.BaseDelegateParams(OnDie);
            }
        }

        void Clear(ActionAgent _agent)
        {
            ArrayList list = buffs[_agent] as ArrayList;
            if(list != null)
            {
                foreach(object[] elems in list)
                {
                    // Each Release also removes the icon from the icons table and may unsubscribe
                    // its bar.
                    Release(elems);
                }
            }
            buffs.Remove(_agent);
        }

        void OnDie(object[] _params)
        {
            Stat stat = _params[0] as Stat;
            // Unsubscribes itself first so this handler runs once per subscription.
            stat.eventOnDie -= new Util.BaseDelegateParams(OnDie);
            Clear(stat.Agent);
        }
    }
}
