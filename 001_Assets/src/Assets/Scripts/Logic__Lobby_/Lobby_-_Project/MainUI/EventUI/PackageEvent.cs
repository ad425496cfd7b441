/*
 * Package purchase event panel. Show receives an event id, looks it up in mPackageEventInfo,
 * clears its new flag and builds either several buy buttons or a single one from the sub-package
 * list. A button's image depends on whether that sub-package is already bought. Each button sends
 * a click carrying its sub id to OnClickBuy, which stores the id in mId. OnRequestPackageBuy then
 * uses mId and mGoogleKeys to send the purchase request. A successful response applies the rewards
 * and calls Show again to redraw the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
	public class PackageEvent : BaseSceneUI
	{
		public WebTexture mPackageTextrue;
		public WebTexture[] mPackageBtnTextrues;
		public WebTexture mOnePackageBtnTextrue;
		
		public GameObject[] mBtns;
		
		/// <summary>
		/// Maps sub-package id to its Google key. It is rebuilt on every show, so it only holds the
		/// current event's subs.
		/// </summary>
		Dictionary<int, string> mGoogleKeys;
		int mId;
		string mGoogleKey;
		EventPackageInfo mInfo;
		
		protected override void OnShow (object _param)
		{
			// The parameter must be a boxed int, or the cast throws.
			int _id = (int)_param;
			
			// 상품리스트에서 찾기.
			mInfo = References._GamerData.mPackageEventInfo.mEvents[_id];
			
			// New 표시 끄기.
			if(References._GamerData.mNewData.IsPackageEvents.ContainsKey(_id))
			{
				References._GamerData.mNewData.IsPackageEvents[_id] = false;
			}
			else
			{
				References._GamerData.mNewData.IsPackageEvents.Add(_id, false);
			}
			
			mGoogleKeys = new Dictionary<int, string>();
			
			// 이미지세팅
			mPackageTextrue.SetPathPackage("PackageEvent", mInfo.mId);
			References._GamerData.mNewData.mPackageEventId = mInfo.mId;
			
			// 상품 버튼 표시
			if(mInfo.mEventPacakgSubInfos.Count >= Define.Value.PacakgeEventCount)
			{
				mOnePackageBtnTextrue.gameObject.SetActive(false);
				
				for(int i = 0; i < mInfo.mEventPacakgSubInfos.Count; ++i)
				{
					if(Define.Value.PacakgeEventCount <= i)
						break;
					
					int _subId = mInfo.mEventPacakgSubInfos[i].mId;
					mPackageBtnTextrues[i].gameObject.SetActive(true);
					// Add throws if two subs share an id.
					mGoogleKeys.Add(_subId, mInfo.mEventPacakgSubInfos[i].mGoogleKey);
					mPackageBtnTextrues[i].SetPathPackage("PackageEvent", mInfo.mId);
					
					var clickEvent = mPackageBtnTextrues[i].gameObject.GetComponent<UIClickEvent>();
					
					// 구매했는지 검색
					if(References._GamerData.IsGetEventReward(References._GamerData.mPackgeEvents, mInfo.mId, _subId))
					{
						// Image index 0 is the main banner, i + 1 is button i unbought, and 4 is
						// the bought image. For example, button 0 uses index 1 until bought.
						mPackageBtnTextrues[i].url = mInfo.mImageUrls[4];
					}
					else
					{
						mPackageBtnTextrues[i].url = mInfo.mImageUrls[i + 1];
					}
					
					// The key joins the OnClickBuy name and the sub id with a comma. An existing
					// UIClickEvent is reused; otherwise one is added.
					var key = "OnClickBuy," + _subId.ToString();
					if(clickEvent == null)
					{
						UIClickEvent.AddSendMsgEvent(true, gameObject, mPackageBtnTextrues[i].gameObject, key);
					}
					else
					{
						clickEvent.SetSendMsgEvent(true, gameObject, key);
					}
					mPackageBtnTextrues[i].SetTexture();
				}
			}
			else
			{
				for(int i = 0; i < mPackageBtnTextrues.Length; ++i)
				{
					mPackageBtnTextrues[i].gameObject.SetActive(false);
				}
				
				int _subId = mInfo.mEventPacakgSubInfos[0].mId;
				mOnePackageBtnTextrue.gameObject.SetActive(true);
				mGoogleKeys.Add(_subId, mInfo.mEventPacakgSubInfos[0].mGoogleKey);
				mOnePackageBtnTextrue.SetPathPackage("PackageEvent", mInfo.mId);
				var clickEvent = mOnePackageBtnTextrue.gameObject.GetComponent<UIClickEvent>();
				
				// 구매했는지 검색
				if(References._GamerData.IsGetEventReward(References._GamerData.mPackgeEvents, mInfo.mId, _subId))
				{
					// In single-button mode, index 1 is the unbought image and index 2 the bought
					// one.
					mOnePackageBtnTextrue.url = mInfo.mImageUrls[2];
				}
				else
				{
					mOnePackageBtnTextrue.url = mInfo.mImageUrls[1];
				}
				
				var key = "OnClickBuy," + _subId.ToString();
				if(clickEvent == null)
				{
					UIClickEvent.AddSendMsgEvent(true, gameObject, mOnePackageBtnTextrue.gameObject, key);
				}
				else
				{
					clickEvent.SetSendMsgEvent(true, gameObject, key);
				}
				mOnePackageBtnTextrue.SetTexture();
			}
			
			mPackageTextrue.url = mInfo.mImageUrls[0];
			mPackageTextrue.SetTexture();
		}
		
		public override void Hide ()
		{	
			base.Hide ();
		}
		
		/// <summary>
		/// Stores mId first; OnRequestPackageBuy reads it later. The purchase stops when one second
		/// or less remains, or when this sub is already bought.
		/// </summary>
		public void OnClickBuy(int _Id)
		{
			mId = _Id;

			// 시간이 남았는지 확인.
			int _remainTime = mInfo.mNoticeInfo.RemainTime(References._GamerData.GetDateTime());
			
			if(_remainTime <= 1)
				return;
			
			var _packageId = mInfo.mId;
			if(References._GamerData.IsGetEventReward(References._GamerData.mPackgeEvents, _packageId, mId))
			{
				return;
			}

			References.Inst.sysMsgUI.SetFuncYes	(new Util.BaseDelegateParams	(OnOKPurchase), null);
			References.Inst.sysMsgUI.Show(StringTable.Get("PurchaseConfirmation"), false);
		}

		void OnOKPurchase(object _params)
		{
			// Confirming shows a fixed message whose callback, CantBuy, only logs.
			References.Inst.sysMsgUI.Show("상품 구매가 불가능 합니다.\n자세한 내용은 공식커뮤니티를 확인해주세요.", new Util.BaseDelegateParams	(CantBuy), null);
		}

		public void CantBuy (params object[] _params)
		{
			Debug.Log("구매불가");
		}
		
		public void OnRequestPackageBuy(string _Key)
		{
			// 시간이 남았는지 확인.
			int _remainTime = mInfo.mNoticeInfo.RemainTime(References._GamerData.GetDateTime());
			
			if(_remainTime <= 1)
				return;
			
			// 구글 아이디
			var _receipt = string.Empty;
			_receipt = _Key;
			
			
			// REQ 데이터
			int _version = References._GamerData.mPackageEventInfo.mVersion;
			int _eventGroupId = mInfo.mId;
			int _goldPrice = 0;
			// Throws KeyNotFoundException if mId was not registered by the latest Show.
			string _Product = mGoogleKeys[mId];
			
			// Price in KRW: group 30007 sub 1 is 110000; other groups charge 33000, 55000 or
			// 110000 for subs 1 to 3. Any other sub stays 0.
			if(_eventGroupId == 30007)
			{
				switch(mId)
				{
				case 1:
					_goldPrice = 110000;
					break;
				}
			}
			else
			{
				switch(mId)
				{
				case 1:
					_goldPrice = 33000;
					break;
				case 2:
					_goldPrice = 55000;
					break;
				case 3:
					_goldPrice = 110000;
					break;
				}
			}
			
			Partytrack.sendPayment(_Product, 1, "KRW", _goldPrice);
			
			Igaw.Buy("Purcahse_" + _Product);

			var _google = Net.Response.PurchaseData<ServerDataScheme.PurchaseGoogle>(_receipt);
			// verifyPayment picks the request type; only the non-verify path sends buildType.
			if (!LoginLauncher.verifyPayment)
			{
				NetworkProcessor.Inst.Request(new Net.Request.Event.Package(_version, _eventGroupId, mId, _google, References._GamerData.buildType), OnResponsBuyPackage);
			}
			else
			{
				NetworkProcessor.Inst.Request(new Net.Request.Event.PackageGoogle(_version, _eventGroupId, mId, _google), OnResponsBuyPackage);
			}
		}
		
		void OnResponsBuyPackage(Msg.ResultRequestServer _msg)
		{
			// 실패 알림창 표시
			if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
				return;
			
			// 보상 저장
			// 보상 입력
			References._GamerData.Inven.AddItem(_msg);
			// 가챠
			References._GamerData.SetGachas(_msg);
			// 결제
			References._GamerData.SetPayment(_msg);
			//패키지 이벤트
			References._GamerData.SetPackageEvent(_msg);
			
			// VIP Gift 갱신 체크하여 New 업데이트
			References._GamerData.mVip.SetInfo(_msg, true);

			// 재화 표시.
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			
			// UI 갱신
			Show(mInfo.mId);
		}
	}
}
