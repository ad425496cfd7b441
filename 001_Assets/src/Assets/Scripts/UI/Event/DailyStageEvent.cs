/*
 * Lobby panel for the daily training stage. It fills its labels once in Start and, while enabled,
 * re-evaluates the enter button every frame. SetEable() treats a positive LobbyClock.StageEnter
 * value as enabled, which shows mOpenDesc, whitens the button and spawns one effect. Otherwise the
 * button and label turn gray and the collider is disabled. Hide destroys the effect so the next
 * show recreates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using static Fensanix.ANewGDR;
using Torvaria.Net.Request.Daily;

namespace Torvaria
{
	public class DailyStageEvent : BaseSceneUI
	{
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public UnityEngine.Collider mBtnCol;
		public GameObject mOpenDesc;
		public UILabel mDesc;
		public UILabel mDesc2;
		public UILabel mEnterTimeTitleLabel;
		public UILabel mEnterTimeLabel;
		public UILabel mStageLabel;

		public GameObject mEffect;
		public Transform mEffectTrans;

		private GameObject mEffectObject;

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mDesc.text = StringTable.Get("$$TrainnigEnterDesc");
			mDesc2.text = StringTable.Get("$$TrainnigEnterDesc2");
			mEnterTimeTitleLabel.text = StringTable.Get("$$EnterTime") + ":";
			mEnterTimeLabel.text = "9:00 ~ 11:30, 12:00 ~ 17:30, 18:00 ~ 8:30";
			mStageLabel.text = StringTable.Get("$$Exploration");
			mBtnLabel.text = StringTable.Get("$$PastEnter");
		}

		protected override void OnShow(object _param)
        {
			SetEable();
		}

		public override void Hide()
		{
			if (null != mEffectObject)
				GameObject.Destroy(mEffectObject);

			mEffectObject = null;

			base.Hide();
		}

		void OnEnable()
		{
			StartCoroutine("onTimer");
		}

		void OnDisable()
		{
			StopCoroutine("onTimer");
		}

		/// <summary>
		/// Yields before the first check, so the first refresh comes one frame after enabling;
		/// OnShow covers the immediate one.
		/// </summary>
		IEnumerator onTimer()
		{
			while (true)
			{
				yield return null;
                SetEable();
            }
		}

		public void SetEable()
		{
			bool IsEnable = false;
			int enter = LobbyClock.StageEnter();
			if(enter > 0)
				IsEnable = true;

            SetEable(IsEnable);
		}

		void SetEable(bool _IsEnable)
		{
			mBtnCol.enabled = _IsEnable;
			mOpenDesc.SetActive(_IsEnable);
            if (_IsEnable)
			{
				mBtnSrptie.color = Color.white;
				mBtnLabel.color = Color.white;

				// A non-null mEffectObject keeps the per-frame calls from spawning duplicates.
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
