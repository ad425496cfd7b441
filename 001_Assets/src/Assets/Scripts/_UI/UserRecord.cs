namespace Torvaria
{
    /// <summary>
    /// 무한의 탑 순위의 한 사람: 아이디, 아이콘, 기록
    /// </summary>
    [System.Serializable]
    public class UserRecord
    {
        public string mID = string.Empty;
        public string mIcon = string.Empty;
        public Record mRecord = new Record();
    }
}
