namespace Torvaria.Net
{
    //서버 연결시 정보
    public class Config
    {
        public readonly static string devServerLoginPath = "http://203.0.113.1:9002";
        public readonly static string devTestServerLoginPath = "http://203.0.113.2:9000";
        public readonly static string pubServerLoginPath = "http://203.0.113.3:9003";
        public readonly static string serverLoginPath = "http://game.example";

        public static string clientVersion = "1.0.1";
        public static string ServerPath
        {
            get;
            set;
        }

        public static string token = string.Empty;
        public static int publishNum = 1;

        public static bool switchingContents = false;

        public static string blackUserTime = string.Empty;

        public class VersionData
        {
			public readonly string app_version = "1.2.2";
        }
    }
}
