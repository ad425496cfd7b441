/*
 * Inspector test hook that activates the loading image UI and passes testPrefab to its Test
 * method.
 */
namespace Torvaria
{
    using UnityEngine;
    using AdvancedInspector;
    using Define = Torvaria.Define;

    [AdvancedInspector]
    public class TestLoadingCanvas : MonoBehaviour
    {
        public GameObject testPrefab;

        [Inspect(1)]
        private void Test()
        {
            References.Inst.loadingImgUI.gameObject.SetActive(true);
            References.Inst.loadingImgUI.Test(this.testPrefab);
        }
    }
}
