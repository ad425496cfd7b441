/*
 * Plays a damaged animation when the agent loses HP while idle, then cross-fades back to idle once
 * that clip has run its full length. It listens to the stat's HP-change event while enabled.
 * animState marks a hurt clip in progress and blocks another from starting, and death, set once HP
 * reaches zero or below, stops both.
 */
using Fensanix;
using Fensanix.Action;
using System.Collections;
using UnityEngine;
namespace Torvaria
{
	public class MamanDamaged : MonoBehaviour
	{
		public string damagedName;
		public string idleName;
		private AnimationState animState;
		private bool death;
		private IEnumerator CoroutineOnEnable()
		{
			// The HP subscription is made one frame after enabling, not right away.
			yield return null;
			base.GetComponent<ActionAgentContainer>().Agent._Stat.eventOnChangeHP += new Util.BaseDelegateParams(this.OnChangeHP);
			yield break;
		}
		private void Start()
		{
		}
		private void OnEnable()
		{
			base.StartCoroutine(this.CoroutineOnEnable());
		}
		private void OnDisable()
		{
			base.GetComponent<ActionAgentContainer>().Agent._Stat.eventOnChangeHP -= new Util.BaseDelegateParams(this.OnChangeHP);
			this.animState = null;
		}
		private void Update()
		{
			if (this.death)
			{
				return;
			}
			if (this.animState == null)
			{
				return;
			}
			if (this.animState.time < this.animState.length)
			{
				return;
			}
			base.GetComponent<ActionAgentContainer>().Agent.CompGO.animation.CrossFade(this.idleName, 0.1f);
			this.animState = null;
		}
		private void OnChangeHP(params object[] _params)
		{
			// The third event argument is read as the HP change; any value above zero returns
			// early, so only zero or negative changes can start the animation.
			float num = (float)_params[2];
			AActionAgent agent = base.GetComponent<ActionAgentContainer>().Agent;
			if (agent._Stat.HP <= 0f)
			{
				this.death = true;
				return;
			}
			if (this.death)
			{
				return;
			}
			if (this.animState != null)
			{
				return;
			}
			if (num > 0f)
			{
				return;
			}
			if (agent.GetComponent<MamanController>().CurActionStep != MamanController.ActionStep.ActionIdle)
			{
				return;
			}
			if (agent.GetComponent<MamanController>().CurActionStep != MamanController.ActionStep.ActionIdle)
			{
				return;
			}
			Animation animation = agent.CompGO.animation;
			animation.Play(this.damagedName);
			this.animState = animation[this.damagedName];
		}
	}
}
