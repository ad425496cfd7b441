/*
 * Displays a skill card with portrait, icon, name and description, then hides it after duration
 * seconds. The card is filled either from an agent's current skill data or from a command event
 * raised by NewBattleInputSystem. Both paths end in the private Show, which stores Time.time as a
 * token so a later display restarts the hide timer.
 */
using Fensanix;
using static Fensanix.Util;

using UnityEngine;

namespace Torvaria
{
	public class BattleUI_SkillInfo : MonoBehaviour
	{
		public UISprite					portrait;
		public UISprite					skillIcon;
		public UILabel					skillName;
		public UILabel					skillDesc;
		public float					duration;
		private float					timeStamp;

		private void OnCheckHide(
			params object[]	_params)
		{
			// Hides only if no Show happened since this callback was scheduled, because a newer
			// call replaces timeStamp.
			if (timeStamp != (float)_params[0])
				return;

			gameObject.SetActive(false);
		}

		private void Show()
		{
			gameObject.SetActive(true);

			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(
				duration, OnCheckHide, timeStamp = Time.time);
		}

		public void Show(
			ActionAgent	_target)
		{
			// Icon, name and description come from the agent's playing skill data, keyed by its
			// act_id.
			portrait.spriteName		= _target.TableData.GetValue(CharacterTableKey.character_icon);
			skillIcon.spriteName	= _target.PlayingData.GetValue(SkillTableKey.icon_path);
			skillName.text			= StringTable.GetSkillText(
													_target.PlayingData.GetValueInt(SkillTableKey.act_id),
													SkillTableKey.name,
													_target.PlayingData);
			skillDesc.text			= StringTable.GetSkillText(
													_target.PlayingData.GetValueInt(SkillTableKey.act_id),
													SkillTableKey.desc,
													_target.PlayingData);

			Show();
		}

		private void OnLevelWasLoaded(
			int		_level)
		{
			gameObject.SetActive(false);
		}

		private void OnSetCommand(
			params object[]	_params)
		{
			// Event payload: [0] skill id, [1] icon sprite name, [2] acting agent; text keys are
			// built on the id, e.g. id 12 reads "skill_name_12" and "skill_desc_12".
			var eid			= (int)_params[0];
			var icon		= (string)_params[1];
			var agent		= _params[2] as ActionAgent;

			portrait.spriteName		= agent.TableData.GetValue(CharacterTableKey.character_icon);
			skillIcon.spriteName	= icon;
			skillName.text			= StringTable.Get("skill_name_" + eid);
			skillDesc.text			= StringTable.Get("skill_desc_" + eid);

			Show();
		}

		private void Start()
		{
			// Removing first prevents a duplicate subscription if Start runs with the handler
			// already attached.
			NewBattleInputSystem.Inst.eventOnSetCommand		-= OnSetCommand;
			NewBattleInputSystem.Inst.eventOnSetCommand		+= OnSetCommand;
		}
	}
}
