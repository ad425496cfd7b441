using Fensanix.App;
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 로그인 씬의 시작 객체: 앱과 전역 객체를 준비한다. 로그인 화면(LoginSelectUI)은 씬에 있다.
	/// </summary>
	public class LoginLauncher : AAppLauncher
	{
		/// 결제 영수증을 스토어 검증(PackageGoogle)으로 보낼지
		public static bool verifyPayment = true;
		/// 개발 서버에 붙을지 (패치 버전 파일이 정한다)
		public static bool connectDevServer = false;

		protected override object[] GetAppPrefab()
		{
			return new object[] { true, Resources.Load<GameObject>(Define.PrefabPath.App) };
		}

		protected override void OnInit()
		{
			if (StringTable.Inst != null) StringTable.Inst.Init();
			References.CheckUI();
		}

		protected override void OnStart()
		{
			SceneManager.StopActivityIndicator();
		}
	}
}
