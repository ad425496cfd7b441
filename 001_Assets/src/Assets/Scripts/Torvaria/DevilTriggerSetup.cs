/*
 * Switches the object into a temporary transformed state and back. StartDevil spawns the start
 * prefabs, fires signalOnStart, swaps each configured socket's items through ABaseObjSetup and,
 * when scale is not 1, tweens to that scale. EndDevil undoes these in reverse order, then spawns
 * the end prefabs and fires signalOnEnd. Spawned objects not marked oneShot stay in instances
 * until an EndDevil destroys them, and replaced socket items wait inactive under this object in
 * orgItems until restored; EndDevil relies on orgScale recorded by an earlier StartDevil.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria {
    public class DevilTriggerSetup : MonoBehaviour {
        [System.Serializable]
        public class PrefabInfo {
            public string prefabPath;
            public Transform parent;
            public bool oneShot;
            public bool attach = true;
        }

        [System.Serializable]
        public class ItemInfo {
            public int socket;
            public string prefabPath;
        }

        public PrefabInfo[] startPrefabInfos;
        public FCHelperEX signalOnStart;
        public PrefabInfo[] endPrefabInfos;
        public FCHelperEX signalOnEnd;
        public PrefabInfo[] overPoweredPrefabInfos;
        public ItemInfo[] equipItems;

        public iTweenEx.BaseProp scaleProp;
        public float scale = 1.0f;
        private float orgScale;

        private ArrayList instances = new ArrayList();
        private ArrayList orgItems = new ArrayList();

        /// <summary>
        /// oneShot objects are not tracked, so ClearAll never destroys them.
        /// </summary>
        private void InstantiatePrefab(PrefabInfo _pi) {
            GameObject go = Fensanix.Util.InstantiateResource(_pi.prefabPath, _pi.parent, _pi.attach);
            if (_pi.oneShot)
                return;
            instances.Add(go);
        }

        private void ClearAll() {
            foreach (GameObject go in instances) {
                Destroy(go);
            }
            instances.Clear();
        }

        /// <summary>
        /// Reparents the socket's current items under this object and hides them rather than
        /// destroying them; each ItemData keeps the original parent and local transform for
        /// RestoreOrgItems. An empty socket adds nothing.
        /// </summary>
        private void SaveOrgItems(ABaseObjSetup bos, int _socket) {
            ArrayList items = bos.GetCurrentItemInfo(_socket);
            if (items.Count == 0) {
                return;
            }

            foreach (ABaseObjSetup.ItemData id in items) {
                id.item.transform.parent = gameObject.transform;
                id.item.SetActive(false);
            }
            orgItems.Add(items);
        }

        private void EquipItems() {
            // Clearing first limits the later restore to items stashed in this activation.
            orgItems.Clear();

            ABaseObjSetup bos = GetComponent<ABaseObjSetup>();
            Fensanix.Util.CheckCondition(bos != null);

            foreach (ItemInfo ii in equipItems) {
                SaveOrgItems(bos, ii.socket);
                // Every GameObject found under the resources path is handed to the socket.
                GameObject[] gos = Resources.LoadAll<GameObject>(ii.prefabPath);
                bos.EquipItem(ii.socket, gos);
            }
        }

        private void UnequipItems(ABaseObjSetup bos, int _socket) {
            ArrayList items = bos.GetCurrentItemInfo(_socket);
            if (items.Count == 0) {
                return;
            }

            foreach (ABaseObjSetup.ItemData id in items) {
                // Deactivating first hides the item at once, since Destroy only takes effect at
                // the end of the frame.
                id.item.SetActive(false);
                Destroy(id.item);
            }
        }

        private void RestoreOrgItems() {
            foreach (ArrayList items in orgItems) {
                foreach (ABaseObjSetup.ItemData id in items) {
                    id.item.transform.parent = id.parent;
                    id.item.transform.localPosition = id.localPos;
                    id.item.transform.localRotation = id.localRot;
                    id.item.transform.localScale = id.localScale;
                    id.item.SetActive(true);
                }
            }
            orgItems.Clear();
        }

        private void UnequipItems() {
            ABaseObjSetup bos = GetComponent<ABaseObjSetup>();
            Fensanix.Util.CheckCondition(bos != null);

            foreach (ItemInfo ii in equipItems) {
                UnequipItems(bos, ii.socket);
            }

            RestoreOrgItems();
        }

        private void CheckScaleStart() {
            if (scale == 1.0f)
                return;

            // Only x is read, so uniform scale is assumed; the hit effect gets the ratio, e.g.
            // target 1.5 over an original 0.5 gives 3.
            orgScale = transform.localScale.x;

            AnimEventTrigger aet = GetComponent<AnimEventTrigger>();
            aet.ScaleHitEffect(scale / orgScale);

            iTweenEx.Macro.ScaleTo(gameObject, scaleProp, new Vector3(scale, scale, scale), true);
        }

        private void CheckScaleEnd() {
            if (scale == 1.0f)
                return;

            AnimEventTrigger aet = GetComponent<AnimEventTrigger>();
            aet.ScaleHitEffect(1.0f);

            // The tween back starts only when x equals the target exactly, that is, after the
            // start tween has finished.
            if (gameObject.transform.localScale.x == scale)
                iTweenEx.Macro.ScaleTo(gameObject, scaleProp, new Vector3(orgScale, orgScale, orgScale), true);
        }

        public void StartOverPowered() {
            // These instances are tracked like start prefabs and destroyed by the next EndDevil.
            if (overPoweredPrefabInfos == null)
                return;
            foreach (PrefabInfo pi in overPoweredPrefabInfos) {
                InstantiatePrefab(pi);
            }
        }

        public void StartDevil() {
            foreach (PrefabInfo pi in startPrefabInfos) {
                InstantiatePrefab(pi);
            }

            signalOnStart.Call();
            EquipItems();
            CheckScaleStart();
        }

        public void EndDevil() {
            CheckScaleEnd();
            UnequipItems();
            // Clearing before spawning the end prefabs keeps those new instances alive until a
            // later EndDevil.
            ClearAll();

            foreach (PrefabInfo pi in endPrefabInfos) {
                InstantiatePrefab(pi);
            }

            signalOnEnd.Call();
        }
    }
}
