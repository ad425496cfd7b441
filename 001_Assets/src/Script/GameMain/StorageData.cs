using System;
using System.Collections.Generic;

namespace Torvaria
{
    /// <summary>
    /// 기기에 남겨 두는 플레이 기록 (처음 시작한 때, 접속 횟수, 시작해 본 스테이지)
    /// </summary>
    [Serializable]
    public class StorageData
    {
        /// 처음 시작한 시각 (UTC 문자열)
        public string firstTime = string.Empty;
        /// 접속 횟수
        public int numLogIn = 0;
        /// 시작해 본 스테이지들
        public List<int> startStages = new List<int>();
        /// 다음으로 넘어가 본 스테이지들
        public List<int> nextStages = new List<int>();
    }
}
