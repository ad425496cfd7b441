/*
 * A row showing a skill title with optional current and increased amounts. Either Init overload
 * fills the labels, and SetEffect spawns an effect at mEffectPotion's position, moved recursively
 * to the Default layer.
 */
using UnityEngine;

namespace Torvaria{
public class GuardianSkillDescSlot : MonoBehaviour {

	public UILabel mTitle;
	public UILabel mAmount;
	public UILabel mUpAmount;
	public GameObject mEffect;
	public Transform mEffectPotion;

	public GuardianSkillDescSlot(){
		
	}

	public void Init(string _Title, string _Amount, string _UpAmount){
		mTitle.text = _Title;
		mAmount.text = _Amount;
		mUpAmount.text = _UpAmount;
	}

	public void Init(string _Title){
		mTitle.text = _Title;
	}

	public void SetEffect()
	{
		GameObject effect = Instantiate(mEffect, mEffectPotion.position, new Quaternion()) as GameObject;
		References.ChangeLayersRecursively(effect.transform,"Default");
	}
}
}
