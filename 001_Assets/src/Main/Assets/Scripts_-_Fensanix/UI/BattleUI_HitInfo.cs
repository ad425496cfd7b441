/*
 * Shows a short hit popup in one of three styles and hides it after duration seconds. Show
 * activates the chosen style's root, sets both texts and schedules OnCheckHide with the current
 * time as a token. Each later Show overwrites timeStamp, so only the latest schedule can hide the
 * popup.
 */
using Fensanix;
using static Fensanix.Util;

using UnityEngine;

namespace Torvaria
{
	public class BattleUI_HitInfo : MonoBehaviour
	{
		public enum Style
		{
			A,
			B,
			C,
		}

		[System.Serializable]
		public class GraphicInfo
		{
			public GameObject			root;
			public UILabel				mainText;
			public UILabel				subText;
		}

		public GraphicInfo				styleA;
		public GraphicInfo				styleB;
		public GraphicInfo				styleC;
		public float					duration;
		private float					timeStamp;

		private GraphicInfo ChooseStyle(
			Style	_style)
		{
			// All roots are switched off first so only the chosen style stays visible; a style
			// value outside A, B and C throws.
			styleA.root.SetActive(false);
			styleB.root.SetActive(false);
			styleC.root.SetActive(false);

			if (_style == Style.A)		return styleA;
			if (_style == Style.B)		return styleB;
			if (_style == Style.C)		return styleC;

			throw new System.Exception();
		}

		private void OnCheckHide(
			params object[]	_params)
		{
			// A callback from an earlier Show carries an old stamp and is ignored, so a newer
			// popup keeps its full duration.
			if (timeStamp != (float)_params[0])
				return;

			gameObject.SetActive(false);
		}

		public void Show(
			Style	_style,
			string	_mainText,
			string	_subText)
		{
			var _graphicInfo		= ChooseStyle(_style);

			gameObject.SetActive(true);
			_graphicInfo.root.SetActive(true);
			_graphicInfo.mainText.text		= _mainText;
			_graphicInfo.subText.text		= _subText;

			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(
				duration, OnCheckHide, timeStamp = Time.time);
		}

		private void OnLevelWasLoaded(
			int		_level)
		{
			gameObject.SetActive(false);
		}
		
	}
}
