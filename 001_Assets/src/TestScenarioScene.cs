/*
 * Inspector test for scenario scenes. A positive groupID shows that single group; otherwise the
 * groups in the scenario table are played one after another in table order.
 */
namespace Torvaria
{
    using UnityEngine;
    using System.Collections;
    using AdvancedInspector;

    [AdvancedInspector]
    public class TestScenarioScene : MonoBehaviour
    {
        /// <summary>
        /// set limits the run to groups whose first row has port_loc 2. With auto also on, the run
        /// uses timeScale and starts the next group when each call message ends.
        /// </summary>
        [System.Serializable]
        [AdvancedInspector]
        public class CallMsgOption
        {
            public bool set = false;
            public bool auto = false;
            public float timeScale = 1f;
        }

        public int groupID = 0;
        public CallMsgOption callMsgOption;
        [ReadOnly]
        public int currentGroupID = 0;

        private int index = 0;
        private ArrayList list = new ArrayList();

        [Inspect(1)]
        private void Test()
        {
            if (this.groupID > 0)
            {
                References.Inst.scenarioSceneSystem.Show(this.groupID);
            }
            else
            {
                this.ShowContinuously();
            }
        }

        private void SetContents()
        {
            this.list.Clear();
            foreach (System.Collections.DictionaryEntry de in GameDataRepository.Inst.GetScenarioSceneTable())
            {
                if (this.callMsgOption.set == true)
                {
                    if (((de.Value as ArrayList)[0] as Fensanix.ABDR.TableData).GetValueInt(ScenarioSceneDataKey.port_loc) != 2)
                        continue;
                }

                this.list.Add(de.Key);
            }

            if (this.callMsgOption.set == true && this.callMsgOption.auto == true)
            {
                Time.timeScale = this.callMsgOption.timeScale;
            }
        }

        private void OnCallMsgEnd()
        {
            this.ShowContinuously();
        }

        /// <summary>
        /// The group list is filled only when it is empty, so after a full run the index stays past
        /// the end and later calls only restore Time.timeScale to 1. Without auto mode, each call
        /// shows just the next group. currentGroupID records the group being shown.
        /// </summary>
        private void ShowContinuously()
        {
            if (this.list.Count == 0)
            {
                this.SetContents();
                this.index = 0;
            }

            if (this.index >= this.list.Count)
            {
                Time.timeScale = 1f;
                return;
            }

            if (this.callMsgOption.set == true && this.callMsgOption.auto == true)
            {
                References.Inst.scenarioSceneSystem.callMsgUI.SetEventOnEnd(this.OnCallMsgEnd);
            }
            
                References.Inst.scenarioSceneSystem.Show(this.currentGroupID = (int)this.list[this.index++]);
        }
    }
}
