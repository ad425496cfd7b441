/*
 * Plays one background track at a time and cross-fades between tracks. Play and FadeOut hand the
 * playing entry to fadeOut and start a coroutine that, each frame, lowers that entry's volume and
 * raises currentBGM toward its configured volume. ChangeVolume and SetMute act on the same
 * currentBGM.
 */
using System.Collections;
using UnityEngine;
using Fensanix;
using static Fensanix.Util;

namespace Torvaria
{
    public class BGMPlayer : MonoBehaviour
    {
        #region BGM
        public enum BGMName
        {
            Login,
            Lobby,

            Area01,
            Area02,
            Area03,

            Maman,

            Num
        };
        /// <summary>
        /// volume is the level a fade-in stops at; delay postpones both playback and the start of
        /// the fade coroutine.
        /// </summary>
        [System.Serializable]
        public class BGMInfo
        {
            public BGMName name;
            public AudioSource player;
            public float delay = 0f;
            public float volume = 1f;
        };

        public BGMInfo[] bgmInfo;
		
		BGMInfo currentBGM;
		BGMInfo fadeOut;	// 페이드 아웃 중인 BGM

        public float speedFadeOutBGM = 1f;
		public float speedFadeInBGM = 1f;
		#endregion
		
		/// <summary>
		/// After _time seconds the entry's configured volume is put back, unless currentBGM has
		/// been cleared by then.
		/// </summary>
		public void ChangeVolume(float _vol, float _time)
		{
			if ( ! References.Inst.settingData.IsBGM)
				return;

			if (currentBGM == null)
				return;

			currentBGM.player.volume = _vol;
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(_time, (object[] _params) =>
			{
				if (currentBGM == null)
					return;
				currentBGM.player.volume = currentBGM.volume;
			}, null);
		}

		/// <summary>
		/// With speedFadeInBGM 1, a target volume of 0.5 is reached in about 0.5 seconds. The loop
		/// ends once the old track has stopped and the new one is at its target.
		/// </summary>
		IEnumerator CoroutineUpdateBGMFade(float _delay)
		{
            if(_delay > 0f)
			    yield return new WaitForSeconds(_delay);

			while (true)
			{
				yield return null;

				if (fadeOut != null)
				{
					fadeOut.player.volume -= speedFadeOutBGM * Time.deltaTime;

					if (fadeOut.player.volume <= 0f)
					{
						fadeOut.player.Stop();
						fadeOut = null;

						if (currentBGM == null)
							yield break;
						if (currentBGM.player.volume >= currentBGM.volume)
							yield break;
					}
				}
				if (currentBGM != null)
				{
					currentBGM.player.volume += speedFadeInBGM * Time.deltaTime;

					if (currentBGM.player.volume >= currentBGM.volume)
					{
						currentBGM.player.volume = currentBGM.volume;

						// 다끝났다. 이젠 값 변화 안 시킴
						if (fadeOut == null)
							yield break;
					}
				}
			}
		}
		
		BGMInfo GetBGMInfo(BGMName _name)
		{
			foreach (BGMInfo info in bgmInfo)
			{
				if (info.name == _name)
					return info;
			}
			// A name with no bgmInfo entry throws rather than returning null.
			throw new System.Exception("Invalid BGM: " + _name);
		}
		public void Play(BGMName _name)
		{
			BGMInfo newBGM = GetBGMInfo(_name);

			// 현재 bgm이 있을 경우
			if (currentBGM != null)
			{
				// A matching clip name means the track keeps playing, with no restart and no fade.
				if (currentBGM.player.clip.name == newBGM.player.clip.name)
					return;

				fadeOut = currentBGM;
			}

			// BGM 변경
			currentBGM = newBGM;
			currentBGM.player.volume = 0f;

			
			// With BGM off, the new entry becomes current but is never started, and the old one
			// stops at once instead of fading.
			if ( ! References.Inst.settingData.IsBGM)
			{
				if (fadeOut != null)
				{
					fadeOut.player.volume = 0f;
					fadeOut.player.Stop();
					fadeOut = null;
				}
				return;
			}

			currentBGM.player.PlayDelayed(currentBGM.delay);
			StartCoroutine(CoroutineUpdateBGMFade(currentBGM.delay));
		}
		public void FadeOut()
		{
			if (currentBGM == null)
				return;

			fadeOut = currentBGM;
			currentBGM = null;

			StartCoroutine(CoroutineUpdateBGMFade(0f));
		}

		

		public void SetMute(bool _mute)
		{
			if (currentBGM == null)
				return;

			if (_mute)
			{
				currentBGM.player.volume = 0f;
				currentBGM.player.Stop();
			}
			else if ( ! currentBGM.player.isPlaying)
			{
				currentBGM.player.volume = currentBGM.volume;
				currentBGM.player.Play();
			}
		}
    }
}
