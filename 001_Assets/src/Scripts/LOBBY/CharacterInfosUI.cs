/*
 * Holds the info panels shown above the lobby party characters. At Awake it fills the array out to
 * MaxCharacters, cloning the first panel under the same parent for each missing or null slot.
 * AllInActive hides every panel.
 */
using UnityEngine;

namespace Torvaria
{
    //로비에 서 있는 파티 캐릭터들(0: 영웅, 1~: 가디언) 위의 정보 표시 묶음
    public class CharacterInfosUI : MonoBehaviour
    {
        //영웅 1 + 가디언 4
        public const int MaxCharacters = 5;

        public CharacterInfo[] characterInfos;

        void Awake()
        {
            //자리마다 하나씩 있어야 한다.. 모자라면 첫 번째 것을 복사해 채운다.
            if (characterInfos == null || characterInfos.Length == 0 || characterInfos[0] == null || characterInfos.Length >= MaxCharacters)
            {
                // Nothing is filled when there is no usable first panel or when the array already
                // has MaxCharacters entries or more.
                return;
            }

            // Example: with two panels set, slots 2, 3 and 4 become clones of panel 0, named with
            // the index appended. A null entry inside the existing length is also replaced by a
            // clone.
            CharacterInfo[] infos = new CharacterInfo[MaxCharacters];
            for (int i = 0; i < MaxCharacters; ++i)
            {
                if (i < characterInfos.Length && characterInfos[i] != null)
                {
                    infos[i] = characterInfos[i];
                }
                else
                {
                    GameObject go = Fensanix.Util.InstantiatePrefab(characterInfos[0].gameObject, characterInfos[0].transform.parent);
                    go.name = characterInfos[0].name + i.ToString();
                    infos[i] = go.GetComponent<CharacterInfo>();
                }
            }
            characterInfos = infos;
        }

        public void AllInActive()
        {
            if (characterInfos == null)
            {
                return;
            }

            foreach (CharacterInfo info in characterInfos)
            {
                if (info != null)
                {
                    info.Hide();
                }
            }
        }
    }
}
