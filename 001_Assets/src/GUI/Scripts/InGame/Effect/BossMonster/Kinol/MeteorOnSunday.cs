/*
 * Spawns meteor showers around the player. Start runs an emitter loop that starts a burst every
 * emitterInfo.tic seconds, emitterInfo.repeat times in all, and each burst spawns meteorInfo.num
 * meteors meteorInfo.interval apart. Each meteor appears at a random spot within plus or minus
 * width of the player's current position on both axes, height units above it.
 */
using System;
using System.Collections;
using UnityEngine;
namespace Torvaria
{
	public class MeteorOnSunday : MonoBehaviour
	{
		[Serializable]
		public class MeteorInfo
		{
			public float height;
			public float width;
			public GameObject prefab;
			public int num;
			public float interval;
		}
		[Serializable]
		public class EmitterInfo
		{
			public float tic;
			public int repeat;
		}
		public MeteorOnSunday.MeteorInfo meteorInfo;
		public MeteorOnSunday.EmitterInfo emitterInfo;
		private void Start()
		{
			base.StartCoroutine(this.CoroutineUpdate());
		}
		private IEnumerator CoroutineEmit()
		{
			int count = 0;
			while (true)
			{
				Vector3 center = References.Inst.pc.PlayerGameObject.transform.position;
				float x = UnityEngine.Random.Range(-this.meteorInfo.width, this.meteorInfo.width);
				float z = UnityEngine.Random.Range(-this.meteorInfo.width, this.meteorInfo.width);
				Vector3 pos = center + new Vector3(x, this.meteorInfo.height, z);
				UnityEngine.Object.Instantiate(this.meteorInfo.prefab, pos, default(Quaternion));
				int num = count + 1;
				count = num;
				// The count is checked after spawning, so a num of 0 or less still gives one
				// meteor; the emitter's repeat check works the same way.
				if (num >= this.meteorInfo.num)
				{
					break;
				}
				yield return new WaitForSeconds(this.meteorInfo.interval);
			}
			yield break;
		}
		private IEnumerator CoroutineUpdate()
		{
			int count = 0;
			while (true)
			{
				yield return new WaitForSeconds(this.emitterInfo.tic);
				base.StartCoroutine(this.CoroutineEmit());
				int num = count + 1;
				count = num;
				if (num >= this.emitterInfo.repeat)
				{
					break;
				}
			}
			yield break;
		}
	}
}
