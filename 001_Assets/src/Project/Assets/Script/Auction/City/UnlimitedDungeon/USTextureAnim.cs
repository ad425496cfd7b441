/*
 * Shows an ultimate-skill banner for a character. Show enables this object and exactly one of four
 * texture objects. Select picks it: the player gets its own texture, and other owners get one by
 * their ultimate skill type. ShowText spawns an effect and writes the skill name into the label.
 * Reset restarts the chosen texture's tween, which Show stops for the two targeted types.
 */
using UnityEngine;
using static Fensanix.ANewGDR;
using Fensanix;
using static Fensanix.Util;

namespace Torvaria
{
	public class USTextureAnim : MonoBehaviour {
		public SetLayerOnEnable usCam;

		public GameObject texHero;
		public GameObject texOne;
		public GameObject texTwoCharacter;
		public GameObject texTwoTerrain;

		public GameObject fx;
		public GameObject simpleFX;

		public UILabel text;
		public Transform fxParent;
		/// <summary>
		/// Filled in Awake from the four texture fields so HideAll can switch them all off
		/// together.
		/// </summary>
		private GameObject[] list = null;

		// Use this for initialization
		private void Awake ()
		{
			list = new GameObject[]		{texHero, texOne, texTwoCharacter, texTwoTerrain};
		}

		/// <summary>
		/// Deactivates and destroys every effect spawned under fxParent when this object is
		/// disabled.
		/// </summary>
		private void OnDisable () {
			foreach (Transform child in fxParent)
			{
				child.gameObject.SetActive (false);
				Destroy (child.gameObject);
			}
		}

		private void HideAll ()
		{
			foreach (GameObject obj in list)
				obj.SetActive (false);
		}

		/// <summary>
		/// The player gets texHero. Every other owner must have one of the three ultimate skill
		/// types, or this throws.
		/// </summary>
		private GameObject Select (ActionAgent _owner)
		{
			if (References.Inst.pc.PlayerGameObject == _owner.gameObject)
				return texHero;
			UltimateSkillType _ultType = CharacterTable.GetUltimateSkillType (_owner.TableData);
			switch (_ultType)
			{
				case UltimateSkillType.Immediately:
					return texOne;
				case UltimateSkillType.TerrainTarget:
					return texTwoTerrain;
				case UltimateSkillType.ObjectTarget:
					return texTwoCharacter;
				default:
					throw new System.Exception ();
			}
		}

		public void ShowText (ActionAgent _owner)
		{
			ShowText (_owner, this.fx, this.fxParent);
		}

		public void ShowText (ActionAgent _owner, GameObject _fxPrefab, Transform _fxParent)
		{
			Util.InstantiatePrefab (_fxPrefab, _fxParent);
			AData _actData = CharacterTable.GetUltimateSkill (_owner.TableData);
			text.text = StringTable.GetSkillText (_actData.GetValueInt (SkillTableKey.act_id), SkillTableKey.name,_actData);
			text.transform.parent.gameObject.SetActive (true);
		}

		public void Show (ActionAgent _owner)
		{
			gameObject.SetActive (true);
			HideAll ();

			GameObject obj = Select (_owner);
			obj.SetActive (true);
			if ((obj == texTwoCharacter) || (obj == texTwoTerrain))
				obj.GetComponent<NGUI.ResetTweenerOnEnable> ().Stop ();
		}

		public void Reset (ActionAgent _owner)
		{
			Select (_owner).GetComponent<NGUI.ResetTweenerOnEnable>().Go();
		}
	}

}
