/*
 * Keeps cookies and the encryption flag in static state. Setting Cookie or CookiePath stores the
 * value and then fires the matching event, while CookieServer only stores its value.
 */
using static Fensanix.Util;

namespace Torvaria.Net
{
    //static클래스로 정보를 보관하는 클래스
    //따로 서버와 관련되지 않고 프로그램 중에서 보관할 정보들을 저장
    public static class Info
    {
        /// <summary>
        /// Both events must be assigned before the first Cookie or CookiePath assignment, because
        /// the setters invoke them without a null check.
        /// </summary>
        public static BaseDelegate eventSetCookie;
        public static BaseDelegate eventSetPathCookie;
        public static string Cookie
        {
            get { return cookie; }
            set
            {
                cookie = value;
                eventSetCookie.Invoke();
            }
        }

        public static string CookiePath
        {
            get { return cookiePath; }
            set
            {
                cookiePath = value;
                eventSetPathCookie.Invoke();
            }
        }

        public static string CookieServer
        {
            get { return cookieServer; }
            set
            {
                cookieServer = value;
            }
        }
        //세션쿠키
        private static string cookie = string.Empty;
        //패스쿠키
        private static string cookiePath = string.Empty;
        //서버가 관리하는 쿠키
        private static string cookieServer = string.Empty;
        /// <summary>
        /// When true, Response decrypts each response body before parsing it as JSON.
        /// </summary>
        public static bool encrypt = true;
    }
}
