namespace Torvaria
{
	/// <summary>
	/// 캐릭터 생성 씬의 시작 객체
	/// </summary>
	public class CreateCharacterLauncher : BaseAppLauncher
	{
	}
}
