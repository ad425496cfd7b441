/*
 * Spawns the servant upgrade, rarity, level-up, equip and star-grade effects and plays their
 * sounds. Some effects are spawned at once. Others wait in coroutines: equip effects are staggered
 * by slot index, and the star particle follows the star prefab. Prefabs that carry
 * ServantUpgadeEffectUI are handed the data they show.
 */
using static Fensanix.ANewGDR;
using Fensanix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
    public class ServantEffectUI : MonoBehaviour
    {
        public GameObject mUpGradeEffect;
        public Transform mEffectEquip;
        public Transform mEffectParticleSystemForRarity;
        public GameObject mEffectParticleSystemForLevelUp; 

        public GameObject mStarEffect;
        public Transform[] mStartFxEffect;
        public Transform mStartFxEffectTrans;

        public Transform mEffectParticleSystemForGrade;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
      
        /// <summary>
        /// Several calls with rising _Index give a cascade of equip effects, one each 0.1 seconds.
        /// </summary>
        public void CreateUpgradeEffect(Transform _Slots, Servant _Guaridan, int _Index)
        {
            StartCoroutine(SetEquipParticle(_Slots, _Guaridan, _Index));
        }

        public void SetRarityParticleEffect(Transform _Pos)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianRarity);
            var effect = Instantiate<Object>(mEffectParticleSystemForRarity, _Pos.position, new Quaternion()) as GameObject;
        }

        public GameObject SetLevelEffect(Transform _Pos)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianRarity);
            var effect = Util.InstantiatePrefab(mEffectParticleSystemForLevelUp, _Pos);
            References.ChangeLayersRecursively(effect.transform, "DefaultFX");
            return effect;
        }

        /// <summary>
        /// The effect prefab is placed at a fixed local position under this transform, and the
        /// rarity sound comes 1.5 seconds after the effect appears.
        /// </summary>
        public GameObject CreateUpgradeEffect(ServantSlot[] _Slots, ServantUpgadeEffectUI.DelegateRefresh _Refresh)
        {  
            StartCoroutine(SetRarityParticle());
            var effect = Util.InstantiatePrefab(mUpGradeEffect, transform);
            effect.transform.localPosition = new Vector3(-186.02f, 218.0f, 1.0f);
            effect.GetComponent<ServantUpgadeEffectUI>().SetUpgradeEffect(_Slots, _Refresh);

            return effect;
        }

        public GameObject CreateStartEffect(Servant _Servant)
        {
            return CreateStartEffect(_Servant, null, null);
        }

        /// <summary>
        /// A null _pos places the star effect at a default local position. A null _gradeEffectPos
        /// skips the grade particle.
        /// </summary>
        public GameObject CreateStartEffect(Servant _Servant, Transform _pos, Transform _gradeEffectPos)
        {
            var obj = (GameObject)Util.InstantiatePrefab(mStarEffect, transform);

            if (_pos != null)
            {
                obj.transform.localPosition = _pos.localPosition;
            }
            else
            {
                obj.transform.localPosition = new Vector3(35f, 260.0f, 1.0f);
            }
            
            // Grade is 1-based and the star index is 0-based, so a grade-3 servant shows star 2;
            // grade must be at least 1.
            obj.GetComponent<ServantUpgadeEffectUI>().SetStarEffect(_Servant.grade - 1);

            if (_gradeEffectPos != null)
            {
                Instantiate(this.mEffectParticleSystemForGrade, _gradeEffectPos.position, new Quaternion());
            }
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianRarity);

            // The particle prefab is picked by mStartFxEffect[grade-1], so that array needs an
            // entry for each grade.
            StartCoroutine(SetStarParticle(_Servant.grade, obj.transform.position));
            return obj;
        }
  
        IEnumerator SetEquipParticle(Transform _Slots, Servant _Guaridan,int _Index)
        {
            // For example, index 3 waits 0.3 seconds and index 0 spawns at once.
            yield return new WaitForSeconds(0.1f * _Index);
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianRarity);
          
            Instantiate(mEffectEquip, _Slots.position, new Quaternion());
        }

        IEnumerator SetRarityParticle()
        {
            yield return new WaitForSeconds(1.5f);
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianRarity);
        }
  
        IEnumerator SetStarParticle(int _Grade, Vector3 _Pos)
        {
            yield return new WaitForSeconds(0.3f);
            Instantiate(mStartFxEffect[_Grade - 1], _Pos, new Quaternion());
        }
    }
}
