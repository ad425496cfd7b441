using Fensanix;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 게임의 테이블 파일 읽기: "Datas/Table_X" 는 Application.dataPath 아래의 Datas/Table_X.txt (UTF-16, 탭 구분)
    /// </summary>
    public class NewGDR : ANewGDR
    {
        protected override string GetFullPath(string _relativePath)
        {
            return Application.dataPath + "/" + _relativePath + ".txt";
        }

        /// 읽기 객체가 아직 없으면 이 오브젝트에 만든다
        public static void CheckSingleton(GameObject _go)
        {
            if (Inst == null)
                _go.AddComponent<NewGDR>();
        }
    }
}
