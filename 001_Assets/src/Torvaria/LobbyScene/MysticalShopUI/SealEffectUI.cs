/*
 * Plays the item-combine effect. It spawns a mix prefab chosen by how many items are combined and
 * fills it with their levels, then plays a sound and a particle effect at a set target after a
 * delay that grows with that count.
 */
using static Fensanix.ANewGDR;
using Fensanix;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Torvaria
{
	public class SealEffectUI : MonoBehaviour
	{
		public GameObject[] mItemMixEffect;
		public Transform mItemMixEffectTrans;

        public Transform effectParticleSystemForCombineMain = null;

         //아이템 결속효과가 종료되면 이펙트를 그리기위한 트랜스폼입니다.
        public Transform effectTargetForCombineMain = null;


		public void CreateItemMixEffect(int _Size, int[] _ItemLv)
		{
			// _Size chooses prefab _Size-1, so it must be from 1 to mItemMixEffect.Length.
			GameObject obj = Util.InstantiatePrefab(mItemMixEffect[_Size - 1], mItemMixEffectTrans);
			obj.GetComponent<ServantUpgadeEffectUI>().SetItemMixEffect(_Size, _ItemLv); 

            StartCoroutine(SetMixParticle(_Size));
		}  

	    IEnumerator SetMixParticle(int _Size)
        {
            // The delay is _Size × 0.225 seconds, so 4 items wait 0.9 seconds.
            yield return new WaitForSeconds(_Size * 0.15f * 1.5f);
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianWear);
            Instantiate(effectParticleSystemForCombineMain, effectTargetForCombineMain.position, new Quaternion());
        }
	}
}
