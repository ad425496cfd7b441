/*
 * Crystal use and buy reward events. CrystalEventInfo holds an event's id, version, times and
 * reward tiers, CrystalEventReward holds one tier, and CrystalEvent is the panel listing those
 * tiers as CrystalEventSlot rows. Show(type) must pick the info object from the gamer data before
 * the base Show runs OnShow, which records the type, sets IsShow and builds the panel. SetPanel
 * reuses slots, adds or hides them to match the reward count, then starts a countdown against
 * mEventTimeInfo.mEndTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using static Fensanix.ANewGDR;
using Torvaria.Net.Request.Daily;
using Torvaria.Net.Request.Event;

namespace Torvaria
{
	public class CrystalEventInfo
	{
		public int mVersion;
		public int mEventId;
		public DateTime mEndTime;
		public DateTime mBeginTime;
		public List<CrystalEventReward> mEventRewards = new List<CrystalEventReward>();

		public EventTimeInfo mEventTimeInfo;

		public CrystalEventInfo()
		{
			mEventTimeInfo = new EventTimeInfo();
		}

		/// <summary>
		/// Expects four '-' separated parts, year, month, day and a last part of hour, minute and
		/// second separated by ':'. Fewer parts or non-numeric text make the indexing or int.Parse
		/// throw.
		/// </summary>
		public void SetEndTime(string _Time)
		{
			var dt1 = _Time.Split('-');

			var dt2 = dt1[3].Split(':');

			mEndTime = new DateTime(int.Parse(dt1[0]), int.Parse(dt1[1]), int.Parse(dt1[2]), int.Parse(dt2[0]), int.Parse(dt2[1]), int.Parse(dt2[2]));
		}

		public void SetBeginTime(string _Time)
		{
			var dt1 = _Time.Split('-');

			var dt2 = dt1[3].Split(':');

			mBeginTime = new DateTime(int.Parse(dt1[0]), int.Parse(dt1[1]), int.Parse(dt1[2]), int.Parse(dt2[0]), int.Parse(dt2[1]), int.Parse(dt2[2]));
		}

		/// <summary>
		/// Returns the seconds from the given time to mEndTime, truncated toward zero and negative
		/// once the end has passed; for example, 90.7 seconds left gives 90.
		/// </summary>
		public int RemainTime(DateTime _NowTime)
		{
			var span = mEndTime.Subtract(_NowTime);
			var time = (int)span.TotalSeconds;
			return time;
		}

		/// <summary>
		/// Returns the end moment converted from the integer end time in mEventTimeInfo, not a
		/// duration; the title uses its month and day.
		/// </summary>
		public DateTime RemainTime()
		{
			var endTime = GamerData.GetDateTime(mEventTimeInfo.mEndTime);

			return endTime;
		}

		public int RemainBeginTime(DateTime _NowTime)
		{
			var span = mBeginTime.Subtract(_NowTime);
			var time = (int)span.TotalSeconds;
			return time;
		}

		/// <summary>
		/// Both bounds are exclusive, so a time exactly equal to the begin or end value counts as
		/// closed.
		/// </summary>
		public bool IsOpen(int _NowTime)
		{
			return _NowTime > mEventTimeInfo.mBeginTime && _NowTime < mEventTimeInfo.mEndTime;
		}
	}
	public class CrystalEventReward
	{
		// ### 아이디
		public int mId;

		// ### 정해진 보석 값
		public int mValue;

		// ### 보상 골드
		public int mGold;

		// ### 보상 아이템<아이디, 개수>
		public Dictionary<int, int> mItems = new Dictionary<int, int>();
	}

	public class CrystalEvent : BaseSceneUI
	{
		public enum CrystalEventType
		{
			Use = 0,
			Buy = 1,
		}

		// ### 보상 변수
		public UIGrid mRewardGrid;
		public UIScrollView mRewardScrollView;
		public GameObject mRewardObj;
		List<CrystalEventSlot> mSlots = new List<CrystalEventSlot>();

		// ### 이벤트 정보 변수
		public UILabel mTitle;
		public UILabel mRemaindTime;

		// ### 데이터 변수
		CrystalEventInfo mInfo;

		// ### 사용, 구매 타입
		CrystalEventType mType;

		// ### 출력 여부
		bool IsShow = false;

		void AddRewardSlot(CrystalEventReward _Reward,int _Value, CrystalEventType _Type)
		{
			var reward = Fensanix.Util.InstantiatePrefab(mRewardObj, mRewardGrid.transform);

			reward.GetComponent<CrystalEventSlot>().Init(mInfo, _Reward, _Value, _Type);
			reward.SetActive(true);

			mSlots.Add(reward.GetComponent<CrystalEventSlot>());
		}

		public void Show(CrystalEventType _Type)
		{
			// ### 타입에 따라 이벤트 정보를 다르게 설정해 줌.
			if(_Type == CrystalEventType.Use)
				mInfo = References._GamerData.mEventInfo.mCrystalUseEventInfo;
			else
				mInfo = References._GamerData.mEventInfo.mCrystalBuyEventInfo;

			// ### 패널 보여주기.
			IsShow = false;
			// The cast to object selects the other Show overload instead of calling this one
			// again; OnShow then casts the parameter back to the type.
			Show((object)_Type);
		}

		protected override void OnShow(object _param)
		{
			var type = (CrystalEventType)_param;
			mType = type;
			IsShow = true;

			SetPanel();
			mRewardScrollView.ResetPosition();
		}

		public void SetPanel()
		{
			// ### 화면 출력 중이 아니라면 종료. (시간 확인이 계속 Coroutine으로 돌기 때문.)
			if (!IsShow)
				return;

			int _value = 0;

			// ### 타입에 맞게 제목 설정.
			if (mType == CrystalEventType.Use)
			{
				mTitle.text = "[FFC843]" + SetDateTime(mInfo.RemainTime()) + " [FFFFFF]" + StringTable.Get("CrsystalUseEventTitle");
				_value = References._GamerData.mCrystal.mUseCount;
			}
			else
			{
				mTitle.text = "[FFC843]" + SetDateTime(mInfo.RemainTime()) + " [FFFFFF]" + StringTable.Get("CrsystalBuyEventTitle");
				_value = References._GamerData.mCrystal.mBuyCount;
			}

			int index = 0;
			for(int i = 0; i < mSlots.Count; i++)
			{
				mSlots[i].gameObject.SetActive(true);
			}

			// ### 보상 타입에 맞게 보상 슬롯 설정.
			foreach (var reward in mInfo.mEventRewards)
			{
				// A slot is created only when the index has run past the existing slots; with 3
				// slots and 5 rewards, indices 3 and 4 add new ones.
				if (index + 1 > mSlots.Count)
					AddRewardSlot(reward, _value, mType);
				else
					mSlots[index].Init(mInfo, reward, _value, mType);

				index++;
			}

			// Slots left over from a longer earlier list stay in mSlots but are hidden; for
			// example, 5 slots and 2 rewards hide slots 2 to 4.
			for (int i = index; i < mSlots.Count; i++)
			{
				mSlots[i].gameObject.SetActive(false);
			}

			// ### 보상 슬롯 개수 조절.
			mRewardGrid.Reposition();

			// ### 이벤트 종료 시간 설정.
			int RemainTime = mInfo.mEventTimeInfo.mEndTime - (int)References._GamerData.nowTime;
			RefreshRemainTime(RemainTime);

			StartCoroutine(RefreshReminTime());
		}

		public string SetDateTime(DateTime _Time)
		{
			// Month and day are zero-padded to two digits; for example, month 3 and day 7 give
			// "03" and "07" around the localized words.
			var TimeString = _Time.Month.ToString("00") + " " + StringTable.Get("Month") + " " + _Time.Day.ToString("00") + StringTable.Get("Day");

			return TimeString;
		}

		System.Collections.IEnumerator RefreshReminTime()
		{
			while(true)
			{
				yield return new WaitForSeconds(1.0f);
				int RemainTime = mInfo.mEventTimeInfo.mEndTime - (int)References._GamerData.nowTime;
				RefreshRemainTime(RemainTime);
			}
		}

		void RefreshRemainTime(int _RemainTime)
		{
			if (_RemainTime <= 0)
			{
				mRemaindTime.text = StringTable.Get("$$EventEnd");
			}
			else
			{
				mRemaindTime.text = "(" + StringTable.Get("$$RemainTime") + " : " + References.GetTime(_RemainTime) + ")";
			}
		}

		// ### 슬롯들 정리해 줌.
		public void Clear()
		{
			// Destroys every child of the grid, then empties the slot list so the next SetPanel
			// creates fresh slots.
			foreach (var child in mRewardGrid.transform)
			{
				Destroy(((Transform)child).gameObject);
			}

			mSlots.Clear();
		}

		public override void Hide()
		{
			StopCoroutine(RefreshReminTime());
			// ### 패널을 출력하지 않음.
			IsShow = false;
			base.Hide();
		}
	}
}
