/*
 * Holds connection settings as static fields. Endpoints come from environment variables with local
 * defaults, and every login path resolves to the same local server. Session values such as the
 * token and the ban period are plain statics that other code writes at run time.
 */
namespace Torvaria.Net
{
    //서버 연결시 정보
    public class Config
    {
        //이 기계의 서버(stubs/GameServer)를 가리키는 설정: 적힌 주소 대신 쓴다
        //TORVARIA_SERVER (예 "http://127.0.0.1:18080") 또는 TORVARIA_SERVER_PORT, TORVARIA_CHAT_HOST, TORVARIA_CHAT_PORT
        public static string localServer = Setting("TORVARIA_SERVER", "http://127.0.0.1:" + Setting("TORVARIA_SERVER_PORT", "18080"));
        public static string chatHost = Setting("TORVARIA_CHAT_HOST", "127.0.0.1");
        /// <summary>
        /// int.Parse throws during static initialization if TORVARIA_CHAT_PORT is set to a
        /// non-numeric value.
        /// </summary>
        public static int chatPort = int.Parse(Setting("TORVARIA_CHAT_PORT", "4567"));

        /// <summary>
        /// These initializers read localServer through Local, so localServer must stay declared
        /// above them in the class.
        /// </summary>
        public readonly static string devServerLoginPath = Local("http://203.0.113.1:9002");
        public readonly static string devTestServerLoginPath = Local("http://203.0.113.2:9000");
        public readonly static string pubServerLoginPath = Local("http://203.0.113.3:9003");
        public readonly static string serverLoginPath = Local("http://game.example");

        public static string clientVersion = "1.0.1";
        public static string ServerPath
        {
            get;
            set;
        } = serverLoginPath;

        public static string token = string.Empty;
        public static int publishNum = 1;

        public static bool switchingContents = false;

        public static string blackUserTime = string.Empty;

        /// <summary>
        /// An unset variable and an empty one both fall back to the default, e.g. no
        /// TORVARIA_SERVER_PORT gives port 18080.
        /// </summary>
        private static string Setting(string _name, string _default)
        {
            string value = System.Environment.GetEnvironmentVariable(_name);
            return string.IsNullOrEmpty(value) ? _default : value;
        }

        //적힌 서버 주소 대신 이 기계의 서버
        private static string Local(string _written)
        {
            return localServer;
        }

        public class VersionData
        {
			public readonly string app_version = "1.2.2";
        }
    }
}
