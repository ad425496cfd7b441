using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;
using Lean;
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 파수병 궁극기의 대상 고르기.
	/// Start 로 시작하면 손가락 입력(누름/끌기/뗌)으로 대상(오브젝트 또는 지형 위치)을 고르고,
	/// 손가락을 떼면 시전자가 그 대상에게 궁극기를 쓴다.
	/// Start 의 인자 : [0] 시전자(ActionAgent), [1] 게이지 가득 표시(GameObject),
	///                 [2] 사용했을 때(BaseDelegateParams (시전자)), [3] 궁극기를 쓸 때(BaseDelegateParams (시전자)).
	/// </summary>
	public abstract class AUltimateSkillProcessor
	{
		#region PROTECTED_MEMBERS
		protected ActionAgent caster;

		/// <summary>
		/// 시전자 -> 대상 표시 FX.
		/// </summary>
		protected Hashtable targetFXs = new Hashtable();

		protected abstract Vector3 GetDestPos();
		protected abstract void OnStart();
		protected abstract void ProcessInputDown(LeanFinger _finger);
		protected abstract void ProcessInputDrag(Vector3 _point);
		protected abstract void ProcessInputUp(Vector3 _point);
		protected abstract void OnPrepareUltimateSkill();

		/// <summary>
		/// 궁극기를 사용한 것으로 친다. (게이지를 비운다)
		/// </summary>
		protected void Used(ActionAgent _caster)
		{
			if(gaugeFull != null)
			{
				gaugeFull.SetActive(false);
			}
			if(onUsed != null)
			{
				onUsed(_caster);
			}
		}
		#endregion PROTECTED_MEMBERS

		GameObject gaugeFull;
		Util.BaseDelegateParams onUsed;
		Util.BaseDelegateParams onPlay;
		bool listening;

		public void Start(params object[] _params)
		{
			// Starting again while a caster is held cancels the old selection first, so its FXs
			// are destroyed and its callbacks dropped.
			if(caster != null)
			{
				SetCancel();
			}

			// _params[0] is read without a length check, so an empty array throws; a
			// non-ActionAgent gives null.
			caster = _params[0] as ActionAgent;
			gaugeFull = _params.Length > 1 ? _params[1] as GameObject : null;
			onUsed = _params.Length > 2 ? _params[2] as Util.BaseDelegateParams : null;
			onPlay = _params.Length > 3 ? _params[3] as Util.BaseDelegateParams : null;

			// With no caster nothing is subscribed, so the processor stays idle until the next
			// Start.
			if(caster == null)
			{
				return;
			}

			OnStart();
			Listen(true);
		}

		/// <summary>
		/// 지금 대상을 고르고 있는 시전자인지.
		/// </summary>
		public bool Contains(ActionAgent _agent)
		{
			return caster != null && caster == _agent;
		}

		/// <summary>
		/// 고르기를 그만둔다. (궁극기는 쓰지 않는다)
		/// </summary>
		public void SetCancel()
		{
			Listen(false);
			RemoveTargetFXs();
			caster = null;
			gaugeFull = null;
			onUsed = null;
			onPlay = null;
		}

		/// <summary>
		/// 대상 표시 FX 를 모두 지운다.
		/// </summary>
		public void RemoveTargetFXs()
		{
			foreach(object fx in targetFXs.Values)
			{
				GameObject go = fx as GameObject;
				if(go != null)
				{
					Object.Destroy(go);
				}
			}
			targetFXs.Clear();
		}

		void Listen(bool _on)
		{
			// Keeps the handlers subscribed at most once; a second += would run each handler twice
			// per touch.
			if(listening == _on)
			{
				return;
			}
			listening = _on;

			if(_on)
			{
				LeanTouch.OnFingerDown += OnFingerDown;
				LeanTouch.OnFingerSet += OnFingerSet;
				LeanTouch.OnFingerUp += OnFingerUp;
			}
			else
			{
				LeanTouch.OnFingerDown -= OnFingerDown;
				LeanTouch.OnFingerSet -= OnFingerSet;
				LeanTouch.OnFingerUp -= OnFingerUp;
			}
		}

		void OnFingerDown(LeanFinger _finger)
		{
			if(caster == null)
			{
				return;
			}
			ProcessInputDown(_finger);
		}

		void OnFingerSet(LeanFinger _finger)
		{
			if(caster == null)
			{
				return;
			}
			// Frames where the finger did not move are ignored.
			if(_finger.ScreenDelta.sqrMagnitude <= 0f)
			{
				return;
			}
			ProcessInputDrag(_finger.ScreenPosition);
		}

		void OnFingerUp(LeanFinger _finger)
		{
			if(caster == null)
			{
				return;
			}
			ProcessInputUp(_finger.ScreenPosition);
			Fire();
		}

		/// <summary>
		/// 고른 대상에게 궁극기를 쓴다.
		/// </summary>
		void Fire()
		{
			// Copies are taken because the fields are cleared before the skill plays, and play
			// must still run afterwards.
			ActionAgent agent = caster;
			Util.BaseDelegateParams play = onPlay;

			// Unsubscribe first so no later finger event reaches this selection.
			Listen(false);

			// A missing or non-actable caster cancels instead of firing.
			if(agent == null || agent.gameObject == null || !agent.IsActable())
			{
				SetCancel();
				return;
			}

			// Runs while caster and target FXs are still set.
			OnPrepareUltimateSkill();

			// State is cleared before the skill plays, so Contains is false and a Start made from
			// the callbacks begins fresh.
			RemoveTargetFXs();
			caster = null;
			gaugeFull = null;
			onUsed = null;
			onPlay = null;

			// AI-driven agents go through their controller; others stop the current action and
			// play the table's ultimate skill directly.
			AIController ai = agent.GetComponent<AIController>();
			if(ai != null)
			{
				ai.ForceUltimateSkill();
			}
			else
			{
				AData ud = CharacterTable.GetUltimateSkill(agent.TableData);
				agent.GetAC().Stop();
				agent.GetAC().Play(ud);
			}

			if(play != null)
			{
				play(agent);
			}
		}
	}
}
