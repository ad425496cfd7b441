/*
 * Steps a tutorial through a sequence of objects, showing one at a time: first the mFristSetObject
 * entries, then the mTutorialObjects entries. mCount is the shared cursor, and every call advances
 * it. SetLastActive walks only mTutorialObjects and sets IsLast, which changes how
 * SetTouchInActive turns mCount into an index.
 */
using UnityEngine;
using Torvaria;
using Fensanix;

namespace Torvaria
{
	public class TutorialObject : MonoBehaviour {

		public GameObject[] mTutorialObjects = null; //튜토리얼이 된 후에 켜질 오브젝트들
		public GameObject[] mFristSetObject; //튜토리얼이 되기 전에 켜질 오브젝트들
		public GameObject mNextObject;
		private int mCount = 0;
		private bool IsLast = false; // 가장 마지막에서 Touch 유무를 나타낸다.

		void Start () {

		}

		/// <returns>오브젝트가 배열의 끝까지 이르렀는지를 나타낸다.</returns>
		public bool SetActive()
		{
			int mLast = mFristSetObject.Length + mTutorialObjects.Length;
			if(mCount < mFristSetObject.Length)
			{
				for(int i = 0; i < mFristSetObject.Length; ++i)
				{
					if(i == mCount)
					{
						mFristSetObject[i].SetActive(true);
					}
					else
					{
						mFristSetObject[i].SetActive(false);
					}
				}
			}
			else
			{
				for(int i = 0; i < mTutorialObjects.Length; ++i)
				{
					if(i == mCount - mFristSetObject.Length)
					{
						mTutorialObjects[i].SetActive(true);
					}
					else
					{
						mTutorialObjects[i].SetActive(false);
					}
				}
				
				for(int i = 0; i < mFristSetObject.Length; ++i)
				{
					mFristSetObject[i].SetActive(false);
				}
			}
			
			mCount++;
			// True only one call past the last object. With one first object and two tutorial
			// objects, the fourth call matches none, hides all of them and returns true.
			if(mLast < mCount)
			{
				return true;
			}
			
			return false;
			
		}

		/// <returns>오브젝트가 배열의 끝까지 이르렀는지를 나타낸다.</returns>
		public bool SetLastActive()
		{
			int mLast = mTutorialObjects.Length;
			//튜토리얼 오브젝트만 배열만큼
			IsLast = true;

			for (int i = 0; i < mLast; ++i) 
			{
				if(i == mCount)
				{
					mTutorialObjects[i].SetActive(true);
				}
				else 
				{
					mTutorialObjects[i].SetActive(false);
				}
			}
		
			mCount++;
			if(mLast < mCount)
			{
				return true;
			}
			
			return false;

		}

		public void SetTouchInActive(int _Num)
		{
			if(!IsLast)
			{
				if(mFristSetObject.Length <= 0)
				{
					// mCount already points past the object just shown, so an _Num of -1 hides
					// that object.
					mTutorialObjects[mCount + _Num].SetActive(false);
				}
				else
				{
					mTutorialObjects[mCount - mFristSetObject.Length + _Num].SetActive(false);
				}
			}
			else 
			{
				mTutorialObjects[mCount + _Num].SetActive(false);
			}
		}
	}
}
