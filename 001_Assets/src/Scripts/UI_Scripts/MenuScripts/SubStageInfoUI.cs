/*
 * Places a sub-stage marker at a local position, labels it from the stage table and shows it. A
 * click stores the stage id in GamerData with the sub-stage flag set, then opens the world panel's
 * stage info as a general stage.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	//월드맵 길 위에 뜨는 서브 스테이지 (전투/휴식).. 마지막 스테이지 옆 자리에 이름을 띄우고 누르면 스테이지 정보창을 연다.
	public class SubStageInfoUI : MonoBehaviour
	{
		public UILabel mName;
		public UILabel mBtnLabel;

		private int mStageId;

		public int StageId { get { return mStageId; } }

		public void Init(int _StageId, Vector3 _LocalPos)
		{
			mStageId = _StageId;
			transform.localPosition = _LocalPos;

			Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetStageTableData(_StageId);
			if (mName != null && td != null)
			{
				mName.text = StringTable.GetStageText(_StageId, StageTableKey.statge_name_str, td);
			}
			if (mBtnLabel != null)
			{
				mBtnLabel.text = StringTable.Get("$$EnterNoSpace");
			}

			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnClick()
		{
			// Ids of 0 or less, i.e. a marker that was never initialized, ignore clicks.
			if (mStageId <= 0)
			{
				return;
			}

			ReferencesSound.Inst.Play(GUIACType.snd_button_press);
			References._GamerData.selectStageID = mStageId;
			// StageSlot.Click sets this flag to false, so it tells the two ways of entering a
			// stage apart.
			References._GamerData.IsSubStage = true;
			LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.Show(mStageId, StageSelectUI.StageType.General);
		}
	}
}
