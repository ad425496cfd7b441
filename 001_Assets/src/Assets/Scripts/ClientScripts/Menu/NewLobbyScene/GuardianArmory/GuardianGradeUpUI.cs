/*
 * Result popup shown after a guardian's promotion. Show opens the window and can disable a
 * collider for delayEnableCol seconds. It then fills the portrait, rarity colour, star effect and
 * the power value passed in. After 1.5 seconds a coroutine plays a sound, spawns an effect at the
 * power label and reveals the guardian's current power. Hide destroys the spawned effect and star
 * grid and closes the window.
 */
using UnityEngine;
using System.Collections;

using Torvaria.Net;

using AData = Fensanix.ANewGDR.AData;

namespace Torvaria
{
	/// <summary>
	/// 용사 승급 결과를 보여주는 창(Result)
	/// </summary>	
	public class GuardianGradeUpUI : MonoBehaviour 
	{
		public GameObject	window;
		public UISprite 	mCharSprite;
		public UISprite 	mRareCover;
		public UILabel 		mPower;

		public GameObject	nextPowerRoot;
		public UILabel		nextPower;

		/// <summary>
		/// delayTargetCol stays disabled from Show until delayEnableCol seconds have passed; when
		/// it is null, no delay is applied.
		/// </summary>
		public float 		delayEnableCol		= 0;
		public Collider 	delayTargetCol		= null;

		public Transform stars;

		public UILabel mPowerLabel;
		
		public AudioClip 	mLevelUpAudio;
		public GameObject	mEffect;
		public GameObject	mPowerTrans;
		
		private GameObject		mEffectStarGrid;
		private GameObject		mEffectObj;

		private void Start()
		{
			SetLabel();
		}

		public void Show(Servant _Guaridan, int _PerPower)
		{
			window.SetActive(true);
			nextPowerRoot.SetActive(false);

			
			if(delayTargetCol != null){
				delayTargetCol.enabled = false;
				Fensanix.MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(
					delayEnableCol,
					new Fensanix.Util.BaseDelegateParams(delegate(object[] _params) {
						delayTargetCol.enabled = true;
					}),
					null
				);
			}

			SetGuardian(_Guaridan, _PerPower);
		}
		
		private void SetPanel(Servant _Guaridan, int _PerPower, int _RarityId)
		{
		}

		private void SetGuardian(Servant _Guaridan, int _PerPower)
		{
			AData guardianTableData = _Guaridan.GetCharacterTableData();
			mCharSprite.spriteName = guardianTableData.GetValue(CharacterTableKey.character_icon);
			// mPower shows the caller's value; GetPower's value appears later in nextPower, after
			// the delay.
			mPower.text = _PerPower.ToString();

			AData servantRarityTableData = GameDataRepository.Inst.GetServantRarityTableData(_Guaridan.rarityId);
			int typeint = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_type);
			
			Color col = ServantTable.GetRarityColor((ServantTable.RarityType)typeint);
			mRareCover.color = col;

			// The star grid object is created here and owned by this window; DeleteEffectStar
			// destroys it on Hide.
			mEffectStarGrid = LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mEffectUI.
			CreateStartEffect(_Guaridan, stars, mRareCover.transform);
			
			StartCoroutine(DelayUpLabel(_Guaridan.GetPower(), 1.5f));
		}

		private void SetLabel()
		{
			mPowerLabel.text			= StringTable.Get("$$GuardianPower");
		}

		IEnumerator DelayUpLabel(int _Power, float _Time)
		{
			yield return new WaitForSeconds(_Time);
			
			NGUITools.PlaySound(mLevelUpAudio);

			mEffectObj = Instantiate(mEffect, mPowerTrans.transform.position, new Quaternion())as GameObject;
			// Moves the spawned effect and all its children to the TransparentFX layer.
			References.ChangeLayersRecursively(mEffectObj.transform, "TransparentFX");

			nextPower.text = _Power.ToString();
			nextPowerRoot.SetActive(true);
		}

		

		// Yes버튼 Click
		public void UIClose()
		{
			Hide ();
		}

		public void Hide()
		{
			// The effect exists only once the delayed coroutine has run, so Hide checks for null
			// first.
			if(mEffectObj != null)
				Destroy(mEffectObj);
            DeleteEffectStar();
			
			StopCoroutine("DelayUpLabel");
			window.SetActive(false);
		}
		
		private void DeleteEffectStar()
		{
			if(mEffectStarGrid != null)
			{
				Destroy(mEffectStarGrid);
				mEffectStarGrid = null;
			}
		}
	}
}
