/*
 * Scene setup base: Awake spawns the App prefab through ResourcesLoader and runs the OnInitGDC
 * hook only when References.Inst is null. Init then turns on the UI and 3D roots, hides the
 * cinematic start object and calls the subclass's OnInit.
 */
using UnityEngine;

namespace Torvaria
{
    public abstract class ABaseSceneSetting : MonoBehaviour 
    {
        protected abstract void OnInit();

        protected virtual void OnTerminate()
        {
        }

        protected virtual void OnInitGDC()
        {
        }

        private void Init()
        {
            References.Inst.uiRoot.SetActive(true);
            References.Inst.root3D.SetActive(true);

            References2D.Inst.refInGameUI.cinematicUI.start.SetActive(false);
            OnInit();
        }

        // Use this for initialization
        private void Awake()
        {
            var obj = References.Inst;
            if (obj == null)
            {
                ResourcesLoader.InstantiateResource(Define.PrefabPath.App);
                OnInitGDC();
            }

            Init();
        }

    }
}
