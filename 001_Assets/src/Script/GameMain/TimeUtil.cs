using System;

namespace Torvaria
{
    /// <summary>
    /// 서버 시각(1970-01-01 UTC 부터의 초) 변환
    /// </summary>
    public static class TimeUtil
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// 서버 시각을 기기의 시각으로
        public static DateTime ConvertDateTime(double _time)
        {
            return Epoch.AddSeconds(_time).ToLocalTime();
        }

        /// 기기의 시각을 서버 시각으로
        public static double ConvertTimestamp(DateTime _time)
        {
            return (_time.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }
}
