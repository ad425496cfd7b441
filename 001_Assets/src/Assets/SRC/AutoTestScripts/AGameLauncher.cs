/*
 * Abstract base for launchers that start the game with a chosen character and stage. Serialized
 * CharacterData entries map a character table ID to per-stage setup: level, extra active and
 * passive skills, and creature IDs with their levels. characterTableID and stageID select one
 * entry, and subclasses read it through GetStageInfo when they implement Launch.
 */
using UnityEngine;

namespace Test
{
    /// <summary>
    /// 이 게임 내부를 직접 돌릴 때 쓰는 런쳐들
    /// </summary>
    public abstract class AGameLauncher : MonoBehaviour
    {
        /// <summary>
        /// 캐릭터들의
        /// </summary>
        [System.Serializable]
        public class CharacterData
        {
            [System.Serializable]
            public class StageInfo
            {
                public int stage;
                public int lv;

                public int[] addActiveSkills;
                public int[] addPassiveSkills;
                public int[] creatureIDs;
                public int[] creatureLVs;
            }

            public int tableID;
            public StageInfo[] stageInfos;
        }

        public CharacterData[] characterDatas;
        /// <summary>
        /// 어떻 캐릭터 > 몇 스테이지에서 시작할 지
        /// </summary>
        public int characterTableID;
        /// <summary>
        /// 실행시 몇 스테이지에서 시작할 지
        /// </summary>
        public int stageID = 1;
        public int forceLV = 0;

        /// <summary>
        /// Walks characterDatas in order and, for every entry whose tableID matches, its
        /// stageInfos, returning the first stage equal to stageID. If two entries share tableID 3
        /// and only the second has stage 2, the second one's StageInfo is returned.
        /// </summary>
        protected CharacterData.StageInfo GetStageInfo()
        {
            foreach (CharacterData data in characterDatas)
            {
                if (data.tableID != characterTableID)
                {
                    continue;
                }

                foreach (CharacterData.StageInfo info in data.stageInfos)
                {
                    if (info.stage != stageID)
                    {
                        continue;
                    }

                    return info;
                }
            }
            // Reached only when no entry with characterTableID holds a stage equal to stageID; the
            // exception carries no message.
            throw new System.Exception();
        }

        public abstract void Launch();
    }
}
