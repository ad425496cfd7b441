using System;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 씬 관리
    /// </summary>
    public class SceneManager : MonoBehaviour
    {
        /// 게임의 씬들. WorldStart 부터는 전투(월드) 씬이다
        public enum SceneName
        {
            None,
            Launcher,
            Login,
            Lobby,
            Area_03_01,
        }

        /// 첫 번째 전투(월드) 씬의 번호
        public static int WorldStart = (int)SceneName.Area_03_01;

        /// 지금(마지막으로 불러온) 씬
        public class Level
        {
            public SceneName sceneName;
            public string name;

            public Level(SceneName _sceneName, string _name)
            {
                sceneName = _sceneName;
                name = _name;
            }

            /// 전투(월드) 씬인지
            public bool IsWorld
            {
                get { return sceneName == SceneName.None ? !string.IsNullOrEmpty(name) : (int)sceneName >= WorldStart; }
            }
        }

        Level curLevel = new Level(SceneName.None, string.Empty);

        public Level CurLevel
        {
            get { return curLevel; }
        }

        /// 이전 씬
        public Level PrevLevel { get; private set; }

        public void LoadLevel(SceneName _sceneName)
        {
            LoadLevel(_sceneName, _sceneName.ToString());
        }

        /// 스테이지 테이블의 씬 파일 이름으로 불러온다
        public void LoadLevel(string _levelName)
        {
            SceneName sceneName = SceneName.None;
            if (!string.IsNullOrEmpty(_levelName) && Enum.IsDefined(typeof(SceneName), _levelName))
            {
                sceneName = (SceneName)Enum.Parse(typeof(SceneName), _levelName);
            }
            LoadLevel(sceneName, _levelName);
        }

        void LoadLevel(SceneName _sceneName, string _levelName)
        {
            PrevLevel = curLevel;
            curLevel = new Level(_sceneName, _levelName);

            Time.timeScale = 1f;
            ABaseAttachedUI.Release();   // the scene's HP bars and names go with it (the in-game UI that holds them is kept)
            StartActivityIndicator();
            Application.LoadLevel(_levelName);
        }

        /// 스테이지 목록(로비)으로 돌아간다
        public void LoadSelectLevel()
        {
            LoadLevel(SceneName.Lobby);
        }

        void OnLevelWasLoaded(int _level)
        {
            StopActivityIndicator();
        }

        /// 기기의 로딩 표시를 켠다
        public static void StartActivityIndicator()
        {
            Handheld.StartActivityIndicator();
        }

        public static void StopActivityIndicator()
        {
            Handheld.StopActivityIndicator();
        }
    }
}
