/*
 * Shows the login entry panel, which after a short delay either shows the stored account ID or
 * opens the guest login panel. Show chooses the path by checking for saved server data, a password
 * on the guest panel and the gamer ID. Both paths wait mDelay seconds in a coroutine before
 * anything becomes visible. Hide closes this object and the guest panel together.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
    public class LoginSetUI : MonoBehaviour
    {
        public LoginGuestUI mLoginGuestUI;

        public GameObject mIDView;
        public GameObject mLoignView;

        public UISprite mIDBack;
        public UILabel mID;

        public UILabel mLoginLabel;

        /// <summary>
        /// Seconds to wait before either the ID view or the login panel appears.
        /// </summary>
        public float mDelay = 0.7f;

        void Start()
        {
        }

        public void Show()
        {
            gameObject.SetActive(true);

            mIDView.SetActive(false);
            mLoignView.SetActive(false);

            mLoginLabel.text = StringTable.Get("$$OtherPlayer");

            // With no saved server data, or with no stored password or ID, there is nothing to
            // show, so the guest login panel opens instead.
            if (References.ServerDataExists() == true)
            {
                if (string.IsNullOrEmpty(mLoginGuestUI.passWard) ||
                    string.IsNullOrEmpty(References._GamerData.Id))
                {
                    StartCoroutine(ShowLogin());
                    return;
                }

                // The byte count equals the character count only when every character encodes to a
                // single byte. For example, "abc" gives 3 bytes for 3 characters. Wider characters
                // get more letter spacing.
                int byteCount = System.Text.Encoding.Default.GetBytes(References._GamerData.Id).Length;

                if (byteCount == References._GamerData.Id.Length)
                {
                    mID.spacingX = 2;
                }
                else
                {
                    mID.spacingX = 5;
                }

                mID.text = References._GamerData.Id;

                // The backing sprite grows by 35 units per ID character on top of the label width.
                // For example, a label 100 wide with a 4-character ID gives a width of 240.
                mIDBack.width = mID.width + (References._GamerData.Id.Length * 35);


                StartCoroutine(Show(mIDView));
            }
            else
            {
                StartCoroutine(ShowLogin());
            }
        }

        IEnumerator Show(GameObject _View)
        {
            yield return new WaitForSeconds(mDelay);

            _View.SetActive(true);
        }

        IEnumerator ShowLogin()
        {
            yield return new WaitForSeconds(mDelay);

            ShowLoginUI();
        }

        public void ShowLoginUI()
        {
            mLoginGuestUI.Show(false);
        }

        public void ShowReLoginUI()
        {
            mLoginGuestUI.Show(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            mLoginGuestUI.Hide();
        }
    }
}
