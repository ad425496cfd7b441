/*
 * Fills one servant portrait slot: icon, level, experience bar, rarity tint and plus level, grade
 * stars and class icon. The Init variants cover an owned servant, a bare table id, a boss marker
 * and PVP display. SetLevel shows the experience a stage grants and, when the team level allows,
 * starts CoroutineExpGaugeAnim. That coroutine fills the bar over one or more levels, playing
 * SetEffect and raising the level text on each level-up. The bar's full width comes from parsing
 * ExpBar's object name as an integer, so that name must hold a number.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{

    public class ServantSlotUI : MonoBehaviour
    {

        public UISprite Icon;
        public UISprite Rarity;
        public UILabel Lv;
        public UILabel Exp;
        public UILabel PlusExp;
        public UILabel RarityPlus;
        public UIGrid StarGird;
        public GameObject mStar;
        public GameObject[] Stars;
        public UISprite ExpBar;
        public UISprite ExpBG;
        public GameObject mBoss;

        public int Index;

        public Transform LevelEffect;
        public UILabel PerExp;
        public UISprite ClassIcon;

        /// <summary>
        /// Only Init(Servant, bool) sets this. CoroutineExpGaugeAnim reads its tableID, so an
        /// animated SetLevel needs that Init first.
        /// </summary>
        Servant mServant;
        /// <summary>
        /// Star objects are created on demand and reused; SetStar toggles them and Clear destroys
        /// them.
        /// </summary>
        private List<GameObject> mStarObjs = new List<GameObject>();
        private int EffectIndex = 0;

        /// <summary>
        /// Bonus multiplier on stage experience, stored by SetLevel for the coroutine.
        /// </summary>
        private float ExpValue;

        /// <summary>
        /// Team level passed to SetLevel; the animation never raises the servant's level past it.
        /// </summary>
        private int mTeamLevel;

        public void Init()
        {
            Lv.text = "0";
            Exp.text = string.Empty;
            ExpBar.width = 0;
        }

        /// <summary>
        /// Each star icon is forced to 20 by 20 whatever the prefab size.
        /// </summary>
        void AddStar(Transform _slot)
        {
            var Obj = Fensanix.Util.InstantiatePrefab(mStar, _slot);
            var s = Obj.GetComponent<UISprite>();
            s.height = 20;
            s.width = 20;

            Obj.SetActive(true);

            mStarObjs.Add(Obj);
        }

        void Clear()
        {
            foreach (var Obj in mStarObjs)
            {
                Destroy(Obj);
            }
            mStarObjs.Clear();
        }

        public void Init(Servant _servant, bool _IsExp)
        {
            //ServantIcon초기화.
            mServant = _servant;
            AData td = GameDataRepository.Inst.GetCharacterTableData(_servant.tableID);
            AData RarityTd = GameDataRepository.Inst.GetServantRarityTableData(_servant.rarityId);


            SetPartyActive(true);
            //아이콘.
            Icon.spriteName = td.GetValue(CharacterTableKey.character_icon);

            if (ExpBar != null)
            {
                ExpBar.gameObject.SetActive(_IsExp);
            }
            if (ExpBG)
                ExpBG.gameObject.SetActive(_IsExp);
            if (Exp != null)
                Exp.text = string.Empty;
            if (PlusExp != null)
                PlusExp.text = string.Empty;

            if (PerExp != null)
                PerExp.text = string.Empty;

            if (_IsExp)
            {
                Lv.text = "Lv." + _servant.level.ToString();

                if (ExpBar != null)
                {
                    // Example: an ExpBar named 200, with 50 of the 100 exp this level needs, gets
                    // width 100.
                    var Width = (float)int.Parse(ExpBar.name);

                    var Percent = (float)_servant.exp;
                    var TableTd = LevelTable.GetLevelTable(_servant.level);
                    var TotalExp = (float)TableTd.GetValueInt(LevelTableKey.exp);
                    var CurExp = Width * (Percent / TotalExp);

                    // A servant at the team level shows an empty bar instead of its progress.
                    if (References._GamerData.teamLevel == _servant.level)
                    {
                        ExpBar.width = 0;
                    }
                    else
                    {
                        ExpBar.width = (int)CurExp;
                    }

                    Exp.text = string.Empty;


                }
            }
            else
            {
                Lv.text = "Lv." + _servant.level.ToString();

            }

            SetStar(_servant);
            if (RarityPlus != null)
                RarityPlus.text = string.Empty;

            Rarity.color = Color.white;

            // Rarity id 0 keeps the white tint and blank plus label set above. Otherwise the
            // rarity table supplies a +N suffix when its level is above 0, and the tint from its
            // rarity type.
            if (_servant.rarityId > 0)
            {
                int t_Level = RarityTd.GetValueInt(ServantRarityTableKey.rarity_level);
                if (RarityPlus != null)
                    RarityPlus.text = t_Level > 0 ? " +" + t_Level.ToString() : string.Empty;

                int t_Rarity = RarityTd.GetValueInt(ServantRarityTableKey.rarity_type);
                Color t_Color = ServantTable.GetRarityColor((ServantTable.RarityType)t_Rarity);
                Rarity.color = t_Color;
            }

            SetClassIcon(_servant);

        }

        public void InitToTableID(int TableID)
        {
            AData td = GameDataRepository.Inst.GetCharacterTableData(TableID);
            //아이콘.
            Icon.spriteName = td.GetValue(CharacterTableKey.character_icon);

            Lv.text = string.Empty;
        }
        public void InitToBoss(int _TableID, bool _Boss)
        {
            InitToTableID(_TableID);
            if (mBoss != null)
            {
                mBoss.SetActive(_Boss);
            }

            if (_TableID <= 0)
                return;

            SetClassIcon(GameDataRepository.Inst.GetCharacterTableData(_TableID));

        }

        void SetStar(Servant _Guardian)
        {
            StarGird.maxPerLine = ServantTable.gradeMax;
            StarGird.cellWidth = ServantTable.cellWidth;
            // All pooled stars are switched on, the pool grows until it holds grade stars, then
            // stars from index grade onward are switched off. For example, grade 3 with 5 pooled
            // stars hides indices 3 and 4.
            for (int i = 0; i < mStarObjs.Count; ++i)
            {
                mStarObjs[i].SetActive(true);
            }
            //그 수만큼 다시킨다.
            for (int i = 0; i < _Guardian.grade; ++i)
            {
                if (i + 1 > mStarObjs.Count)
                {
                    AddStar(StarGird.transform);
                }
            }
            var Active = false;
            //그리고 나머지는 끈다.
            for (int i = _Guardian.grade; i < mStarObjs.Count; ++i)
            {
                mStarObjs[i].SetActive(false);
                Active = true;
            }
            // The grid hides inactive cells only when some star was switched off, and Reposition
            // then lays them out.
            StarGird.hideInactive = Active;
            StarGird.Reposition();

        }

        void SetClassIcon(Servant _Guardian)
        {
            Guardians.SetClassIcon(_Guardian, ClassIcon, Rarity);
        }

        void SetClassIcon(Fensanix.ANewGDR.AData _td)
        {
            if (ClassIcon == null)
            {
                return;
            }
            // Class types map to types 1 to 3, each with its own sprite; any other value leaves
            // the current sprite.
            int _type = ServantTable.GetTypeByClassType(_td.GetValueInt(CharacterTableKey.class_type));
            if (_type == 1)
            {
                ClassIcon.spriteName = Define.SpriteName.ServantType1;
            }
            else if (_type == 2)
            {
                ClassIcon.spriteName = Define.SpriteName.ServantType2;
            }
            else if (_type == 3)
            {
                ClassIcon.spriteName = Define.SpriteName.ServantType3;
            }

        }

        public void InitPVP(int TableID)
        {
            //ServantIcon초기화.
            SetPartyActive(true);
            AData td = GameDataRepository.Inst.GetCharacterTableData(TableID);
            //아이콘.
            Icon.spriteName = td.GetValue(CharacterTableKey.character_icon);

            Lv.text = string.Empty;
            Rarity.color = Color.white;

            // A PVP slot shows only the icon and a white rarity. Clear destroys the pooled stars,
            // so a later SetStar builds them again.
            Clear();
        }

        public void SetPartyActive(bool _active)
        {
            Icon.gameObject.SetActive(_active);
            StarGird.gameObject.SetActive(_active);
            Lv.gameObject.SetActive(_active);
            if (ClassIcon != null)
            {
                ClassIcon.gameObject.SetActive(_active);
            }
            // The rarity tint and the exp and plus labels are reset whatever _active is.
            Rarity.color = Color.white;
            if (ExpBar != null)
            {
                ExpBar.gameObject.SetActive(_active);
                Exp.text = string.Empty;
            }
            if (ExpBG)
                ExpBG.gameObject.SetActive(_active);
            if (RarityPlus != null)
                RarityPlus.text = string.Empty;

        }
        public void SetLevel(int _Lv, int _Exp, AData _CurStageTable, float _ExpValue, int _TeamLevel)
        {
            SetLevel(_Lv, _Exp, _CurStageTable, _ExpValue, false, _TeamLevel);
        }
        public void SetLevel(int _Lv, int _Exp, AData _CurStageTable, float _ExpValue, bool _SkipPlus, int _TeamLevel)
        {
            mTeamLevel = _TeamLevel;

            ExpValue = _ExpValue;
            // The animation runs only when the servant is not above the team level and plus is not
            // skipped. The static percentage and width below are set either way.
            if (mTeamLevel >= _Lv && !_SkipPlus)
            {
                StartCoroutine(CoroutineExpGaugeAnim(_Lv, _Exp, _CurStageTable));
            }

            //퍼센트.
            AData td_TemEXP = LevelTable.GetLevelTable(_Lv);
            var t_FullExp = (float)td_TemEXP.GetValueInt(LevelTableKey.exp);

            // Example: 45 of 60 exp gives 75%; values at or above the level's total show 100%.
            int per = (int)((float)_Exp / t_FullExp * 100);
            if (per >= 100)
            {
                per = 100;
            }
            PerExp.text = per.ToString() + "%";

            var oriWidth = (float)int.Parse(ExpBar.name);
            var percent = (float)_Exp / t_FullExp;

            var w = oriWidth * percent;
            ExpBar.width = (int)w;
            //경험치.
            int t_Exp = (_SkipPlus) ? 0 : _CurStageTable.GetValueInt(StageTableKey.exp);
            Exp.text = "EXP " + t_Exp.ToString();
            if (ExpValue <= 0)
            {
                PlusExp.text = string.Empty;
            }
            else
            {
                PlusExp.text = "(+" + (int)(t_Exp * ExpValue) + ")";
            }
        }

        public void SetEffect()
        {
            // Spawns the level-up effect under this slot, moves it to the UIFX layer and plays the
            // level-up sound.
            var Obj = Fensanix.Util.InstantiatePrefab(LevelEffect.gameObject, transform);
            Torvaria.References.ChangeLayersRecursively(Obj.transform, "UIFX");
            ReferencesSound.Inst.Play(GUIACType.Snd_Toto_Skill_12);
        }

        System.Collections.IEnumerator CoroutineExpGaugeAnim(int _Lv, int _Exp, Fensanix.ANewGDR.AData _CurStageTable)
        {
            var fullWidth = (float)int.Parse(ExpBar.name);
            var prev = (float)_Exp;
            // This numeric local hides the PlusExp label field inside the coroutine.
            var PlusExp = (float)_CurStageTable.GetValueInt(StageTableKey.exp);
            // remainder is the experience to animate from the start of the current level: existing
            // exp plus stage exp plus its bonus. For example, 30 exp, stage 40 and ExpValue 0.5
            // give 90.
            var remainder = prev + PlusExp + PlusExp * ExpValue;
            var lv = _Lv;
            Lv.text = "Lv." + lv.ToString();
            AData levelTableData = LevelTable.GetLevelTable(lv);
            AData Chartd = GameDataRepository.Inst.GetCharacterTableData(mServant.tableID);
            float MaxLv = Chartd.GetValueInt(CharacterTableKey.max_lv);

            var max = (float)levelTableData.GetValueInt(LevelTableKey.exp);


            var cur = fullWidth * (prev / max);
            var dest = fullWidth * (remainder / max);
            // speed is fixed here, so the first fill takes about two seconds, and later levels
            // reuse the same rate.
            var speed = (dest - cur) / 2f;



            ExpBar.width = (int)cur;

            // Nothing animates at the character's max level. At the team level it also stops when
            // that is the player max or the exp already fills the level.
            if (lv >= MaxLv)
            {
                yield break;
            }
            if (mTeamLevel == lv)
            {
                if (lv >= Torvaria.Define.Value.PlayerMaxLv)
                {
                    yield break;
                }
                var tempTd = LevelTable.GetLevelTable(lv);
                var tempMax = (float)tempTd.GetValueInt(LevelTableKey.exp);
                if (_Exp >= tempMax)
                {
                    yield break;
                }
            }

            yield return new WaitForSeconds(1);
            while (true)
            {
                // Each pass fills toward remainder's share of this level, capped at a full bar.
                // With remainder 90 and max 100, the bar stops at 90% of fullWidth.
                dest = fullWidth * Mathf.Min(1f, (remainder / max));

                while (true)
                {
                    cur += Time.deltaTime * speed;
                    // The percentage text follows the moving width and is clamped at 100.
                    var Per = (int)((float)cur / (float)fullWidth * 100);
                    if (Per >= 100)
                    {
                        Per = 100;
                    }

                    PerExp.text = Per.ToString() + "%";

                    if (cur > dest)
                    {
                        ExpBar.width = (int)(dest);
                        break;
                    }
                    ExpBar.width = (int)(cur);

                    yield return null;
                }

                // Subtracting this level's total shows whether experience spills into the next
                // level; a negative result means the bar ended inside this level.
                remainder -= max;
                if (remainder < 0)
                {
                    yield break;
                }

                var LV = lv + 1;
                // A level-up that would pass the team level stops instead with a full bar at 100%.
                if (mTeamLevel < LV && mTeamLevel == lv)
                {
                    PerExp.text = "100%";
                    ExpBar.width = (int)fullWidth;

                    yield break;
                }

                SetEffect();
                Lv.text = "Lv." + (++lv).ToString();
                // Row 4 of the contents table supplies open_level_1; when the team level is at or
                // above it, the servant is flagged IsUpdata.
                AData Td = GameDataRepository.Inst.GetContentsInfoTableData(4);
                var PvPLv = Td.GetValueInt("open_level_1");
                if (References._GamerData.teamLevel >= PvPLv)
                {
                    mServant.IsUpdata = true;
                }

                // Filling the level exactly, or reaching the player max, ends on an empty bar at
                // the new level.
                if (remainder == 0)
                {
                    ExpBar.width = 0;
                    PerExp.text = "0%";
                    yield break;
                }
                if (lv >= Torvaria.Define.Value.PlayerMaxLv)
                {
                    ExpBar.width = 0;
                    PerExp.text = "0%";
                    yield break;
                }
                // Otherwise the next level's total becomes max and filling restarts from zero with
                // what is left. For example, remainder 150 over max 100 leaves 50 for the next
                // level.
                levelTableData = LevelTable.GetLevelTable(lv);
                cur = 0;
                max = (float)levelTableData.GetValueInt(LevelTableKey.exp);
            }
        }
    }
}
