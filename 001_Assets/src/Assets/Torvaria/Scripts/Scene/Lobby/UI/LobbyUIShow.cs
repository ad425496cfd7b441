/*
 * Holds references, assigned in the Unity inspector, for the lobby's player summary, notification
 * markers, experience bar and gold display. It declares only fields and no methods.
 */
using UnityEngine;

namespace Torvaria
{
    public class LobbyUIShow : MonoBehaviour
    {
        public TopMenuGoldUI mTopMenuGoldUI;

        /// <summary>
        /// [System.Serializable] lets Unity serialize this nested class, so its fields appear and
        /// can be assigned under mPlayerInfo in the inspector.
        /// </summary>
        [System.Serializable]
        public class PlayerInfo
        {
            public UISprite icon;
            public UILabel nick;
            public UILabel ticket;
            public UILabel ticketMax;
            public UILabel gold;
            public UILabel cash;
            public UILabel fp;
            public UILabel teamLevel;
            public UILabel mExp;
        }


        /// <summary>
        /// Pairs notification marker objects with boolean flags; mNotifyRight and mNotifyLeft have
        /// no matching flag.
        /// </summary>
        [System.Serializable]
        public class LobbyNotifyUI
        {
            public GameObject mNotifyMail;
            public GameObject mNotifyFriend;
            public GameObject mNotifyServent;
            public GameObject mNotifyReward;
            public GameObject mNotifyShop;
			public GameObject mNotifyRight;
			public GameObject mNotifyLeft;

            public bool IsNotifyMail;
            public bool IsNotifyFriend;
            public bool IsNotifyServnat;
            public bool IsNotifyReward;
            public bool IsNotifyShop;
        }

        public LobbyNotifyUI mLobbyNotifyUI;
        public PlayerInfo mPlayerInfo;
        public UIProgressBar mExp;

    }
}
