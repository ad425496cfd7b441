/*
 * Colors a UILabel by the last '/' segment of port_file, so "a/b/hero" gives "hero". The first
 * Info listing that name wins, otherwise info[defaultIndex] is used. An outline with zero alpha
 * leaves the effect color unchanged.
 */
using System;
using UnityEngine;

namespace Torvaria
{
	public class CharacterFontColorInfo : MonoBehaviour
	{
		[Serializable]
		public class Info
		{
			public string[] portFiles;
			public Color color;
			public Color outline;
		} // Info;


		public int defaultIndex = 0;
		public Info[] info;

		public void SetColor(UILabel _label, Fensanix.ANewGDR.AData _td)
		{
			string[] split = _td.GetValue(ScenarioSceneDataKey.port_file).Split('/');
			var a = GetInfo(split[split.Length - 1]);
			_label.color = a.color;
			if (a.outline.a > 0.0f) {
				_label.effectColor = a.outline;
			}
		}

		Info GetInfo(string _id)
		{
			foreach (var i in info) {
				foreach (var j in i.portFiles) {
					if (j == _id) {
						return i;
					}
				}
			}

			return info[defaultIndex];
		}
	}
} // Torvaria
