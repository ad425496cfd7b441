/*
 * Fills a character portrait from the character table. The icon and grade star are always set,
 * while the name, level and slot appear only when the level is above 0. Init(int) looks up the row
 * by ID and asserts that it exists.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class CharacterPortraitUI : MonoBehaviour
    {
        public UILabel charName;
        public UILabel lv;
        public GameObject slot;
        public UISprite star;

        public UISprite portrait;
        public GameObject select;

        public void Init(int _charID, int _lv)
        {
            AData td = GameDataRepository.Inst.GetCharacterTableData(_charID); 
            Util.CheckCondition(td != null, "Invalid Character ID: " + _charID); 
            Init(td, _lv); 
        }

        public void Init(AData _td, int _lv)
        {
            portrait.spriteName = _td.GetValue(CharacterTableKey.character_icon);
            // The sprite name is built from the grade; grade 3 gives "star3".
            star.spriteName = "star" + _td.GetValueInt(CharacterTableKey.grade); 
            // A level of 0 or below hides the name, level and slot, for a portrait-only display.
            if (_lv > 0)
            {
                charName.gameObject.SetActive(true);
                lv.gameObject.SetActive(true);
                slot.SetActive(true);
                charName.text = _td.GetValue(CharacterTableKey.character_name);
                lv.text = _lv.ToString();
            }
            else
            {
                charName.gameObject.SetActive(false);
                lv.gameObject.SetActive(false);
                slot.SetActive(false);
            }
        }

        public void Select(bool _sel)
        {
            select.SetActive(_sel);
        }
    }
}
