/*
 * Lobby panel with two content entries. It reads each entry's name, icon and first open level from
 * the contents table, and enables the enter button when the team level reaches at least one of
 * those levels. OnShow checks both entries through SetStage and passes the combined result to
 * SetEable, which recolors the button and spawns the effect once. Hide destroys that effect so the
 * next show can create it again.
 */
using UnityEngine;
using Torvaria.ServerDataScheme;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ExpeditionEvent : BaseSceneUI
	{
		public GameObject mNewObj;
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public UnityEngine.Collider mBtnCol;
		public UILabel mDesc;
		public UILabel mExpeditionLabel;
		public UILabel mInfiniteDungeonName;
		public UILabel mExpedtionName;
		public UISprite mInfiniteDungeonSprite;
		public UISprite mExpedtionNameSprite;

		public GameObject mEffect;
		public Transform mEffectTrans;

		private GameObject mEffectObject;

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mDesc.text = StringTable.Get("$$BonusEnterDesc");
			mExpeditionLabel.text = StringTable.Get("$$Exploration");
			mBtnLabel.text = StringTable.Get("$$PastEnter");
		}

		/// <summary>
		/// Fills the given label and sprite from the table row for the party type. It returns
		/// whether the team level is at or above the value stored under the open_level key with the
		/// "_1" suffix, so an equal level counts as open.
		/// </summary>
		bool SetStage(UILabel _Name, UISprite _Icon, PartyType _PartyType)
		{
			var td_group = GameDataRepository.Inst.GetContentsInfoTableData((int)_PartyType);

			_Name.text = StringTable.GetContentText((int)_PartyType, ContentsTableKey.group_name_str, td_group);
			var open_level = td_group.GetValueInt(ContentsTableKey.open_level + "_" + 1);
			_Icon.spriteName = td_group.GetValue(ContentsTableKey.stage_image);

			string OpenText = td_group.GetValue(ContentsTableKey.open_date);

			if (References._GamerData.teamLevel < open_level)
				return false;
			else
				return true;
		}

		protected override void OnShow(object _param)
        {
            // ### 원정대와 차원의 문이 모두 레벨에 맞지 않는다면 입장 불가능!
			var IsExpedtion = SetStage(mExpedtionName, mExpedtionNameSprite, PartyType.Expedition);
			var IsInfiniteDungeon = SetStage(mInfiniteDungeonName, mInfiniteDungeonSprite, PartyType.DimensionDoor);

            // Either entry being open is enough; for example, open levels 10 and 30 with team
            // level 12 enable the button.
            if (IsExpedtion || IsInfiniteDungeon)
                SetEable(true);
            else
                SetEable(false);
        }

		public override void Hide()
		{
			if (null != mEffectObject)
				GameObject.Destroy(mEffectObject);

			mEffectObject = null;

			base.Hide();
		}

		public void SetEable(bool _IsEnable)
		{
			mBtnCol.enabled = _IsEnable;
            if (_IsEnable)
			{
				mBtnSrptie.color = Color.white;
				mBtnLabel.color = Color.white;

				// Only one effect instance is kept; repeated enable calls reuse it until Hide
				// clears the reference.
				if(null == mEffectObject)
					mEffectObject = Instantiate(mEffect, mEffectTrans.position, new Quaternion()) as GameObject;
			}
			else
			{
				mBtnSrptie.color = Color.gray;
				mBtnLabel.color = Color.gray;
			}
		}

		public void OnClickStage()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
		}
	}
}
