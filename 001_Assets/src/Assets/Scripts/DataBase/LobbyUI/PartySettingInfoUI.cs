/*
 * Shows one party's slot icons, team index label and total power. The id-based Init looks up the
 * party index and object itself; the other overload takes a party directly. Static NonPartyPlay
 * gates a stage start: it stores the start callback in a static field, checks the party, and
 * either prompts the player to edit the team or runs the callback.
 */
using UnityEngine;

namespace Torvaria
{
	public class PartySettingInfoUI : MonoBehaviour
	{
		public ServantSlotUI[] mGuardianIcons;
		public UILabel mPower;

		public UILabel mTitle;
		public UILabel mTeamLabel;
		public UILabel mPowerLabel;
		public UILabel mTeamSettingLabel;

		int mPartyId;

		#region 
		/// <summary>
		/// Static and shared by every instance, so the most recent NonPartyPlay caller's callback
		/// is the one NoPlay later runs.
		/// </summary>
		static ServantUpgadeEffectUI.DelegateRefresh mPlayMethod;
		#endregion

		public void Init(int _PartyId)
		{
			mPartyId = _PartyId;

			SetPanel();
		}
		
		public void Init(Party _Party, int _Index)
		{
			mTeamLabel.text = _Index.ToString() + StringTable.Get		("$$SetTeam");
			SetLabel();
			SetTeam(_Party);
		}

		public void SetPanel()
		{
			int _PartyIndex = References._GamerData.GetPartyIndex(mPartyId);
			mTeamLabel.text = _PartyIndex.ToString() + StringTable.Get("$$SetTeam");
			SetLabel();

			Party _Party = References._GamerData.GetPartyObject (mPartyId, _PartyIndex);
			SetTeam (_Party);
		}

		public void OnClickTeamSetting()
		{
			References._GamerData.selectPartyID = mPartyId;
			LobbySceneLogic.Inst.partyInfoUI.Show(null);
		}

		void SetLabel()
		{
			if (mTeamSettingLabel != null)
			{
				mTeamSettingLabel.text = StringTable.Get("$$StageTeamSet");
			}
			mTitle.text = StringTable.Get("$$StageSetInfo");
			mPowerLabel.text = StringTable.Get("$$GuardianPower");
		}

		/// <summary>
		/// Icons are matched to party order by position. An id with no guardian, or a guardian
		/// whose tableID is 0 or below, hides its slot. The icon array must be at least as long as
		/// the party list.
		/// </summary>
		public void SetTeam(Party _Party)
		{
			int _Index = 0;

			int _Power = _Party.GetPower();

			foreach (int _Id in _Party.party) 
			{
				Servant _Guardian = References._GamerData.guardians.GetGuardianByTableID (_Id);
				
				if (_Guardian != null)
				{
                    if (_Guardian.tableID > 0)
                    {
						mGuardianIcons[_Index].Init(_Guardian, false);
					}
					else
					{
						mGuardianIcons[_Index].SetPartyActive(false);
					}
				}
				else
				{
					mGuardianIcons[_Index].SetPartyActive(false);
				}

				_Index++;
			}

			mPower.text = _Power.ToString ();
		}

		/// <summary>
		/// Party 8 skips every check. Otherwise the checks run in order: missing hero, empty party,
		/// then the PartyEmpty prompt, whose No answer still starts the stage.
		/// </summary>
		public static void NonPartyPlay(int _PartyId, ServantUpgadeEffectUI.DelegateRefresh _PlayMethod)
		{
			Party _Party = References._GamerData.GetPartyObject (_PartyId);
			mPlayMethod = _PlayMethod;

			if(_PartyId == 8)
			{
				if (mPlayMethod != null) mPlayMethod();
				return;
			}

			if (_Party.IsHeroEmpty ())
			{
				LobbySceneLogic.Inst.sysMsgUI.Show (StringTable.Get ("$$NonHero"), true);
				return;
			}
			
			if (_Party.IsEmpty ()) 
			{
				LobbySceneLogic.Inst.sysMsgUI.Show (StringTable.Get ("$$NonParty"), true);
				return;
			}

			if (mPlayMethod != null && PartyEmpty(_Party))
			{
				LobbySceneLogic.Inst.sysMsgUI.SetFuncYes(YesPlay, new object[]{_PartyId});
				LobbySceneLogic.Inst.sysMsgUI.SetFuncNo(NoPlay, null);
				LobbySceneLogic.Inst.sysMsgUI.Show(StringTable.Get ("$$NoGuardian"), false, true);
				return;
			}

			if (mPlayMethod != null) mPlayMethod();
		}

		/// <summary>
		/// Returns true when the party has no guardians. It returns false once the party count
		/// reaches slot_id_type_count; otherwise it returns true when count minus one is below the
		/// number of owned guardians. For example, a count of 3 with 5 owned guardians gives 2 &lt;
		/// 5, which is true.
		/// </summary>
		static bool PartyEmpty(Party _Party)
		{
			if(_Party.IsGuardianEmpty())
			{
				return true;
			}

			// 빈 파티가 있는가
			if(_Party.GetCount() >= ContentsInfoTableKey.slot_id_type_count) return false;
	
			if(_Party.GetCount() - 1 < References._GamerData.guardians.GetGuardianList().Length)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// params[0] carries the party id that was passed in SetFuncYes.
		/// </summary>
		static void YesPlay(params object[] _params)
		{
			References._GamerData.selectPartyID = (int)_params [0];
			LobbySceneLogic.Inst.partyInfoUI.Show (null);
		}

		static void NoPlay(params object[] _params)
		{
			if (mPlayMethod != null) mPlayMethod();
		}
	}
}
