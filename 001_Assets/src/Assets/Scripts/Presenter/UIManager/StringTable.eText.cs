namespace Torvaria
{
	public partial class StringTable
	{
		//자주 쓰는 문구.. 이름 앞에 "$$" 를 붙인 것이 문자열 테이블의 코드이다 (eText.Team -> "$$Team").
		public enum eText
		{
			Active,
			ActiveConfirmation,
			Cancel,
			DungeonReward,
			Enter,
			Expedition,
			ExpeditionComplete,
			ExpeditionCount,
			ExpeditionDesc,
			ExpeditionGo,
			ExpeditionStart,
			GuardianCount,
			GuildDungeonActive,
			GuildDungeonOterEnter,
			GuildDungeonProcess,
			Hour,
			MoreExpedition,
			MyInfo,
			NoGuildPoint,
			NonExpedition,
			SuggestLevel,
			Team,
			TeamPossible,
		}

		public static string Get(eText _text)
		{
			return Get("$$" + _text.ToString());
		}
	}
}
