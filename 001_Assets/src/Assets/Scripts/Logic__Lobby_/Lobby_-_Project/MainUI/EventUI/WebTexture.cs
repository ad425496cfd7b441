/*
 * Loads an image from url into the UITexture on the same object. If SetPathPackage was called
 * first, it keeps a copy on disk in that folder. A cached file is shown without any download;
 * otherwise the download is saved and then shown.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 웹의 이미지를 받아 같은 오브젝트의 UITexture 에 보인다.
	/// 받은 이미지는 persistentDataPath/폴더/아이디/ 에 두고 다음부터 그것을 쓴다.
	/// </summary>
	public class WebTexture : MonoBehaviour
	{
		public string url;

		private string cacheDir;

		public void SetPathPackage(string _folder, int _id)
		{
			cacheDir = Application.persistentDataPath + "/" + _folder + "/" + _id;
		}

		public void SetTexture()
		{
			if (string.IsNullOrEmpty(url))
				return;
			StartCoroutine(CoroutineLoad(url));
		}

		IEnumerator CoroutineLoad(string _url)
		{
			string file = null;
			if (cacheDir != null)
				file = cacheDir + "/" + Path.GetFileName(_url.Split('?')[0]);

			if (file != null && File.Exists(file))
			{
				Apply(File.ReadAllBytes(file));
				yield break;
			}

			WWW www = new WWW(_url);
			yield return www;
			// On a download error, nothing is cached and the texture is left unchanged.
			if (!string.IsNullOrEmpty(www.error))
				yield break;

			if (file != null)
			{
				Directory.CreateDirectory(cacheDir);
				File.WriteAllBytes(file, www.bytes);
			}
			Apply(www.bytes);
		}

		void Apply(byte[] _bytes)
		{
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(_bytes);
			GetComponent<UITexture>().mainTexture = tex;
		}
	}
}
