/*
 * Shows the detail popup for one guild skill at one level and sends the request to learn it.
 * Show(level, index) stores the pair before the base show. OnShow then reads that level's row from
 * the guild skill table for the point cost and the effect value. It picks the icon, name and
 * description by index: 3 is item gain, 2 is gold gain, and any other value is exp gain. OnClickOk
 * compares the guild's points with the cost, and a successful reply hides the popup and refreshes
 * the member and guild info views.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
//using ActiveMap;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Lobby;
using Torvaria.Net.Request.Game;
//using Ixvarex;

namespace Torvaria
{
	//길드 스킬 팝업 UI
	public class GuildSkillInfoUI : BaseSceneUI 
	{
		//아이템 타입
		public GameObject mItem;
		//골드 타입
		public GameObject mGold;
		//경험치 타입
		public GameObject mExp;
		//스킬 이름
		public UILabel mSkillName;
		//스킬 설명
		public UILabel mSkillDesc;
		//필요 포인트
		public UILabel mSkillNeedPoint;
		//타이틀
		public UILabel mTitle;

		public UILabel mSkillEffectDesc;
		public UILabel mOkBtnLabel;
		//선택된 스킬
		private int mSkillIndex;
		//선택된 스킬 레벨
		private int mSkillLevel;
		//스킬 배우기 필요 포인트
		private int mNeedPoint;
		//스킬 데이터
		private float mSkillValue;

		//====================================================================================
		public void Show( int _Level, int _Index )
		{
			// Both fields must be set before Show(null), because OnShow reads them.
			mSkillLevel = _Level;
			mSkillIndex = _Index;

			Show (null);
		}

		/// <summary>
		/// Labels are set once, when the component starts, not on every show.
		/// </summary>
		private void Start()
		{
			SetLabel ();
		}
		//====================================================================================
		protected override void OnShow (object _param)
		{
			// Registers Hide as this popup's back action.
			References.SetUIHide (References.UIBack.GuildSkillInfoUI, Hide);
			mTitle.text = StringTable.Get ("$$Guild") +" "+ StringTable.Get ("$$Skill");
			AData _Data = GameDataRepository.Inst.GetGuildSkillTableData (mSkillLevel);
			// The column name joins the skill key, the index, an underscore and the point key. The
			// value column on the next line is built the same way.
			mNeedPoint = _Data.GetValueInt (GuildSkillTableKey.skill + mSkillIndex.ToString () + "_" + GuildSkillTableKey.Point);
			// The table value is scaled by 100 for display as a percent, so 0.5 is shown as 50%.
			mSkillValue = _Data.GetValueSingle (GuildSkillTableKey.skill + mSkillIndex.ToString() + "_" + GuildSkillTableKey.value) * 100;

			string _Desc = string.Empty;
			// All three type icons are hidden first, so only the branch below turns one on.
			mItem.SetActive (false);
			mGold.SetActive (false);
			mExp.SetActive (false);
			if (mSkillIndex == 3)
			{
				mItem.SetActive (true);
				mSkillName.text = StringTable.Get("$$ItemGain") +" "+ StringTable.Get ("$$ObjectUp");
				_Desc = StringTable.Get ("$$ItemGain");
			}
			else if (mSkillIndex == 2)
			{
				mGold.SetActive (true);
				mSkillName.text = StringTable.Get("$$GoldGain") +" "+ StringTable.Get ("$$ObjectUp");
				_Desc = StringTable.Get ("$$GoldGain");
			}
			else
			{
				mExp.SetActive (true);
				mSkillName.text = StringTable.Get("$$ExpGain") +" "+ StringTable.Get ("$$ObjectUp");
				_Desc = StringTable.Get ("$$ExpGain");
			}

			// The cost shown is the same mNeedPoint that OnClickOk checks.
			mSkillNeedPoint.text = mNeedPoint.ToString();
			mSkillDesc.text = _Desc + " " + mSkillValue.ToString() + "% " + StringTable.Get("$$ObjectUp");
		}
		//====================================================================================
		private void SetLabel()
		{
			mSkillEffectDesc.text = StringTable.Get("$$SkillEffectDesc");
			mOkBtnLabel.text = StringTable.Get("$$Level") + StringTable.Get("$$Up");

		}
		//====================================================================================
		public override void Hide ()
		{
			References.SetUIStatue ();
			base.Hide ();
		}
		//====================================================================================
		//스킬 배우기
		public void OnClickOk()
		{
			// This is checked locally before sending; the server reply is still checked for
			// errors.
			if (References._GamerData.myGuild.mPoint < mNeedPoint)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGuildPoint"));
				return;
			}

			// Sends the index minus one, so item skill 3 goes as 2, the same position that
			// GuildSkillUI reads as mSkills[2].
			NetworkProcessor.Inst.Request (new Torvaria.Net.Request.Guild.Admin.Skill(References._GamerData.myGuild.mNum, mSkillIndex-1), OnResponseLevelUp);
		}
		//====================================================================================
		//배우기 결과
		private void OnResponseLevelUp (ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
				return;

			// The reply's "now" field is parsed as a double and passed to NowTimePass.
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			// The popup hides before the lobby views are refreshed with the new skill state.
			Hide ();
			LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.Refresh (2);
			LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.RefreshSkill ();
			LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.Refersh();
		}
	}
}
