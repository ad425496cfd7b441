/*
 * Shows a super gear's current random options next to candidate options, and lets the player
 * switch to the new set or keep the old one. Show stores the gear, the guardian and the hero flag,
 * then fills two columns of slots. Both buttons open the shared confirmation dialog; its
 * yes-callback sends one request with 1 for change or 0 for keep, and the hero flag picks the
 * request type. On success it updates guardian gear options, payment and inventory, refreshes the
 * matching gear list, and hides the option-info panel.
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

    public class RandomOptionUI : BaseSceneUI
    {
        public GuardianSkillDescSlot[] mOptionSlots;
        public GuardianSkillDescSlot[] mNextOptionSlots;

        public UILabel mOptionLabel;
        public UILabel mNextOptionLabel;
        public UILabel mChangeBtnLabel;
        public UILabel mKeepBtnLabel;

        ServantSuperGear mServantSuperGear;
        Servant mGuardian;

        bool IsHeroGear;

        void Start()
        {
            SetLabel();
        }

        public void SetOption(ServantSuperGear _ServantSuperGear, Servant _Guardian, bool _IsHeroGear)
        {
            mServantSuperGear = _ServantSuperGear;
            mGuardian = _Guardian;

            IsHeroGear = _IsHeroGear;

            SetOption(mServantSuperGear);
        }

        public void Show(ServantSuperGear _ServantSuperGear, Servant _Guardian, bool _IsHeroGear)
        {
            Show();

            SetOption(_ServantSuperGear, _Guardian, _IsHeroGear);
        }

        protected override void OnShow(object _param)
        {
        }

        /// <summary>
        /// Current options come from options and candidates from FakeOptions.
        /// </summary>
        void SetOption(ServantSuperGear _ServantSuperGear)
        {
            SetOption(_ServantSuperGear.options);
            SetNextOption(_ServantSuperGear.FakeOptions);
        }

        /// <summary>
        /// One slot per option string and the rest hidden. For example, two strings with four slots
        /// show slots 0 and 1 and hide 2 and 3. The string count must not exceed the slot count.
        /// </summary>
        void SetOption(List<int> _Option)
        {
            string[] _stat = ItemTable.SetOption(_Option);     

            for (int i = 0; i < _stat.Length; i++)
            {
                mOptionSlots[i].gameObject.SetActive(true);
                mOptionSlots[i].Init(_stat[i]);
            }

            for (int i = _stat.Length; i < mOptionSlots.Length; i++)
            {
                mOptionSlots[i].gameObject.SetActive(false);
            }        
        }

        /// <summary>
        /// Turns each candidate id into text one at a time, using the same hide-the-rest rule.
        /// </summary>
        void SetNextOption(List<int> _Option)
        {
            for (int i = 0; i < _Option.Count; i++)
            {
                mNextOptionSlots[i].gameObject.SetActive(true);
                mNextOptionSlots[i].Init(ItemTable.SetOption(_Option[i]));
            }

            for (int i = _Option.Count; i < mNextOptionSlots.Length; i++)
            {
                mNextOptionSlots[i].gameObject.SetActive(false);
            }           
        }

        void SetLabel()
        {
            mOptionLabel.text = StringTable.Get("$$PerOption");
            mNextOptionLabel.text = StringTable.Get("$$NewOption");
            mChangeBtnLabel.text = StringTable.Get("$$OptionChange");
            mKeepBtnLabel.text = StringTable.Get("$$Keep");
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// 1 is passed as the yes-callback's argument, and YesChange reads it from _params[0].
        /// </summary>
        public void OnClickOptionChange()
        {
            References.Inst.sysMsgUI.SetFuncYes(YesChange, 1);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$ChangeOption"), false);        
        }

        public void OnClickKeepOption()
        {
            References.Inst.sysMsgUI.SetFuncYes(YesChange, 0);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$KeepOption"), false);         
        }

        /// <summary>
        /// The int from the dialog goes as the request's third argument, with 1 for change and 0
        /// for keep.
        /// </summary>
        void YesChange(params object[] _params)
        {
            int keep = (int)_params[0];

            if (!IsHeroGear)
            {
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotRandomOptionUp(mGuardian.tableID, mServantSuperGear.GetSlotNum(), keep), OnResponseChangeOption);
            }
            else 
            {
	            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroSlotRandomOptionUp(mGuardian.tableID, mServantSuperGear.GetSlotNum(), keep), OnResponseChangeOption);            
            }
        }

		/// <summary>
		/// On error it returns before any change. Otherwise IsHeroGear picks which gear list
		/// refreshes its selection.
		/// </summary>
		void OnResponseChangeOption(Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

            References._GamerData.NowTimePass(System.Double.Parse(_msg.data["now"].ToJson()));

            Dictionary<string, ServerDataScheme.Servant> _servats = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearOption(_servats);

            References._GamerData.SetPayment(_msg);
			References._GamerData.Inven.AddItem(_msg);

            if (!IsHeroGear)
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianEquipUI.RefreshSelect();
            }
            else 
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianHeroGearUI.RefreshSelect();            
            }

            LobbySceneLogic.Inst.UpdatePlayerInfo();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mRandomOptionInfoUI.Hide();

            ReferencesSound.Inst.Play(GUIACType.snd_Shuffle);
		}

        void Cancel(params object[] _params)
        {        
        }
    }
}
