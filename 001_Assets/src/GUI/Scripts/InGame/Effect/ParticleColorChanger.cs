using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 단계마다 자식 파티클들의 색을 바꾼다. (보스 페이즈 등, TorvariaFunctions.ChangeParticleColor)
	/// </summary>
	public class ParticleColorChanger : MonoBehaviour
	{
		public Color[] colors = new Color[0];

		int step = -1;

		public int Step
		{
			get { return step; }
		}

		public void SetStep(int _step)
		{
			if (colors == null || colors.Length == 0)
			{
				return;
			}

			step = Mathf.Clamp(_step, 0, colors.Length - 1);
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.startColor = colors[step];
			}
		}
	}
}
