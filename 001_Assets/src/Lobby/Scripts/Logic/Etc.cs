/*
 * Provides two lobby helpers: Clock turns second counts into mm:ss countdown text, and EquipSlot
 * shows one equipment or evolution-essence icon with its frame, new mark, selection and count.
 * Clock's parameterless GetTime also advances current when the time runs out, and EquipSlot
 * forwards taps to a delegate registered beforehand.
 */
using System;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class Clock : MonoBehaviour
    {
        public int current;
        public int currentMax;

        public double uDateTime;
        public double uNowTime;
        public float limitSecondTime;

        /// <summary>
        /// Returns empty once current reaches currentMax. Otherwise uDateTime is the remaining
        /// seconds, e.g. 125 gives minute 2 and seconds 5, shown as "02[BDBDBD]:[FFFFFF]05" with a
        /// grey colon. At zero or below it moves current up by one, clamped to currentMax, and
        /// returns empty.
        /// </summary>
        public string GetTime ()
        {
            string returnTime = "";
            if (current >= currentMax)
            {
                returnTime = "";
            }
            else
            {
                float rTime = 0f;
                rTime = (float)(uDateTime);
                float deltax = limitSecondTime - rTime;

                if (rTime > 0)
                {
                    int minute = Mathf.FloorToInt (rTime / 60f);
                    int seconds = Mathf.FloorToInt (rTime - minute * 60);
  
                    returnTime = string.Format ("{0:00}"+"[BDBDBD]"+":"+"[FFFFFF]"+"{1:00}", minute, seconds);
                }
                else
                {
                    current = Mathf.Clamp (current + 1, 0, currentMax);
                    returnTime = "";
                }
            }
            return returnTime;
        }

        /// <summary>
        /// Plain mm:ss with no colour tags. Minutes are not wrapped into hours, so 3725 gives
        /// "62:05", and a negative count gives an empty string.
        /// </summary>
        public string GetTime (int _second)
        {
            string returnTime = "";
            float rTime = float.Parse(_second.ToString());
            if (rTime >= 0)
            {
                int minute = Mathf.FloorToInt(rTime / 60f);
                int seconds = Mathf.FloorToInt(rTime - minute * 60);

                returnTime = string.Format("{0:00}:{1:00}", minute, seconds);
            }
            return returnTime;
        }
    }

    public class ContentsUI : IContentsData
    {

    }

    /// <summary>
    /// 장비 정보 슬롯, PieceBox 포함
    /// </summary>
    public class EquipSlot : MonoBehaviour
    {
        public UISprite frame;
        public UISprite icon;
        public GameObject newMark;
        public GameObject select;
        public UILabel accum;
        Util.BaseDelegateParams eventOnTab;
        object[] paramsForEventOnTab;

        /// <summary>
        /// Stores one tap handler and its arguments; a later call replaces both, and OnTab passes
        /// the stored array as it is.
        /// </summary>
        public void RegisterEventOnTab(Util.BaseDelegateParams _event, params object[] _params)
        {
            eventOnTab = _event;
            paramsForEventOnTab = _params;
        }

        public void InitEvolutionEssence(string _icon)
        {
            // Expects "grade,sprite", e.g. "3,gem" gives frame "Piecebox03" and icon "gem". A
            // string without exactly one comma fails CheckCondition, and a non-numeric grade makes
            // Convert throw.
            string[] icons = _icon.Split(',');
            Util.CheckCondition(icons.Length == 2);

            frame.spriteName = "Piecebox" + Convert.ToInt32(icons[0]).ToString("00");
            icon.spriteName = icons[1];
            newMark.SetActive(false);
            Release();
        }
        public void InitEquip(string _icon)
        {
            InitEquip(_icon, false);
        }
        public void InitEquip(string _icon, bool _superior)
        {
            InitEquip(_icon, _superior, false);
        }
        public void InitEquip(string _icon, bool _superior, bool _new)
        {
            InitEquip(_icon, _superior, _new, false);
        }
        /// <summary>
        /// The shorter overloads pass false for each missing flag. Only a true superior flag
        /// changes the frame, and only false flags change the new mark and selection, so a reused
        /// slot otherwise keeps its earlier state.
        /// </summary>
        public void InitEquip(string _icon, bool _superior, bool _new, bool _select)
        {
            icon.spriteName = _icon;
            if (_superior)
                frame.spriteName = "goldbox";
            if (!_new)
                newMark.SetActive(false);
            if (!_select)
                Release();
        }
        public void Select()
        {
            select.SetActive(true);
        }
        public void Release()
        {
            select.SetActive(false);
        }
        public void OnTab()
        {
            if (eventOnTab != null)
            {
                eventOnTab(paramsForEventOnTab);
            }
        }
        public void SetCount(int _count)
        {
            // Shows the count label, e.g. 5 as "X5"; nothing here hides it again.
            accum.gameObject.SetActive(true);
            accum.text = "X" + _count.ToString();
        }
    }
 }
