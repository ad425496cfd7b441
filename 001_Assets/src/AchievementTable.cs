/*
 * Holds gameplay helpers and table-access code that reads rows through GameDataRepository.Inst and
 * ANewGDR. RayCastAlpha polls a ray on a timer and fades every material under the first collider
 * it hits on a chosen layer. It keeps each material's original look in a Hashtable and puts that
 * look back on the next poll. TargetRotationCamera turns the yaw of References.Inst.ftc.pivot
 * toward a target, using the summed directions from the members returned by Summoner.GetParty. The
 * static table classes look up rows by ID and pick achievements, skills, open levels and costs
 * from them, reading player state from References._GamerData. The key classes and enums supply the
 * column names and integer codes those lookups compare against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensanix;

namespace Torvaria
{
    public class RayCastAlpha : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Bit mask built once in Start from layerName, so the ray only tests colliders on that
        /// single layer.
        /// </summary>
        private int layerMask;
        // 가까운 앞 목적지까지 레이
        private UnityEngine.RaycastHit hitInfo = new UnityEngine.RaycastHit();
        /// <summary>
        /// Read only in Start, so a change after Start has no effect on the mask while the loop
        /// keeps running.
        /// </summary>
        public string layerName = "test";   // 레이어
        /// <summary>
        /// Written into the alpha channel of _Color on each faded material.
        /// </summary>
        public float alphaValue = 0.5f;     // 적용시킬 알파값
        /// <summary>
        /// Read at every wait, so a change takes effect on the next tick.
        /// </summary>
        public float interval = 0.1f;       // 체크 주기
        /// <summary>
        /// If this is null or empty, Start skips the lookup and faded materials keep their own
        /// shader.
        /// </summary>
        public string shaderName = "Transparent/Diffuse";
        private UnityEngine.Shader shader;

        /// <summary>
        /// Renderers faded on the last hit. It is null until the first hit and again after a level
        /// load, and the next poll restores these before it casts again.
        /// </summary>
        private UnityEngine.Renderer[] renderers;

        /// <summary>
        /// Snapshot of the material state that fading changes. It is taken the first time a
        /// material is faded so the material can be restored exactly.
        /// </summary>
        private class MainTextureInfo
        {
            public readonly UnityEngine.Texture tex;
            public readonly UnityEngine.Shader shader;
            public readonly UnityEngine.Vector2 tiling;
            public readonly UnityEngine.Vector2 offset;
            public MainTextureInfo(UnityEngine.Texture _tex, UnityEngine.Shader _shader, UnityEngine.Vector2 _tiling, UnityEngine.Vector2 _offset)
            {
                tex = _tex;
                shader = _shader;
                tiling = _tiling;
                offset = _offset;
            }
        }
        /// <summary>
        /// Maps each material instance to its MainTextureInfo. An entry is added once per material
        /// and kept until OnLevelWasLoaded clears the table, so later fades reuse the first
        /// snapshot rather than recording a faded state.
        /// </summary>
        private System.Collections.Hashtable mainTextureInfo = new System.Collections.Hashtable();

        void Start()
        {
            // Shifting 1 left by the layer index gives a mask with a single bit set; for example,
            // layer 8 gives 256.
            layerMask = 1 << UnityEngine.LayerMask.NameToLayer(layerName);

            if (shaderName != null && shaderName != string.Empty)
            {
                // Shader.Find returns null for an unknown name, so the fade loop tests shader
                // before it assigns it.
                shader = UnityEngine.Shader.Find(shaderName);
            }

            // Stopping first keeps only one polling loop running on this component.
            StopAllCoroutines();
            StartCoroutine("CoroutineRayCastAlpha");


        }
        /// <summary>
        /// After a scene change the stored renderers and materials belong to the old scene. Both
        /// are dropped without being restored, and the loop starts again.
        /// </summary>
        void OnLevelWasLoaded(int _level)
        {
            renderers = null;
            mainTextureInfo.Clear();
            StopAllCoroutines();
            StartCoroutine("CoroutineRayCastAlpha");
        }
        /// <summary>
        /// Each tick waits interval seconds, restores the previous fade set, then casts again and
        /// fades whatever the ray hits now. An object that stays in front is restored and faded
        /// again within the same tick.
        /// </summary>
        System.Collections.IEnumerator CoroutineRayCastAlpha()
        {
            while (true)
            {
                yield return new UnityEngine.WaitForSeconds(interval);

                // Restoring before the new cast returns an object that has left the ray to its
                // cached look. renderers is not reset when the ray misses, so the last set is
                // restored again on every later tick until a new hit replaces it.
                if(renderers != null)
                {
                    // 투명화된 오브젝트 원상복귀
                    foreach (UnityEngine.Renderer renderer in renderers)
                    {
                        foreach (UnityEngine.Material m in renderer.materials)
                        {
                            // Materials without a snapshot were never faded by this component and
                            // are left alone.
                            if (mainTextureInfo.Contains(m))
                            {
                                MainTextureInfo mti = mainTextureInfo[m] as MainTextureInfo;

                                m.mainTexture = mti.tex;
                                m.shader = mti.shader;
                                m.mainTextureScale = mti.tiling;
                                m.mainTextureOffset = mti.offset;

                                // 색이 있는 머터리얼이면
                                if (m.HasProperty("_Color"))
                                {
                                    // Only materials that have a _Color property get their color
                                    // rewritten; r, g and b are kept and only alpha is replaced.
                                    m.color = new UnityEngine.Color(m.color.r, m.color.g, m.color.b, 255);
                                }
                            }
                        }
                    }
                }


                // 가까운 앞에 물체 체크하여 투명화
                if (UnityEngine.Physics.Raycast(transform.position - transform.forward * 5, transform.forward, out hitInfo, float.PositiveInfinity, layerMask))
                {
                    // The ray starts 5 units behind this object along its forward axis and has no
                    // length limit, so colliders slightly behind the object are caught too. Every
                    // renderer under the hit collider's transform is faded, including one on the
                    // collider's own object, not only the renderer that was hit.
                    renderers = hitInfo.collider.GetComponentsInChildren<UnityEngine.Renderer>();

                    foreach (UnityEngine.Renderer renderer in renderers)
                    {
                        foreach (UnityEngine.Material m in renderer.materials)
                        {
                            MainTextureInfo mti = null;

                            // The first time a material is seen, its texture, shader, tiling and
                            // offset are recorded; a material seen before reuses its stored
                            // snapshot.
                            if (!mainTextureInfo.Contains(m))
                            {
                                mainTextureInfo.Add(m, mti =
                                    new MainTextureInfo(m.mainTexture, m.shader, m.mainTextureScale, m.mainTextureOffset)
                                    );
                            }
                            else
                            {
                                mti = mainTextureInfo[m] as MainTextureInfo;
                            }

                            // A Unity object tests false when it is null, so a skipped or failed
                            // Shader.Find leaves the material's shader unchanged.
                            if (shader)
                            {
                                m.shader = shader;
                            }

                            // Texture, tiling and offset are reapplied from the snapshot after the
                            // shader swap, so the faded material keeps the same image placement.
                            m.mainTexture = mti.tex;

                            m.mainTextureScale = mti.tiling;
                            m.mainTextureOffset = mti.offset;

                            // 색이 있는 머터리얼이면
                            if (m.HasProperty("_Color"))
                            {
                                // alphaValue goes into the alpha channel unchanged, while the
                                // existing r, g and b are kept.
                                m.color = new UnityEngine.Color(m.color.r, m.color.g, m.color.b, alphaValue);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every updateCycle seconds, rotates the camera pivot about the vertical axis so that it looks
    /// the way the party faces toward the target.
    /// </summary>
    public class TargetRotationCamera : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Transform target;
        public float updateCycle = 0.3f;
        /// <summary>
        /// Start runs as a coroutine for the component's whole lifetime. A null target skips that
        /// cycle without touching the pivot.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            while (true)
            {
                yield return new UnityEngine.WaitForSeconds(updateCycle);
                if (target == null)
                    continue;
                // 파티원 방향 평균을 사용해서 회전한다. 타겟 방향으로 수정
                UnityEngine.Vector3 dir = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);

                System.Collections.ArrayList party = Summoner.GetParty();
                {
                    foreach (ActionAgent agent in party)
                    {
                        // Each member adds a unit vector toward the target, so distance does not
                        // weight the sum. Members at (0,0,-1) and (2,0,-1) with the target at
                        // (1,0,1) give (1,0,2)/√5 + (-1,0,2)/√5 = (0,0,4/√5), which points
                        // straight along +z. A member standing on the target adds a zero vector.
                        dir += (target.position - agent.transform.position).normalized;
                    }
                }

                // Only the yaw is replaced; the pivot's current pitch and roll are kept from its
                // eulerAngles.
                UnityEngine.Vector3 euler = References.Inst.ftc.pivot.rotation.eulerAngles;
                euler.y = UnityEngine.Quaternion.LookRotation(dir.normalized).eulerAngles.y;

                References.Inst.ftc.pivot.rotation = UnityEngine.Quaternion.Euler(euler);
            }

        }
    }

    /// <summary>
    /// Column names for AI rows, with a fixed count_skill kept beside them.
    /// </summary>
    public static class AIDataKey
    {
        public static readonly int count_skill = 3;
        public static string id = "id";
        public static string skill_condition_type = "skill_condition_type";
        public static string skill_condition_value = "skill_condition_value";
        public static string skill_prob = "skill_prob";
        public static string skill_move_type = "skill_move_type";
        public static string combo_prob = "combo_prob";
        public static string hostile_check = "hostile_check";
    }

    /// <summary>
    /// Column names for achievement rows, plus fixed counts for rewards and prerequisites. The
    /// reward columns come in numbered groups of type, id and value.
    /// </summary>
    public static class AchievementTableKey
    {
        public static readonly int nRewardCount = 2;
        public static readonly int nAchievementNeedCount = 1;
        public static string ID = "ID";
        public static string reward_icon = "reward_icon";
        public static string ACHIEVE_Name = "ACHIEVE_Name";
        public static string ACHIEVE_Desc = "ACHIEVE_Desc";

        public static string REQUISITE_ACHIEVE = "REQUISITE_ACHIEVE";	//!< C	1	1	NUMERIC	필수개방업적
        public static string FIRST_ACHIEVE = "FIRST_ACHIEVE";			//!< D	1	1	NUMERIC	최초업적
        public static string REQUISITE_TEAM_LEVEL = "REQUISITE_TEAM_LEVEL";	//!< E	1	1	NUMERIC
        public static string reward_type_1 = "reward_type_1";	//!< F	1	1	NUMERIC
        public static string reward_type_1_id = "reward_type_1_id";
        public static string reward_type_1_value = "reward_type_1_value";
        public static string reward_type_2 = "reward_type_2";
        public static string reward_type_2_id = "reward_type_2_id";
        public static string reward_type_2_value = "reward_type_2_value";

        public static string achievement_type = "achievement_type";
        public static string achievement_value = "achievement_value";
        public static string achievement_option = "achievement_option";
        public static string achievement_repeat = "achievement_repeat";

    }

    /// <summary>
    /// Looks up the table row of each achievement in the player's normal list and picks
    /// achievements by their achievement_type.
    /// </summary>
    public static class AchievementTable
    {
        /// <summary>
        /// Returns the player's Achievement entry whose table row has the CLEAR_STAGE type, or null
        /// if none does. Each key of normalAchievementList is used as a table ID. The first match
        /// in enumeration order wins, so when several stage achievements exist only one is
        /// returned.
        /// </summary>
        public static Achievement GetStageAchievement()
        {
            foreach (System.Collections.Generic.KeyValuePair<int, Achievement> iter in References._GamerData.normalAchievementList)
            {
                ANewGDR.AData achievementInfo = GameDataRepository.Inst.GetNormalAchievementTableData(iter.Key);

                // The integer in achievement_type is compared with the enum's ordinal, which for
                // CLEAR_STAGE is 1.
                if (achievementInfo.GetValueInt(AchievementTableKey.achievement_type) != (int)AchievementType.ACHIVEMENT_TYPE_CLEAR_STAGE)
                    continue;

                return iter.Value;
            }
            return null;

        }
        /// <summary>
        /// Runs the same scan as GetStageAchievement but returns the table row instead of the
        /// player's entry.
        /// </summary>
        public static ANewGDR.AData GetStageAchievementTableData()
        {
            foreach (System.Collections.Generic.KeyValuePair<int, Achievement> iter in References._GamerData.normalAchievementList)
            {
                ANewGDR.AData achievementInfo = GameDataRepository.Inst.GetNormalAchievementTableData(iter.Key);

                if (achievementInfo.GetValueInt(AchievementTableKey.achievement_type) != (int)AchievementType.ACHIVEMENT_TYPE_CLEAR_STAGE)
                    continue;

                return achievementInfo;
            }
            return null;

        }
        /// <summary>
        /// Returns the first TEAM_LEVEL row among the player's achievements, or null when there is
        /// none.
        /// </summary>
        public static ANewGDR.AData GetTeamLevelAchievementTableData()
        {
            foreach (System.Collections.Generic.KeyValuePair<int, Achievement> iter in References._GamerData.normalAchievementList)
            {
                ANewGDR.AData achievementInfo = GameDataRepository.Inst.GetNormalAchievementTableData(iter.Key);

                if (achievementInfo.GetValueInt(AchievementTableKey.achievement_type) != (int)AchievementType.ACHIVEMENT_TYPE_TEAM_LEVEL)
                    continue;

                return achievementInfo;
            }
            return null;

        }
        /// <summary>
        /// Ordinals 0 to 5 in declaration order, the same count of members as RewardType.
        /// </summary>
        public enum RewardTypeIcon
        {
            IconGold,
            IconCryolite,
            icon_leaf,
            lobtn_item,
            soul,
            img_book,
        }

        public enum RewardType
        {
            Gold,
            Cash,
            Ticket,
            Item,
            Stone,
            TeamExp,
        }
        /// <summary>
        /// Ordinals from 0: Normal 0, Daily 1, Access 2, Server 3.
        /// </summary>
        public enum AchievementRepeat
        {
            Normal,
            Daily,
            Access,
            Server,
        }
        /// <summary>
        /// No explicit values are given, so members number from 0 in order: NONE is 0, CLEAR_STAGE
        /// is 1 and TEAM_LEVEL is 18. Inserting or reordering members changes the codes compared
        /// against achievement_type.
        /// </summary>
        public enum AchievementType
        {
            ACHIVEMENT_TYPE_NONE,
            ACHIVEMENT_TYPE_CLEAR_STAGE,			// 스테이지 클리어 							CLEAR_STAGE
            ACHIVEMENT_TYPE_CLEAR_AREA,				// 지역 클리어									CLEAR_AREA
            ACHIVEMENT_TYPE_MONSTER_GRADEUP,		// 몬스터 출전								MONSTER_GRADEUP
            ACHIVEMENT_TYPE_MONSTER_RARITYUP,		// 몬스터 등급 올리기						MONSTER_RARITYUP
            ACHIVEMENT_TYPE_CLEAR_ACHIVEMENT,		// 잠금해제								CLEAR_ACHIVEMENT
            ACHIVEMENT_TYPE_KILL_MONSTER,			// 몬스터 잡기									KILL_MONSTER
            ACHIVEMENT_TYPE_KILL_BOSS,				// 보스 잡기									KILL_BOSS
            ACHIVEMENT_TYPE_GET_MONSTER,			// 몬스터 획득								GET_MONSTER
            ACHIVEMENT_TYPE_UPGRADE_SKILL,			// 스킬 레벨 올리기							UPGRADE_SKILL
            ACHIVEMENT_TYPE_EQUIP_ITEM,				// 아이템 착용 하기								EQUIP_ITEM
            ACHIVEMENT_TYPE_PVP,					// 시대의 대결 횟수								PVP
            ACHIVEMENT_TYPE_GET_FRIEND,				// 우정의 지원 횟수								GET_FRIEND
            ACHIVEMENT_TYPE_PRESENT_FRIEND,			// 우정의 선물 횟수								PRESENT_FRIEND
            ACHIVEMENT_TYPE_QUEST_CLEAR,			// 퀘스트 달성									WEEKEND_CLEAR
            ACHIVEMENT_TYPE_CLEAR_STAGE_HARD,		// 하드모드 클리어 								CLEAR_STAGE_HARD
            ACHIVEMENT_TYPE_OPEN_RANDOMBOX,			// 뽑기 시행									OPEN_RANDOMBOX
            ACHIVEMENT_TYPE_BUY_GOLD,				// 골드 구입									BUY_GOLD
            ACHIVEMENT_TYPE_TEAM_LEVEL,				// 팀 레벨 달성									TEAM_LEVEL
        }
    }

    /// <summary>
    /// Reads character and skill rows and answers questions from them about a character's type,
    /// ranges and skills.
    /// </summary>
    public static class CharacterTable
    {
        /// <summary>
        /// 캐릭터 종류를 구한다.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>캐릭터 종류</returns>
        public static ClassType GetClassType(ANewGDR.AData _td)
        {
            // The integer in class_type is cast straight to ClassType with no range check, so an
            // unknown code gives a value with no named member.
            return (ClassType)_td.GetValueInt(CharacterTableKey.class_type);
        }

        /// <summary>
        /// 캐릭터가 평타에서 스킬을 사용할 수 있는 최소 거리를 구한다.
        /// </summary>
        /// <param name="_agent">캐릭터</param>
        /// <returns>거리</returns>
        public static float GetUsableRangeMin(ActionAgent _agent)
        {

            int attackType = _agent.TableData.GetValueInt(CharacterTableKey.attack_type);

            // attack_type selects one of three fixed ranges from Define.Value, and any code other
            // than 0, 1 or 2 throws.
            switch (attackType)
            {
                case 0:
                    return Define.Value.CUR_MinType0;
                case 1:
                    return Define.Value.CUR_MinType1;
                case 2:
                    return Define.Value.CUR_MinType2;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// 캐릭터가 평타에서 스킬을 사용할 수 있는 최대 거리를 구한다.
        /// </summary>
        /// <param name="_agent">캐릭터</param>
        /// <returns>거리</returns>
        public static float GetUsableRangeMax(ActionAgent _agent)
        {
            int attackType = _agent.TableData.GetValueInt(CharacterTableKey.attack_type);

            // Switches on the same attack_type codes as GetUsableRangeMin, so both ends of a range
            // come from the same type.
            switch (attackType)
            {
                case 0:
                    return Define.Value.CUR_MaxType0;
                case 1:
                    return Define.Value.CUR_MaxType1;
                case 2:
                    return Define.Value.CUR_MaxType2;
                default:
                    throw new Exception();
            }

        }

        /// <summary>
        /// 궁극기의 종류를 구한다.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>궁극기 종류</returns>
        public static UltimateSkillType GetUltimateSkillType(ANewGDR.AData _td)
        {
            return (UltimateSkillType)_td.GetValueInt(CharacterTableKey.ultimate_skill_type);
        }

        /// <summary>
        /// 궁극기의 지속 시간을 구한다.
        /// </summary>
        /// <param name="_agent">캐릭터</param>
        /// <returns>지속 시간</returns>
        public static float GetUltimateSkillDuration(ActionAgent _agent)
        {
            // Requires a non-zero ultimate_skill_id, because GetSkill returns null for 0 and the
            // next line dereferences the row. The duration is the length of the skill's animation
            // clip on this agent, not a value from the table.
            ANewGDR.AData ultiSkillData = GetUltimateSkill(_agent.TableData);

            string animation = ultiSkillData.GetValue(SkillTableKey.animation_name);

            return _agent.animation.GetAnimLength(animation);
        }

        /// <summary>
        /// 캐릭터의 디폴트 액티브 스킬 테이블을 구한다.
        /// </summary>
        /// <param name="_charTableID">캐릭터 테이블 ID</param>
        /// <returns>스킬 테이블</returns>
        public static ANewGDR.AData GetDefaultActiveSkillTableData(int _charTableID)
        {
            // Resolves the skill ID through the character row, then fetches the skill row.
            int skillTableID = GetDefaultActiveSkillTableID(_charTableID);

            return GameDataRepository.Inst.GetSkillTableData(skillTableID);
        }

        /// <summary>
        /// 캐릭터의 디폴트 액티브 스킬 테이블 ID를 구한다.
        /// </summary>
        /// <param name="_charTableID">캐릭터 테이블 ID</param>
        /// <returns>테이블 ID</returns>
        public static int GetDefaultActiveSkillTableID(int _charTableID)
        {
            ANewGDR.AData td = GameDataRepository.Inst.GetCharacterTableData(_charTableID);

            return GetDefaultActiveSkillTableID(td);
        }

        /// <summary>
        /// 캐릭터의 디폴트 액티브 스킬 테이블 ID를 구한다.
        /// </summary>
        /// <param name="_charTable">캐릭터 테이블</param>
        /// <returns>테이블 ID</returns>
        public static int GetDefaultActiveSkillTableID(ANewGDR.AData _charTable)
        {
            // Reads slot 1 of the skill_id columns; each column name joins skill_id,
            // Define.String.ArraySep and the slot number. Unlike GetActiveSkill(_ctd, 1), it does
            // not check use_type, so it returns whatever skill sits in the first slot.
            return _charTable.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + 1);
        }

        /// <summary>
        /// 캐릭터 종류를 구한다.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>캐릭터 종류</returns>
        public static CharacterType GetCharacterType(ANewGDR.AData _td)
        {
            return (CharacterType)_td.GetValueInt(CharacterTableKey.character_type);
        }

        /// <summary>
        /// 서번트 캐릭터인지 검사.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>서번트 캐릭터면 true 아니면 false</returns>
        public static bool IsServant(ANewGDR.AData _td)
        {
            // Hero and Guardian count as servants; every other type returns false.
            switch (GetCharacterType(_td))
            {
                case CharacterType.Hero:
                case CharacterType.Guardian:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 레벨에 구성되는 캐릭터인지 검사.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>레벨 캐릭터면 true, 아니면 false.</returns>
        public static bool IsLevel(ANewGDR.AData _td)
        {
            // MOB, BOSS and NPC count as level characters, and IsParty uses this check to exclude
            // them.
            switch (GetCharacterType(_td))
            {
                case CharacterType.MOB:
                case CharacterType.BOSS:
                case CharacterType.NPC:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 적인지 검사.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>적이면 true, 아니면 false</returns>
        public static bool IsEnemy(ANewGDR.AData _td)
        {
            // NPC appears in IsLevel but not here, so an NPC is a level character but not an
            // enemy.
            switch (GetCharacterType(_td))
            {
                case CharacterType.MOB:
                case CharacterType.BOSS:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 구역 보스인지 검사.
        /// </summary>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>구역 보스면 true, 아니면 false</returns>
        public static bool IsAreaBoss(ANewGDR.AData _td)
        {
            // Only a boss can be an area boss, and its class_type must also appear in
            // Define.Value.AreaBossClassType.
            if (GetCharacterType(_td) != CharacterType.BOSS)
                return false;

            // class_type is read again for each entry, and the first equal entry returns true.
            foreach (int classType in Define.Value.AreaBossClassType)
                if (classType == _td.GetValueInt(CharacterTableKey.class_type))
                    return true;

            return false;
        }

        /// <summary>
        /// 지정한 액티브 스킬을 보유한 캐릭터라면 true를 반환한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <param name="_skillTableData">스킬 테이블</param>
        /// <returns>결과</returns>
        public static bool HasActiveSkill(ANewGDR.AData _ctd, ANewGDR.AData _skillTableData)
        {
            // Compares the skill row's act_id against the character's skill_id slots, so the match
            // is made by act number rather than by row.
            return HasActiveSkill(_ctd, _skillTableData.GetValueInt(SkillTableKey.act_id));
        }

        /// <summary>
        /// 액티브, 궁극기, 서포트 스킬 테이블 데이터를 구한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <param name="_type">스킬 종류</param>
        /// <returns>스킬 테이블</returns>
        static ANewGDR.AData GetSkill(ANewGDR.AData _ctd, string _type)
        {
            // A zero ID means the column holds no skill; the method returns null without a
            // repository lookup.
            int skillTableID = _ctd.GetValueInt(_type);

            if (skillTableID == 0)
                return null;

            return GameDataRepository.Inst.GetSkillTableData(skillTableID);
        }

        /// <summary>
        /// 궁극기 스킬 아이디를 구한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <returns>궁극기 스킬 아이디</returns>
        static public int GetUltimateSkillID(ANewGDR.AData _ctd)
        {
            // Returns the raw ID. A value of 0 corresponds to the null that GetUltimateSkill
            // returns.
            return _ctd.GetValueInt(CharacterTableKey.ultimate_skill_id);
        }

        /// <summary>
        /// 궁극기 테이블 데이터를 구한다.
        /// </summary>
        /// <param name="_cid">캐릭터 테이블 ID</param>
        /// <returns>스킬 테이블</returns>
        static public ANewGDR.AData GetUltimateSkill(int _cid)
        {
            // Fetches the character row by ID and passes it to the row overload.
            return GetUltimateSkill(GameDataRepository.Inst.GetCharacterTableData(_cid));
        }

        /// <summary>
        /// 궁극기 테이블 데이터를 구한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <returns>스킬 테이블</returns>
        static public ANewGDR.AData GetUltimateSkill(ANewGDR.AData _ctd)
        {
            return GetSkill(_ctd, CharacterTableKey.ultimate_skill_id);
        }

        /// <summary>
        /// 서포트 스킬 테이블 데이터를 구한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <returns>스킬 테이블</returns>
        static public ANewGDR.AData GetSupportSkill(ANewGDR.AData _ctd)
        {
            // Null when support_skill_id is 0.
            return GetSkill(_ctd, CharacterTableKey.support_skill_id);
        }

        /// <summary>
        /// 액티브 스킬 테이블 데이터를 구한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <param name="_index">인덱스</param>
        /// <returns>스킬 테이블</returns>
        static public ANewGDR.AData GetActiveSkill(ANewGDR.AData _ctd, int _index)
        {
            // tempIndex counts down once for each active skill, and the skill that brings it to 0
            // or below is returned.
            int tempIndex = _index;

            // Scans slots 1 to CharacterTableKey.count_skill, which is 4. Each slot's ID is read
            // from the column skill_id + ArraySep + slot number.
            for (int i = 1; i <= CharacterTableKey.count_skill; ++i)
            {
                ANewGDR.AData td = GameDataRepository.Inst.GetSkillTableData(_ctd.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i));

                // Stops at the first slot whose row lookup yields null, so later slots are not
                // searched.
                if (td == null)
                    break;

                // Skills that are not active do not use up the index.
                if (td.GetValueInt(SkillTableKey.use_type) != (int)SkillUseType.Active)
                    continue;

                // With _index 2 and slots [active, passive, active], slot 1 lowers tempIndex to 1
                // and continues, slot 2 is skipped, and slot 3 lowers it to 0 and is returned. An
                // _index of 0 or less returns the first active skill.
                if (--tempIndex > 0)
                    continue;

                return td;
            }
            // Null when the scan ends before it reaches the _index-th active skill.
            return null;
        }

        /// <summary>
        /// 파티원인지 검사.
        /// </summary>
        /// <param name="_go">게임 오브젝트</param>
        /// <param name="_td">캐릭터 테이블</param>
        /// <returns>파티원이면 true, 아니면 false</returns>
        public static bool IsParty(UnityEngine.GameObject _go, ANewGDR.AData _td)
        {
            // A GameObject that ActionAgentHelper reports as an enemy is never a party member,
            // whatever its table type.
            if (ActionAgentHelper.IsEnemy(_go))
                return false;

            // Level characters (MOB, BOSS, NPC) are excluded as well; everything else counts as
            // party.
            if (IsLevel(_td))
                return false;

            return true;
        }

        /// <summary>
        /// 지정한 스킬이 액티브 스킬인지 검사
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <param name="_std">스킬 테이블</param>
        /// <returns>액티브 스킬이면 true, 아니면 false</returns>
        public static bool IsActiveSkill(ANewGDR.AData _ctd, ANewGDR.AData _std)
        {
            // Scans the same slots as HasActiveSkill but compares each slot's looked-up row with
            // _std. It ignores use_type, so any skill found in a slot returns true.
            for (int i = 1; i <= CharacterTableKey.count_skill; ++i)
            {
                int skillID = _ctd.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i);
                // A zero ID ends the scan, and later slots are not checked.
                if (skillID == 0)
                    break;

                // Each slot costs one repository lookup before the comparison.
                if (GameDataRepository.Inst.GetSkillTableData(skillID) != _std)
                    continue;

                return true;
            }
            return false;
        }

        /// <summary>
        /// 지정한 번호의 액티브 스킬을 가진 캐릭터라면 true를 반환한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <param name="_actID">스킬 번호</param>
        /// <returns>결과</returns>
        public static bool HasActiveSkill(ANewGDR.AData _ctd, int _actID)
        {
            for (int i = 1; i <= CharacterTableKey.count_skill; ++i)
            {
                int skillID = _ctd.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i);
                // The first zero ID is treated as the end of the list, and false is returned
                // without checking later slots.
                if (skillID == 0)
                    return false;

                if (skillID == _actID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 캐릭터의 시야 범위 값을 구한다.
        /// </summary>
        /// <param name="_ctd">캐릭터 테이블</param>
        /// <returns>영역 값</returns>
        public static float GetSight(ANewGDR.AData _ctd)
        {
            // sight_range is read as a single-precision float.
            return _ctd.GetValueSingle(CharacterTableKey.sight_range);
        }
    }

    /// <summary>
    /// 캐릭터 테이블 키.
    /// </summary>
    public static class CharacterTableKey
    {
        /// <summary>
        /// Fixed counts for numbered columns. count_skill sets how many skill_id slots the
        /// CharacterTable scans visit.
        /// </summary>
        public static readonly int count_combo_id = 10;
        public static readonly int count_skill = 4;							// 스킬 키 개수

        // 파일 : character.csv
        public static string id = "id";
        public static string character_name = "character_name";
        public static string character_icon = "character_icon";
        public static string reference_path = "reference_path";
        public static string prefab_name = "prefab_name";
        public static string character_type = "character_type";
        public static string grade = "grade";
        public static string attack_type = "attack_type";
        public static string class_type = "class_type";
        public static string cri = "cri";
        public static string cri_damage = "cri_damage";
        public static string iron = "iron";
        public static string reaction_interval = "reaction_interval";
        public static string prefab_scale = "prefab_scale";
        public static string base_down_resist = "base_down_resist";
        public static string sight_range = "sight_range";
        public static string combo_id = "combo_id";
        public static string ultimate_skill_type = "ultimate_skill_type";	//!< P	1	1	NUMERIC	궁극기의 종류(자동분류추가)
        public static string class_skill_id = "class_skill_id";			//!< Q	1	1	NUMERIC	종족스킬(자동분류추가)
        public static string ultimate_skill_id = "ultimate_skill_id";		//!< R	1	1	NUMERIC	궁극기 스킬 번호
        public static string support_skill_id = "support_skill_id";		//!< S	1	1	NUMERIC	서포트 스킬 번호
        public static string skill_id = "skill_id";						//!< T	U	V	10	1	NUMERIC	일반스킬 스킬번호
        // 파일 : monster_detail.csv
        public static string dodge = "dodge";
        public static string chartext = "chartext";
        /// <summary>
        /// Holds the column name "fixed"; the leading underscore only avoids the C# keyword.
        /// </summary>
        public static string _fixed = "fixed";
        public static string ai = "ai";
        public static string cool_time = "cool_time";
        public static string active_time = "active_time";

        public static string devil_id = "devil_id";
        public static string voice_succeed = "voice_succeed";
        public static string voice_failed = "voice_failed";
        public static string history_desc = "history_desc";

        public static string base_lv = "base_lv";
        public static string max_lv = "max_lv";
        public static string exp_point = "exp_point";
        public static string view = "view";

        public static string death_skill = "death_skill";
        public static string random = "random";

        public static string rare_shop = "rare_shop";
        public static string pvp_shop_1 = "pvp_shop_1";
        public static string pvp_shop_2 = "pvp_shop_2";
        public static string guild_shop = "guild_shop";
        public static string chest = "chest";
        public static string chest_cash = "chest_cash";
        public static string pvp_adjust = "pvp_adjust";
    }

    public static class CollectionBuffTableKey
    {
        /// <summary>
        /// Fixed counts stored beside the column names; this class does nothing to combine them.
        /// </summary>
        public static readonly int count_total_guardian = 5;

        public static string id = "id";

        public static readonly int skill_count = 3;

        public static string member = "member";

    }

    public static class BaseParamTableKey
    {
        public static string Base_CHR_ID = "Base_CHR_ID";
    }

    public static class DevilTriggerTableKey
    {
        public static int count_option_effect = 3;							// 옵션 키 개수

        public static string id = "id";
        public static string option_effect_id = "option_effect_id";			// U	1	1	JSON	직접 구현하는 옵션 효과
        public static string prefab_name = "prefab_name";
        public static string fx_path = "fx_path";
        public static string voice_path = "voice_path";
    }

    public static class DevilParamTableKey
    {
        public static string ID = "ID";
    }

    public static class HPBarTableKey
    {
        public static string ID = "ID";
        public static string HP_BAR_MAX = "HP_BAR_MAX";
    }

    public static class TeamLevelTableKey
    {
        public static string lv = "lv";
        public static string team_exp = "team_exp";
        public static string max_ticket = "max_ticket";					// M	1	1	NUMERIC	기본 티켓
        public static string up_ticket = "up_ticket";					// N	1	1	NUMERIC	레벨업보상 티켓
    }

    /// <summary>
    /// Mixes column names with integer constants; only the string fields name columns.
    /// </summary>
    public static class ContentsInfoTableKey
    {
        public static string id = "id";
        public static string enter_limit = "enter_limit";
        public static string cool_time = "cool_time";
        public static string open_date = "open_date";
        public static string group_name_str = "group_name_str";
        public static string group_desc_str = "group_desc_str";
        public static string slot_id_type = "slot_id_type";
        public static string new_interface = "new_interface";
        public static readonly int team_setting_count = 3;
        public static readonly int superpvp_party_count = 3;
        public static readonly int infinite_party_count = 2;
        public static readonly int bonus_party_count = 3;
        public static readonly int daily_party_count = 7;

        public static readonly int slot_id_type_count = 5;

        public static readonly int level_open_count = 6;

        public static readonly int bonus = 6;
        public static readonly int daily = 9;
        public static readonly int InfiniteDungeon = 16;
        public static readonly int SuperPvPDefend = 18;
        public static readonly int SuperPvPAttack = 21;
        public static readonly int StageCount = 6;
    }
    /// <summary>
    /// contents and contens_info_id end in an underscore, so they are prefixes rather than full
    /// column names. item and item1 already carry their suffix.
    /// </summary>
    public static class RandomTaskTableKey
    {
        public static readonly int count_open_level = 4;
        public static readonly int count_stage_id = 4;
        public static readonly int count_item_id = 10;

        public static string difficulty = "difficulty";
        public static string contents = "contents_";
        public static string gold = "gold";
        public static string item = "item_0";
        public static string item1 = "item_1";
        public static string item_count = "item_count_0";
        public static string item_count1 = "item_count_1";
        public static string contens_info_id = "contens_info_id_";
        public static string contents_lv = "contents_lv";
        public static string clean_Item = "clean_Item";
        public static string item_value = "item_value";
        public static string clean_cash = "clean_cash";
    }

    public class ContentsInfoTable
    {
        /// <summary>
        /// Same names and order as System.DayOfWeek, from Sunday 0 to Saturday 6, so a cast between
        /// the two keeps the day. Inside ContentsInfoTable this name hides System.DayOfWeek.
        /// </summary>
        public enum DayOfWeek
        {
            Sunday,		// 일요일
            Monday,		// 월요일
            Tuesday,	// 화요일
            Wednesday,	// 수요일
            Thursday,	// 목요일
            Friday,		// 금요일
            Saturday,	// 토요일
        }
        /// <summary>
        /// Ordinals Hero 0, Guardian 1, Support 2.
        /// </summary>
        public enum SlotIdType
        {
            Hero,		// 캐릭터
            Guardian,	// 파수병
            Support,	// 지원
        }
    }

    /// <summary>
    /// 시스템 오픈 테이블.
    /// </summary>
    public static class SystemOpenTable
    {
        /// <summary>
        /// The explicit values 1 to 8 are matched against each row's id column, so they must equal
        /// the table's IDs.
        /// </summary>
        public enum Type
        {
            CharacterGradeUp = 1,
            Gashapon = 2,
            Midas = 3,
            NormalEquipLevelUp = 4,
            HighEquipGradeUp = 5,
            LeaderEquipGradeUp = 6,
            NormalEquipGradeUp = 7,
            SkillGradeUp = 8,
        }

        /// <summary>
        /// 지정한 종류의 시스템이 열려있는지 검사.
        /// </summary>
        /// <param name="_type">검사할 종류</param>
        /// <returns>열려있으면 true, 아니면 false</returns>
        static public bool IsAvailable(Type _type)
        {
            // Without player data, no system counts as open.
            if (References._GamerData == null)
                return false;

            int type = (int)_type;

            ANewGDR.AHandle ht = GameDataRepository.Inst.GetSystemOpenTableHandle();

            // A linear scan over every row; the row whose id equals the enum value decides the
            // result.
            foreach (System.Collections.DictionaryEntry iter in GameDataRepository.Inst.GetSystemOpenTableData())
            {
                ANewGDR.AData td = ANewGDR.Inst.GetData(ht, (string)iter.Key);
                if (type != td.GetValueInt("id"))
                    continue;

                // A system is open once the player's teamLevel reaches open_lv; for example,
                // open_lv 10 is open at team level 10 and closed at 9.
                if (td.GetValueInt("open_lv") <= References._GamerData.teamLevel)
                    return true;
                else
                    return false;
            }

            // Reached only when no row carries this id, so the caller gets an Exception instead of
            // false.
            throw new Exception();
        }
        /// <summary>
        /// 지정한 종류의 시스템이 열리는 레벨을 구한다.
        /// </summary>
        /// <param name="_type">검사할 종류</param>
        /// <returns>레벨</returns>
        static public int GetAvailableLevel(Type _type)
        {
            // Without player data, the method returns 1000 instead of reading the table.
            if (References._GamerData == null)
                return 1000;

            int type = (int)_type;

            ANewGDR.AHandle ht = GameDataRepository.Inst.GetSystemOpenTableHandle();

            foreach (System.Collections.DictionaryEntry iter in GameDataRepository.Inst.GetSystemOpenTableData())
            {
                ANewGDR.AData td = ANewGDR.Inst.GetData(ht, (string)iter.Key);
                if (type != td.GetValueInt("id"))
                    continue;

                // Returns open_lv of the first row whose id matches; if no row matches, the method
                // throws below, as IsAvailable does.
                return td.GetValueInt("open_lv");
            }

            throw new Exception();
        }
    }

    /// <summary>
    /// Maps grade numbers to cost rows by building the name of a CostTable.ID member and parsing
    /// it.
    /// </summary>
    public static class CostTable
    {

        /// <summary>
        /// Prefixes of ID member names. GetStoneMax and GetGradeGoldMax join them to a grade with
        /// Define.String.ArraySep.
        /// </summary>
        public static string grade_up = "grade_up";
        public static string soulstone_grade = "soulstone_grade";
        public static int GetStoneMax(int _grade)
        {
            // Grades above ServantTable.gradeMax are clamped down to it, but low grades are not. A
            // grade with no matching member makes Enum.Parse throw.
            if (_grade > ServantTable.gradeMax) {
                _grade = ServantTable.gradeMax;
            }
            // Enum.Parse succeeds only when the joined text equals a member name. For example,
            // soulstone_grade_3 yields 18 and fetches that cost row; any other text throws
            // ArgumentException.
            ID eid = (ID)(int)System.Enum.Parse(typeof(ID), soulstone_grade + Define.String.ArraySep + _grade);
            // value is read as a single and cast to int, which drops any fraction; for example,
            // 2.9 becomes 2.
            return (int)GameDataRepository.Inst.GetCostTableData(eid).GetValueSingle(CostTableKey.value);
        }
        public static int GetGradeGoldMax(int _grade)
        {
            // No clamping here: the grade must form a member name such as grade_up_4 (25),
            // otherwise Enum.Parse throws.
            ID eid = (ID)(int)System.Enum.Parse(typeof(ID), grade_up + Define.String.ArraySep + _grade);
            // Reads the gold column of that cost row.
            return GameDataRepository.Inst.GetCostTableData(eid).GetValueInt(CostTableKey.gold);
        }
        /// <summary>
        /// The explicit values are the cost table's row IDs. The member names are also the text
        /// that GetStoneMax and GetGradeGoldMax parse, so renaming a soulstone_grade or grade_up
        /// member breaks those lookups.
        /// </summary>
        public enum ID
        {
            ticket = 1,
            Continue = 2,
            random_gold_1 = 3,
            random_gold_10 = 4,
            random_cash_1 = 5,
            random_cash_10 = 6,
            random_gold_free_cool_time = 7,
            random_cash_free_cool_time = 8,
            random_gold_free_max = 9,
            random_cash_free_max = 10,
            enchant_item = 11,
            grade_up_item = 12,
            power_up_pet = 13,
            grade_up_pet = 14,
            restore_skill_point = 15,
            soulstone_grade_1 = 16,
            soulstone_grade_2 = 17,
            soulstone_grade_3 = 18,
            soulstone_grade_4 = 19,
            soulstone_grade_5 = 20,
            soulstone_grade_6 = 21,
            grade_up_1 = 22,
            grade_up_2 = 23,
            grade_up_3 = 24,
            grade_up_4 = 25,
            grade_up_5 = 26,
            grade_up_6 = 27,
            start_character = 28,
            start_gold = 29,
            start_cash = 30,
            start_ticket = 31,
            fail_ticket_rate = 32,
            minimum_hardmode = 33,
            refresh_shop_cost = 34,
            random_option_normal = 35,
            random_option_hero = 36,
            clean_up_50_per = 37,
            clean_up_90_per = 38,
            task_reget = 39,
            task_cleanup = 40,
            friend_number = 41,
            guild_number = 42,
            guild_make = 43,
            guild_join = 44,
            friend_delete = 45,
            chance_1 = 46,
            chance_10 = 47,
            soulstone_exchange = 48,
        }
    }
    /// <summary>
    /// Column names for cost rows; GetStoneMax reads value and GetGradeGoldMax reads gold.
    /// </summary>
    public static class CostTableKey
    {
        public static readonly int count_skill = 3;							// 스킬 키 개수

        public static string id = "id";										// A	1	1	NUMERIC
        public static string name = "name";									// B	1	1	NUMERIC
        public static string time = "time";									// C	1	1	NUMERIC
        public static string gold = "gold";									// D	1	1	NUMERIC
        public static string cash = "cash";									// E	1	1	NUMERIC
        public static string sale_time = "sale_time";						// F	1	1	NUMERIC
        public static string sale_gold = "sale_gold";						// G	1	1	NUMERIC
        public static string sale_cash = "sale_cash";						// H	1	1	NUMERIC
        public static string value = "value";								// I	1	1	NUMERIC
        public static string item_id = "item_id";							// J	1	1	NUMERIC
    }
}
