/*
 * Lets the user edit the guild notice and the join greeting through two InputBox containers.
 * Showing, or calling SetNotice, fills both boxes with table text and binds each box's button to a
 * request method. That method screens the typed text for banned words, converts it, and sends it
 * with the guild number from References._GamerData.myGuild. The reply's "guilds" record is written
 * back into myGuild. Hiding refreshes the guild info description before the popup closes.
 */
using UnityEngine;
using Fensanix;
//using ActiveMap;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Lobby;
using Torvaria.Net.Request.Game;
//using Ixvarex;
using LitJson;

namespace Torvaria
{
	//길드 소식 UI
	public class GuildNoticeUI : BaseSceneUI 
	{
		//소식 입력 컨테이너
		public InputBox mNoticeBox;
		//가입 인사 입력 컨테이너
		public InputBox mIntroBox;
		//====================================================================================
		public void Show()
		{
			Show (null);
		}
		//====================================================================================
		public void Refersh()
		{

		}
		//====================================================================================
		//길드 소식 텍스트 셋팅
		public void SetNotice()	
		{
			// Rebinds the button callbacks and resets both input fields to their table placeholder
			// text, so anything typed but not yet sent is replaced.
			SetPanel ();
			SetLabel ();
		}
		//====================================================================================
		protected override void OnShow (object _param)
		{
			SetPanel ();
			SetLabel ();
		}
		//====================================================================================
		private void SetLabel()
		{
			mNoticeBox.SetLabel (StringTable.Get ("$$Notice"), StringTable.Get("$$Change"));
			mIntroBox.SetLabel (StringTable.Get ("$$DescWritting"), StringTable.Get("$$Change"));
		}
		//====================================================================================
		//패널 테이블 데이터 세팅
		private void SetPanel()
		{
			// Pressing a box's button calls the matching request method below through
			// InputBox.mClickEvent.
			mNoticeBox.SetInput (StringTable.Get ("$$GuildNoticeInput"), OnRequestNoticeChange);
			mIntroBox.SetInput (StringTable.Get ("$$GuildIntroduceInput"), OnRequestIntroChange);
		}
		//====================================================================================
		//길드 소식 변경 요청
		private void OnRequestNoticeChange()
		{
			string _Text = mNoticeBox.mInput.value;
			// This screens the raw text. A false result stops here, and this method shows no
			// message for it.
			if (!References.Inst.NonWords(_Text))
				return;

			// The second check and the request both use the converted text, not the typed text.
			_Text = References.KoreantoUTF8(_Text);

			// This check shows no message of its own, so the message is shown here.
			if (!References.Inst.NonWordsNoMsg(_Text))
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonWords"));
				return;
			}

			NetworkProcessor.Inst.Request (new Torvaria.Net.Request.Guild.Admin.Menu.Notice (References._GamerData.myGuild.mNum, _Text), OnResponseNoticeChange);
		}		
		//====================================================================================
		//길드 가입 인사 변경 요청
		private void OnRequestIntroChange()
		{
			string _Text = mIntroBox.mInput.value;
			if (!References.Inst.NonWords(_Text))
				return;

			_Text = References.KoreantoUTF8(_Text);

			if (!References.Inst.NonWordsNoMsg(_Text))
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonWords"));
				return;
			}

			NetworkProcessor.Inst.Request (new Torvaria.Net.Request.Guild.Admin.Menu.Intro (References._GamerData.myGuild.mNum, _Text), OnResponseIntroChange);
		}
		//====================================================================================
		//길드소식 변경 받음.
		private void OnResponseNoticeChange (ResultRequestServer _msg)
		{
			// On any error nothing local changes, so myGuild keeps its old notice.
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
				return;

			// Only the notice is taken from the returned guild record.
			Torvaria.ServerDataScheme.Guild _Guild = JsonMapper.ToObject<Torvaria.ServerDataScheme.Guild> (_msg.data["guilds"].ToJson());

			References._GamerData.myGuild.SetNotice (_Guild.notice);

			// A notice change also updates the member UI's notice display; a greeting change does
			// not.
			LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.SetNotice ();
		}
		//====================================================================================
		//가입 인사 변경 받음.
		private void OnResponseIntroChange (ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
				return;

			Torvaria.ServerDataScheme.Guild _Guild = JsonMapper.ToObject<Torvaria.ServerDataScheme.Guild> (_msg.data["guilds"].ToJson());

			References._GamerData.myGuild.SetIntro (_Guild.intro);
		}
		//====================================================================================
		public override void Hide ()
		{
			// The guild info description is refreshed before the base hide runs.
			LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.SetDesc ();		
			base.Hide ();
		}
	}
}
