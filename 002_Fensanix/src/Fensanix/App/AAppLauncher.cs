using System.Collections.Generic;
using UnityEngine;

namespace Fensanix.App
{
    /// <summary>
    /// 씬마다 하나 있는 시작 객체: 앱이 없으면 앱 프리팹으로 만들고, 씬의 IEntry 들을 우선순위대로 초기화한 뒤 씬을 시작한다.
    /// </summary>
    public abstract class AAppLauncher : MonoBehaviour
    {
        /// 씬이 시작될 때 초기화되는 객체
        public interface IEntry
        {
            void Init(bool _appCreation);
            int GetPriority();
        }

        /// { bool: 앱이 없을 때 만들지, GameObject: 앱 프리팹 }
        protected abstract object[] GetAppPrefab();

        protected virtual void OnInit()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnTerminate()
        {
        }

        private bool CheckApp()
        {
            if (ABaseApp.Inst != null)
                return false;

            object[] app = GetAppPrefab();
            if ((bool)app[0] == false || app[1] == null)
                return false;

            Instantiate(app[1] as GameObject);
            return true;
        }

        private void Awake()
        {
            bool appCreation = CheckApp();

            List<IEntry> entries = new List<IEntry>();
            foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
            {
                IEntry e = mb as IEntry;
                if (e != null)
                    entries.Add(e);
            }
            entries.Sort((a, b) => a.GetPriority().CompareTo(b.GetPriority()));
            foreach (IEntry e in entries)
                e.Init(appCreation);

            OnInit();
        }

        private void Start()
        {
            OnStart();
        }

        private void OnDestroy()
        {
            OnTerminate();
        }
    }
}
