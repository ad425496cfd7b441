/*
 * Hosts the screen for the guild the player belongs to, made of a guild info view and a member
 * view. Show asks the server for guild info; on success the guild is stored in myGuild. A master
 * first fetches the applicant list before the child views are shown, while other members see them
 * at once. A not-joined error closes the top menu UIs and, if the player had no guild locally,
 * opens guild search. Leaving asks for confirmation, sends the request, and replaces myGuild with
 * an empty guild that keeps the shop point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
//using ActiveMap;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Lobby;
using Torvaria.Net.Request.Game;
//using Torvaria.AI;
//using Ixvarex;

namespace Torvaria
{
	//가입되어 있는 길드 UI
	public class MyGuildInfoUI : BaseSceneUI 
	{
		public Transform mGuildUITrans;
		//길드 정보에 관련된 UI
		public GuildInfoUI mGuildInfoUI;
		//길드 동료에 관련된 UI
		public GuildMemberUI mGuildMemberUI;
		//팝업 타이틀 라벨
		public UILabel mTitle;
		//열려있는 UI 초기화
		private void DeleteUI()
		{
			mGuildInfoUI.Hide ();
			mGuildMemberUI.Hide ();
		}
		//초기 UI(길드정보) 불러오기
		public void Show()
		{
			mTitle.text = StringTable.Get ("$$MenuGuild");

			// The top menu gets Hide as its close callback.
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI (true, Hide);
			NetworkProcessor.Inst.Request (new Torvaria.Net.Request.Guild.Info (), OnResponseGuildInfo);
		}
		//====================================================================================
		public void Refersh()
		{
			// Skips the server request and only reruns OnShow with the data already held.
			Show (null);
		}
		//====================================================================================
		protected override void OnShow (object _param)
		{
			SetLabel ();
			mGuildInfoUI.Show ();
			mGuildMemberUI.Show ();
		}
		//====================================================================================
		private void OnResponseGuildInfo (ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
			{
				// Any other error just returns and leaves the screen as it was.
				if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
				{
					// A positive guild number means the local data still had a guild, so the
					// player is told, and the number is reset to 0.
					if (References._GamerData.myGuild.mNum > 0)
					{
						References.Inst.sysMsgUI.Show (StringTable.Get("$$GuildError_AlreadyOut"));
						References._GamerData.myGuild.mNum = 0;
						LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI ();
					}
					else
					{
						LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI ();
						LobbySceneLogic.Inst.guildUpperObject.mGuildSearchUI.Show (null);
					}
				}

				return;
			}

			Torvaria.ServerDataScheme.Guild _Guild = LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.Guild> (_msg.data["guilds"].ToJson());

			References._GamerData.myGuild.SetGuild (_Guild);
			// Dungeon data is rebuilt after the new guild record is stored.
			References._GamerData.SetGuildDungeonData();

			//길드 마스터 면 지원자 리스트 요청
			if (References._GamerData.myGuild.IsMaster)
			{
				// Only masters fetch applicants; for them the child views are shown after that
				// reply.
				NetworkProcessor.Inst.Request (new Torvaria.Net.Request.Guild.Admin.Manage (References._GamerData.myGuild.mNum), OnResponseGuildManage);
			}
			else
			{
				// Show(null) takes the base overload, not the parameterless Show above, so no new
				// info request is sent.
				Show (null);
			}
		}
		//====================================================================================
		//지원자 리스트 받아온 후, 자식 UI 불러오기
		private void OnResponseGuildManage (ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
				return;

			References._GamerData.NowTimePass (double.Parse(_msg.data ["now"].ToJson ()));
			Dictionary<string, Torvaria.ServerDataScheme.Member> _Appliser = new Dictionary<string, Torvaria.ServerDataScheme.Member>();
			// "senders" is a list of strings, one per applicant, with fields separated by | and
			// each field written as key:value.
			List<string> _Members = LitJson.JsonMapper.ToObject<List<string>>(_msg.data["senders"].ToJson());
			foreach (string _Arg in _Members)
			{
				Torvaria.ServerDataScheme.Member _Member;
				_Member = new Torvaria.ServerDataScheme.Member ();
				string[] _Formats = _Arg.Split ('|');
				for (int _I = 0; _I < _Formats.Length; ++_I)
					SetMemberData (ref _Member, _Formats [_I]);
	
				// If two applicants have the same user_no, the first entry is kept.
				if (!_Appliser.ContainsKey (_Member.user_no.ToString()))
					_Appliser.Add (_Member.user_no.ToString (), _Member);
			}

			mGuildMemberUI.SetApplise (_Appliser);

			Show (null);
		}
		//====================================================================================
		private void SetMemberData( ref Torvaria.ServerDataScheme.Member _Mem, string _Data )
		{
			// For example, "level:3" sets level to 3. Text after a second colon is dropped, an
			// empty value leaves the field unchanged, and unknown keys are ignored.
			string[] _Formats = _Data.Split (':');
			if (string.IsNullOrEmpty (_Formats [1]))
				return;

			switch (_Formats [0])
			{
				case "nick":
					_Mem.nick = _Formats [1];
					break;
				case "icon":
					_Mem.icon = _Formats [1];
					break;
				case "user_no":
					_Mem.user_no = int.Parse (_Formats [1]);
					break;
				case "lastmodified":
					_Mem.lastmodified = int.Parse (_Formats [1]);
					break;
				case "level":
					_Mem.level = int.Parse (_Formats [1]);
					break;
			}
		}
		//====================================================================================
		public void OnRequestGuildLeave()
		{
			// Yes sends the leave request; No does nothing.
			References.Inst.sysMsgUI.SetFuncYes (YesLeave, null);
			References.Inst.sysMsgUI.SetFuncNo (CancleJoin, null);
			References.Inst.sysMsgUI.Show (StringTable.Get ("$$GuildOutCaution"), false);
		}
		//====================================================================================
		private void YesLeave(params object[] _params)
		{
			NetworkProcessor.Inst.Request (new Torvaria.Net.Request.Guild.Leave (References._GamerData.myGuild.mNum), OnResponseGuildLeave);
		}
		//====================================================================================
		private void CancleJoin (params object[] _params)
		{

		}
		//====================================================================================
		private void OnResponseGuildLeave (ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
				return;

			// The shop point is saved before myGuild is replaced, then written back to the new
			// guild with number 0.
			int _Point = References._GamerData.myGuild.MyGuildShopPoint;

			References._GamerData.myGuild = new Guild (0, References._GamerData.userId);
			References._GamerData.myGuild.MyGuildShopPoint = _Point;

			Hide ();
			// After leaving, the top menu's guild UI is shown again.
			LobbySceneLogic.Inst.topMenuUpperObject.ShowGuildUI ();
		}
		//====================================================================================
		private void SetLabel()
		{
		}
		//====================================================================================
		public override void Hide ()
		{
			// Both child views are hidden before this screen itself.
			DeleteUI ();
			base.Hide ();
		}
	}
}
