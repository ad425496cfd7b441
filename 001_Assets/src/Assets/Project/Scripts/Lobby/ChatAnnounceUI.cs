/*
 * Scrolls queued announcements right to left across a banner. Update starts a run whenever the
 * shared announce list has entries and nothing is showing, then moves the text left at mMoveSpeed
 * per second. At the end point, LastMove resets the text and takes the next entry or hides the
 * banner. The banner is hidden and skipped in the None and Launcher scenes.
 */
using UnityEngine;

namespace Torvaria
{
    public class ChatAnnounceUI : MonoBehaviour
    {
        public UILabel mAnnounceText;
        public TweenPosition mPosTween;
        public GameObject mAnnounce;

        /// <summary>
        /// IsShow blocks a restart while a run is active; Hide clears it.
        /// </summary>
        bool IsShow = false;
        bool IsMove = false;

        int MoveX = 0;
        float mMoveSpeed = 200f;

        Vector3 InitPos = new Vector3(370, -6, 0);


        public void ShowAnnounce()
        {
            if (IsShow)
            {
                return;
            }

            if (References._GamerData.mAnnounceList.Count <= 0)
            {
                return;
            }

            // An empty head entry is passed to GetAnnounce without being shown, and showing waits
            // for a later frame.
            if (string.IsNullOrEmpty(References._GamerData.mAnnounceList[0]))
            {
                References._GamerData.GetAnnounce();
                return;
            }

            mAnnounce.SetActive(true);
            mAnnounceText.transform.localPosition = InitPos;
            IsShow = true;
            mAnnounceText.text = References._GamerData.GetAnnounce();
            mAnnounceText.UpdateNGUIText();

            // The stop point lies the text's width beyond x = -361; a 200-wide text stops at -561,
            // about 4.65 seconds after leaving 370 at 200 per second.
            MoveX = (int)(-361 - mAnnounceText.width);
            IsMove = true;
        }

        void Update()
        {
            if (References.Inst.sceneMgr.CurLevel.sceneName == SceneManager.SceneName.None ||
                References.Inst.sceneMgr.CurLevel.sceneName == SceneManager.SceneName.Launcher)
            {
                if (mAnnounce.activeSelf)
                {
                    mAnnounce.SetActive(false);
                }
                return;
            }

            if (References._GamerData.mAnnounceList.Count > 0 && !IsShow)
            {
                ShowAnnounce();
            }

            if (IsMove)
            {
                Vector3 pos = mAnnounceText.transform.localPosition;
                pos.x -= Time.deltaTime * mMoveSpeed;
                mAnnounceText.transform.localPosition = pos;
                if (pos.x <= MoveX)
                {
                    LastMove();
                }
            }
        }

        public void LastMove()
        {
            mAnnounceText.transform.localPosition = InitPos;

            if (References._GamerData.mAnnounceList.Count <= 0)
            {
                Hide();
                return;
            }
            // An empty head entry ends the run here instead of being shown.
            if (string.IsNullOrEmpty(References._GamerData.mAnnounceList[0]))
            {
                References._GamerData.GetAnnounce();
                Hide();
                return;
            }
            mAnnounceText.text = References._GamerData.GetAnnounce();
            mAnnounceText.UpdateNGUIText();

            MoveX = (int)(-361 - mAnnounceText.width);
            IsMove = true;
        }
        public void Hide()
        {
            IsShow = false;
            IsMove = false;
            mAnnounce.SetActive(false);
        }
    }
}
