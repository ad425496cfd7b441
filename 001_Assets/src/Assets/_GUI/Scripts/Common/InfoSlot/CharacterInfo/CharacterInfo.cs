/*
 * Shows one character's name, level, grade stars and buff/debuff counts. The static helpers fill
 * any matching widgets passed in and need no instance; Show and Refresh use them to fill this
 * object's own widgets from a Servant, while buff and debuff are set only through the helpers.
 * Hide clears the stored target and servant and turns the object off.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    //캐릭터 한 명의 정보 표시 (이름, 레벨, 등급 별, 버프/디버프 수).. 로비에서는 서 있는 캐릭터 위에 뜨고,
    //전투 화면(RefInGameUI)에서는 같은 모양의 위젯을 정적 함수들로 채운다.
    public class CharacterInfo : MonoBehaviour
    {
        public UILabel      charName;
        public UILabel      level;
        public UIGrid       grid;
        public UISprite[]   _stars;
        public UILabel      buff;
        public UILabel      debuff;

        private GameObject  mTarget;
        private Servant     mServant;

        public Servant servant { get { return mServant; } }
        public GameObject target { get { return mTarget; } }

        #region 위젯 채우기
        //등급만큼 별을 켠다
        public static void SetStar(int _Grade, UIGrid _Grid, UISprite[] _Stars)
        {
            if (_Stars != null)
            {
                for (int i = 0; i < _Stars.Length; ++i)
                {
                    if (_Stars[i] != null)
                    {
                        // Star i is on when i is below the grade: grade 3 with five sprites shows
                        // stars 0 to 2 and hides 3 and 4; a grade of zero or less shows none, and
                        // one above the count shows all.
                        _Stars[i].gameObject.SetActive(i < _Grade);
                    }
                }
            }
            if (_Grid != null)
            {
                // The grid lays out again after the visibility changes so the stars are placed to
                // match.
                _Grid.Reposition();
            }
        }

        public static void SetLevel(int _Level, UILabel _Label)
        {
            if (_Label != null)
            {
                _Label.text = "Lv." + _Level.ToString();
            }
        }

        //걸린 버프 수 (없으면 비운다)
        public static void SetBuff(int _Count, UILabel _Label)
        {
            if (_Label != null)
            {
                // A count of zero or less clears the text and hides the label.
                _Label.text = (_Count > 0) ? _Count.ToString() : string.Empty;
                _Label.gameObject.SetActive(_Count > 0);
            }
        }

        public static void SetDebuff(int _Count, UILabel _Label)
        {
            if (_Label != null)
            {
                _Label.text = (_Count > 0) ? _Count.ToString() : string.Empty;
                _Label.gameObject.SetActive(_Count > 0);
            }
        }
        #endregion

        //_Target 캐릭터 오브젝트 위에 _Servant 의 정보를 띄운다
        public void Show(GameObject _Target, Servant _Servant)
        {
            mTarget = _Target;
            // A null servant hides the object, but the target is still stored and Refresh leaves
            // the widgets as they were.
            gameObject.SetActive(_Servant != null);
            Refresh(_Servant);
        }

        public void Refresh(Servant _Servant)
        {
            mServant = _Servant;
            if (mServant == null)
            {
                return;
            }

            Fensanix.ANewGDR.AData td = mServant.GetCharacterTableData();
            // Without a table row the old name stays, while the level and stars still update.
            if (charName != null && td != null)
            {
                charName.text = StringTable.GetCharacterText(mServant.tableID, CharacterTableKey.character_name, td);
            }
            SetLevel(mServant.level, level);
            SetStar(mServant.grade, grid, _stars);
        }

        public void Hide()
        {
            mTarget = null;
            mServant = null;
            gameObject.SetActive(false);
        }
    }
}
