/*
 * One line of the skill log, holding labels for character name, skill name and description. Its
 * texts are cleared on Awake and after each level load, copied from another item by Reset, or
 * filled by Show from the agent's current skill data and by ShowCommand from a command id.
 */
using UnityEngine;

namespace Torvaria
{
	public class BattleUI_SkillInfo2Item : MonoBehaviour
	{
		public UILabel characterName;
		public UILabel skillName;
		public UILabel skillDesc;

		private void Init()
		{
			characterName.text		= string.Empty;
			skillName.text			= string.Empty;
			skillDesc.text			= string.Empty;
		}

		private void OnLevelWasLoaded(
			int		_level)
		{
			Init();
		}

		private void Awake()
		{
			Init();
		}

		/// <summary>
		/// Copies text only, so the log can shift entries without keeping any agent reference.
		/// </summary>
		public void Reset(
			BattleUI_SkillInfo2Item	_r)
		{
			characterName.text		= _r.characterName.text;
			skillName.text			= _r.skillName.text;
			skillDesc.text			= _r.skillDesc.text;
		}

		public void Show(
			ActionAgent _agent)
		{
			// The character name is looked up by the id in the agent's character table data.
			characterName.text		= StringTable.GetCharacterText(
											_agent.TableData.GetValueInt(CharacterTableKey.id),
											CharacterTableKey.character_name,
											_agent.TableData);
			skillName.text			= StringTable.GetSkillText(
											_agent.PlayingData.GetValueInt(SkillTableKey.act_id),
											SkillTableKey.name,
											_agent.PlayingData);
			skillDesc.text			= StringTable.GetSkillText(
											_agent.PlayingData.GetValueInt(SkillTableKey.act_id),
											SkillTableKey.desc,
											_agent.PlayingData);
		}

		public void ShowCommand(
			int				_eid,
			ActionAgent	_agent)
		{
			characterName.text	= StringTable.GetCharacterText(
											_agent.TableData.GetValueInt(CharacterTableKey.id),
											CharacterTableKey.character_name,
											_agent.TableData);
			// Command entries build their text keys from the id instead of reading the skill
			// table.
			skillName.text		= StringTable.Get("skill_name_" + _eid);
			skillDesc.text		= StringTable.Get("skill_desc_" + _eid);
		}
		}
}
