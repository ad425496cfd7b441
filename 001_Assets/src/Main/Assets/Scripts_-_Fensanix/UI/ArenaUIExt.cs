/*
 * Drives the arena battle HUD: team headers with icon, name, rank, score marks and an HP gauge,
 * plus one clickable portrait per listed agent. Init hooks the global Stat events, stores both
 * teams and the preset outcome, then builds the portraits; SetTeamInfo fills the headers. Every HP
 * change recomputes each team's average HP into its gauge. The damage hook uses the winning side's
 * average to scale damage toward that outcome. OnDestroy removes both hooks.
 */
using Fensanix;
using static Fensanix.Util;

using System.Collections;
using UnityEngine;

namespace Torvaria
{
	public class ArenaUIExt : MonoBehaviour
	{
		public string						portPrefabPath;
		public Transform[]					portParents;
		public TeamHPInfo					allyTeamInfo;
		public TeamHPInfo					enemyTeamInfo;

		/// <summary>
		/// Portrait components in the same order as targetAgents, so one click index maps to both.
		/// </summary>
		private ArrayList					charPortUIs		= new ArrayList();
		private ArrayList					ally;
		private ArrayList					enemy;
		private ArrayList					targetAgents;
		/// <summary>
		/// Outcome fixed at Init; true means the ally side is to win, and the damage hook reads it
		/// on every hit.
		/// </summary>
		private bool						win;
		/// <summary>
		/// Team averages of HPRate as last written to the gauges; SetEvents resets them to 1 so the
		/// damage hook starts from full health.
		/// </summary>
		private float						allyHPRate		= 1f;
		private float						enemyHPRate		= 1f;

		#region Init
		[System.Serializable]
		public class TeamHPInfo
		{
			public UISprite					userIcon;
			public UILabel					userID;
			public UILabel					rank;
			public GameObject				scoreMarkRoot;
			public GameObject[]				scoreMark;
			public UISprite					hpGauge;

			public void InitScoreMarkFXs()
			{
				foreach (var item in scoreMark)
					item.SetActive(false);
			}

			/// <summary>
			/// Lights the first unlit score mark, so successive wins fill the marks in order; once
			/// all are lit a call does nothing.
			/// </summary>
			public void Win()
			{
				for (var i = 0; i < scoreMark.Length; i++)
				{
					if (scoreMark[i].activeSelf)
						continue;

					scoreMark[i].SetActive(true);
					return;
				}
			}
		}

		public void Init(
			ArrayList _ally,
			ArrayList _enemy,
			ArrayList _target,
			ArrayList _targetEvents,
			bool _win)
		{
			// Hooks go in first so the cached rates are reset; ally and enemy must be set before
			// any HP change reaches OnChangeHP.
			SetEvents();

			ally		= _ally;
			enemy		= _enemy;
			win			= _win;

			InitPort(_target, _targetEvents);
		}

		public void SetTeamInfo(
			PvPUI.Match _src)
		{
			// The plain PvP match hides both teams' score marks, while the SuperiorPvPUI overload
			// below shows them.
			SetAllyTeamInfo(false);
			
			enemyTeamInfo.userIcon.spriteName	= _src.mIcon;
			enemyTeamInfo.userID.text			= References._GamerData.GetShorter(_src.mNickName);
			enemyTeamInfo.rank.text				= _src.mRank.ToString() + " " + StringTable.Get("$$Rank");
			enemyTeamInfo.scoreMarkRoot.SetActive(false);
			enemyTeamInfo.hpGauge.fillAmount	= 1f;
		}

		public void SetTeamInfo(
			SuperiorPvPUI.Match _src)
		{
			SetAllyTeamInfo(true);
			
			enemyTeamInfo.userIcon.spriteName	= _src.mIcon;
			enemyTeamInfo.userID.text			= References._GamerData.GetShorter(_src.mNickName);
			enemyTeamInfo.rank.text				= _src.mRank.ToString() + " " + StringTable.Get("$$Rank");
			enemyTeamInfo.scoreMarkRoot.SetActive(true);
			enemyTeamInfo.hpGauge.fillAmount	= 1f;
		}

		public void SetResult(
			bool _win)
		{
			if (_win)
			{
				allyTeamInfo.Win();
			}
			else
			{
				enemyTeamInfo.Win();
			}
		}

		private void SetAllyTeamInfo(
			bool _superior)
		{
			allyTeamInfo.userIcon.spriteName	= References.GetIconName(References._GamerData.iconName);
			allyTeamInfo.userID.text			= References._GamerData.GetShorter(References._GamerData.userId);
			allyTeamInfo.rank.text				= References._GamerData.MyRanking.ToString() + " " + StringTable.Get("$$Rank");
			allyTeamInfo.scoreMarkRoot.SetActive(_superior);
			allyTeamInfo.hpGauge.fillAmount		= 1f;
		}

		/// <summary>
		/// Reached by name through the trigger added in SetClickEvent; _param is the portrait's
		/// index into targetAgents.
		/// </summary>
		private void OnClick(
			int	_param)
		{
			UpdatePortSelectFX(targetAgents[_param] as ActionAgent);
		}

		private void SetClickEvent(
			CharacterPortUI	_ui,
			int				_index)
		{
			// The trigger calls the method named "OnClick" on this object with data as its
			// argument, so renaming OnClick breaks portrait clicks.
			var p		= _ui.characterIcon.gameObject.AddComponent<NGUI.UIEventTriggerParamInt>();
			p.target	= gameObject;
			p.method	= "OnClick";
			p.data		= _index;
		}

		private void InitPort(
			ArrayList	_target,
			ArrayList	_events)
		{
			targetAgents				= _target;

			charPortUIs.Clear();

			// Every parent is emptied, even those beyond the new target count, so portraits from
			// an earlier Init do not remain.
			for (var i = 0; i < portParents.Length; i++)
				portParents[i].SafeDestroyAllTransform();

			// Target i goes under portParents[i] and pairs with _events[i]; portParents and
			// _events need at least as many entries as _target.
			for(int i = 0; i < _target.Count; i++)
			{
				var port	= Util.InstantiateResource(
								portPrefabPath,
								portParents[i]).GetComponent<CharacterPortUI>();
				charPortUIs.Add(port);
				SetClickEvent(port, i);

				port.Init(
					_target[i] as ActionAgent,
					_events[i] as ABaseGaugeEvent);
			}
		}

		#endregion

		public void UpdatePortSelectFX(
			ActionAgent	_select)
		{
			// An agent that cannot act is not selectable, so every portrait keeps its current
			// selection.
			if (!_select.IsActable())
				return;

			foreach (CharacterPortUI item in charPortUIs)
			{
				item.CheckSelect(_select);
			}
		}

		#region ArenaStat Event

		void SetEvents()
		{
			// Removing before adding keeps a repeated Init from subscribing twice; the damage
			// changer is a single assigned delegate, so it replaces any earlier one.
			Stat.globalEventOnChangeHP				-= OnChangeHP;
			Stat.globalEventOnChangeHP				+= OnChangeHP;
			Stat.globalEventDecAmountChanger		= OnReturnFinalDamage;
			allyHPRate								= 1f;
			enemyHPRate								= 1f;
		}

		void ReleaseEvents()
		{
			Stat.globalEventDecAmountChanger	= null;
			Stat.globalEventOnChangeHP			-= OnChangeHP;
		}

		void OnDestroy()
		{
			ReleaseEvents();
		}

		float UpdateHPGauge(
			UISprite	_s,
			ArrayList	_targets)
		{
			float		_total				= 0f;

			foreach (ActionAgent _char in _targets)
				_total							+= _char._Stat.HPRate;

			// The gauge is the mean HPRate of the team, e.g. rates 1, 0.5 and 0 give 0.5; the
			// value is also returned for the cached rate.
			return	_s.fillAmount					= _total / _targets.Count;
		}

		void OnChangeHP(
			params object[]					_params)
		{
			allyHPRate							= UpdateHPGauge(allyTeamInfo.hpGauge, ally);
			enemyHPRate							= UpdateHPGauge(enemyTeamInfo.hpGauge, enemy);
		}

		float GetWinnerHPRage()
		{
			if (win)
				return allyHPRate;

			return enemyHPRate;
		}

		/// <summary>
		/// True when the victim stands on the side the preset outcome favours: an ally when win is
		/// true, an enemy when it is false.
		/// </summary>
		bool IsBuff(
			bool	_ally)
		{
			if (_ally == true)
			{
				if (win == true)
					return true;
				else
					return false;
			}
			else
			{
				if (win == true)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// return final damage.
		/// </summary>
		/// <param name="_params">_params[0] = victim, _params[1] = damage</param>
		float OnReturnFinalDamage(
			params object[]			_params)
		{
			var victim				= _params[0] as Stat;
			var damage				= (float)_params[1];
			var victimAlly			= victim.Agent.IsAlly();

			// Bands on the winning side's average HP: the lower it falls, the more that side's
			// damage taken shrinks and the other side's grows; at 0.7 or above damage is
			// unchanged.
			var r					= GetWinnerHPRage();

			if (r < 0.15f)
			{
				// Example: damage 100 with r at 0.1 gives 30 to 35 for a favoured victim and 198
				// to 203 for a victim on the other side.
				if (IsBuff(victimAlly))
					return damage - damage * Random.Range(0.65f, 0.7f);
				else
					return damage + damage * Random.Range(0.98f, 1.03f);
			}
			else if (r < 0.3f)
			{
				if (IsBuff(victimAlly))
					return damage - damage * Random.Range(0.45f, 0.5f);
				else
					return damage + damage * Random.Range(0.75f, 0.8f);
			}
			else if (r < 0.5f)
			{
				if (IsBuff(victimAlly))
					return damage - damage * Random.Range(0.26f, 0.32f);
				else
					return damage + damage * Random.Range(0.45f, 0.5f);
			}
			else if (r < 0.7f)
			{
				if (IsBuff(victimAlly))
					return damage - damage * Random.Range(0.1f, 0.15f);
				else
					return damage + damage * Random.Range(0.2f, 0.25f);
			}

			return damage;
		}
		#endregion
	}
}
