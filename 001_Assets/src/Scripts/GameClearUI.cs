/*
 * Victory end screen built on ABaseGameEndUI; here IsValid always reports true and OnStart does
 * nothing. OnEnd resets the screen for its next showing by re-showing firstVictory, hiding result,
 * and destroying any spawned character object.
 */
using System.Collections;
using UnityEngine;

using Fensanix;
using static Fensanix.ABDR;
using Fensanix.Action;
//using Fensanix.Bundle;
//using Fensanix.Control;

namespace Torvaria
{
    public class GameClearUI : ABaseGameEndUI
    {
        public FCHelperEX signalOnEnable;
    
        public Transform startCharPos;
        public string[] charDirAnimations;
        public UILabel time;
        public UILabel gold;
        public UILabel level;
        public UISprite exp;
        public UISprite expBG;
        public GameObject[] stars;
        public GameObject[] rewardSeps;
        public GameObject rewardDirPrefab;
        public GameObject firstVictory;
        public GameObject result;
        
        public float delayCharDir = 1f;
        public float delayRewardDir = 1.5f;
        
        private TableData curStageTable;
        private GameObject character;
        private ArrayList rewardItems;
        
        protected override bool IsValid()
        {
            return true;
        }

        protected override void OnStart()
        {
        }
        
        protected override void OnEnd()
        {
            firstVictory.SetActive(true);
            result.SetActive(false);

            // character is set to null after Destroy, so a repeated OnEnd skips it instead of
            // touching a destroyed object.
            if (character != null)
            {
                character.SetActive(false);
                Destroy(character);
                character = null;
            }
        }
    }
}
