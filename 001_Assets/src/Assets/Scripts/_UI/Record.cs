namespace Torvaria
{
    /// <summary>
    /// 무한의 탑 한 판의 기록: 오른 층과 걸린 시간(초)
    /// </summary>
    [System.Serializable]
    public class Record
    {
        public int mFloor;
        public float mTime;

        public Record()
        {
        }

        public Record(int _floor, float _time)
        {
            mFloor = _floor;
            mTime = _time;
        }
    }
}
