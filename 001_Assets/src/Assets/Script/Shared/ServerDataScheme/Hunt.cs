/*
 * Server data shape for one running hunt: hunt and time numbers, end time e_time, and a list of
 * guardian numbers.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 원정 중인 탐험</summary>
    public struct Hunt
    {
        public string hunt_no;

        public int time_no;

        public int e_time;

        public List<int> guardians;
    }
}
