/*
 * Displays one duel opponent. The Init overloads take a normal or a superior match, where null
 * means an empty slot. They switch between the info and empty objects and write the icon, name,
 * level, rank and power. OnClick reacts only while a match is set, and sends the slot number up
 * the hierarchy.
 */
using UnityEngine;

namespace Torvaria
{
	//결투장 상대 한 명 (닉네임, 레벨, 순위, 전투력).. 누르면 위의 결투장 창에 OnClickSetPvPParty(상대 번호)를 보낸다.
	public class MatchSlot : MonoBehaviour
	{
		public int			mMatchNum = 1;		//1부터
		public UISprite		mIcon;
		public UILabel		mName;
		public UILabel		mLevel;
		public UILabel		mRank;
		public UILabel		mPower;
		public GameObject	mInfoObj;			//상대가 있을 때
		public GameObject	mEmptyObj;			//상대가 없을 때

		private bool		mIsMatch;

		public bool IsMatch { get { return mIsMatch; } }

		//상대 없음
		public void Init()
		{
			mIsMatch = false;
			SetActive(false);
		}

		public void Init(PvPUI.Match _Match)
		{
			if (_Match == null)
			{
				Init();
				return;
			}

			mIsMatch = true;
			SetActive(true);
			SetInfo(_Match.mIcon, _Match.mNickName, _Match.mTeamLevel, _Match.mRank, _Match.mPower);
		}

		public void Init(SuperiorPvPUI.Match _Match)
		{
			if (_Match == null)
			{
				Init();
				return;
			}

			// A superior match has several parties, so its power is their sum with null parties
			// skipped; e.g. 3000, 2500 and 4000 show 9500.
			int power = 0;
			if (_Match.mPartys != null)
			{
				foreach (SuperiorPvPUI.Match.Party party in _Match.mPartys)
				{
					if (party != null)
					{
						power += party.mPower;
					}
				}
			}

			mIsMatch = true;
			SetActive(true);
			SetInfo(_Match.mIcon, _Match.mNickName, _Match.mTeamLevel, _Match.mRank, power);
		}

		void SetActive(bool _IsMatch)
		{
			if (mInfoObj != null)
			{
				mInfoObj.SetActive(_IsMatch);
			}
			if (mEmptyObj != null)
			{
				mEmptyObj.SetActive(!_IsMatch);
			}
		}

		void SetInfo(string _Icon, string _Name, int _Level, int _Rank, int _Power)
		{
			if (mIcon != null)
			{
				mIcon.spriteName = References.GetIconName(_Icon);
			}
			if (mName != null)
			{
				mName.text = References._GamerData.GetShorter(_Name);
			}
			if (mLevel != null)
			{
				mLevel.text = "Lv." + _Level.ToString();
			}
			if (mRank != null)
			{
				// Shows the rank number followed directly by the localized rank suffix.
				mRank.text = _Rank.ToString() + StringTable.Get("$$Rank");
			}
			if (mPower != null)
			{
				mPower.text = _Power.ToString();
			}
		}

		public void OnClick()
		{
			if (!mIsMatch)
			{
				return;
			}

			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
			// SendMessageUpwards reaches this object and every ancestor; DontRequireReceiver means
			// no error is raised when none of them handles OnClickSetPvPParty.
			SendMessageUpwards("OnClickSetPvPParty", mMatchNum, SendMessageOptions.DontRequireReceiver);
		}
	}
}
