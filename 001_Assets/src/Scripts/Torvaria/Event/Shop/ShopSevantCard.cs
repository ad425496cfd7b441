/*
 * Shows one card from a guardian draw. The caller first passes the slot number, the guardian stone
 * count and a close callback through SetType, then calls a Show overload. OnShow resolves the id
 * to a character row and fills the name, icon and stars. A stone count above zero marks the card
 * as a duplicate turned into stones rather than a new guardian. Hide runs the close callback once
 * and clears it.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	//뽑기에서 나온 가디언 카드.. 가디언 이름, 등급(별), 아이콘을 보여주고 이미 가진 가디언이면 수호석 몇 개로 바뀌었는지 알려준다.
	public class ShopSevantCard : BaseSceneUI
	{
		public delegate void OnClose();

		public UILabel		mName;
		public UILabel		mDesc;
		public UISprite		mIcon;
		public UISprite		mRarity;
		public GameObject[]	mStars;
		public GameObject	mNewObj;			//처음 얻은 가디언
		public GameObject	mStoneObj;			//수호석으로 바뀜
		public UILabel		mStoneCount;
		public UILabel		mPower;

		private int			mNum;				//열 장 뽑기에서 몇 번째
		private int			mStone;
		private OnClose		mOnClose;
		private ShopGachaSlot.GachCountType mType = ShopGachaSlot.GachCountType.One;
		private bool		mIsTuto;
		private int			mCharacterId;

		public int CharacterId { get { return mCharacterId; } }

		public void SetType(int _Num, int _StoneCount, OnClose _OnClose, ShopGachaSlot.GachCountType _Type)
		{
			mNum = _Num;
			mStone = _StoneCount;
			mOnClose = _OnClose;
			mType = _Type;
		}

		//_TableID : 카드 아이템(SoulCard) 또는 가디언 ID
		public void Show(int _TableID)
		{
			mIsTuto = false;
			// The cast to object sends the call to the base Show(object) instead of back into this
			// overload.
			Show((object)_TableID);
		}

		public void TutoShow(int _TableID)
		{
			Show((object)_TableID);
			mIsTuto = true;
		}

		//가디언 등급이 오른 뒤 (전투력 변화)
		public void Show(Servant _Guardian, int _PerPower)
		{
			if (_Guardian == null)
			{
				return;
			}

			mIsTuto = false;
			// The stone count is reset so that OnShow treats the card as new and hides the stone
			// display.
			mStone = 0;
			Show((object)_Guardian.tableID);
			// OnShow empties this label, so it is set after the Show call; e.g. 1200 and a new
			// power of 1500 shows "1200 > 1500".
			if (mPower != null)
			{
				mPower.text = _PerPower.ToString() + " > " + _Guardian.GetPower().ToString();
			}
		}

		//_param : 카드 ID, 또는 { 카드 ID, 새로 얻음 }
		protected override void OnShow(object _param)
		{
			int id = 0;
			// By default the card counts as new only when no stones were set; an object[] argument
			// can override this.
			bool isNew = mStone <= 0;

			if (_param is int)
			{
				id = (int)_param;
			}
			else if (_param is object[])
			{
				object[] args = (object[])_param;
				// Elements of the wrong type are ignored, which leaves id at 0 or the flag at its
				// default.
				if (args.Length > 0 && args[0] is int) id = (int)args[0];
				if (args.Length > 1 && args[1] is bool) isNew = (bool)args[1];
			}

			// Item ids become their guardian id; if there is no character row, the name, icon and
			// stars keep their old values.
			mCharacterId = GetCharacterId(id);
			AData td = GameDataRepository.Inst.GetCharacterTableData(mCharacterId);

			if (td != null)
			{
				if (mName != null)
				{
					mName.text = StringTable.GetCharacterText(mCharacterId, CharacterTableKey.character_name, td);
				}
				if (mIcon != null)
				{
					mIcon.spriteName = td.GetValue(CharacterTableKey.character_icon);
				}
				int grade = td.GetValueInt(CharacterTableKey.grade);
				if (mStars != null)
				{
					for (int i = 0; i < mStars.Length; ++i)
					{
						// Stars below the grade are turned on; grade 3 with five star objects
						// shows the first three.
						if (mStars[i] != null) mStars[i].SetActive(i < grade);
					}
				}
			}

			if (mNewObj != null) mNewObj.SetActive(isNew);
			if (mStoneObj != null) mStoneObj.SetActive(mStone > 0);
			// Example: 5 stones shows "x5", and zero stones clears the label.
			if (mStoneCount != null) mStoneCount.text = (mStone > 0) ? ("x" + mStone.ToString()) : string.Empty;
			if (mPower != null) mPower.text = string.Empty;

			if (LobbySceneLogic.Inst != null)
			{
				LobbySceneLogic.Inst.PlayAudio(LobbyAudio.CharCard);
			}
		}

		//카드 아이템이면 그 가디언, 아니면 가디언 ID 그대로
		static int GetCharacterId(int _Id)
		{
			// An item row with a positive servant_id maps to that guardian; otherwise the id is
			// returned unchanged.
			AData itemTd = GameDataRepository.Inst.GetItemTableData(_Id);
			if (itemTd != null)
			{
				int servant = itemTd.GetValueInt(ItemTableKey.servant_id);
				if (servant > 0)
				{
					return servant;
				}
			}
			return _Id;
		}

		public override void Hide()
		{
			window.SetActive(false);

			// The callback is cleared before it runs, so a later or nested Hide does not fire it a
			// second time.
			OnClose onClose = mOnClose;
			mOnClose = null;
			if (onClose != null)
			{
				onClose();
			}
		}
	}
}
