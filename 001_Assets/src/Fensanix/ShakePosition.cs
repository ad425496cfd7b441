using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// TorvariaFunctions.ShakePosition 의 흔들기 설정. (iTween.ShakePosition 인자)
	/// </summary>
	[System.Serializable]
	public class ShakePosition
	{
		public Vector3 amount = Vector3.one * 0.2f;
		public float delay;
		public bool local;
		public float time = 0.5f;
		public iTween.EaseType easeType = iTween.EaseType.linear;
	}
}
