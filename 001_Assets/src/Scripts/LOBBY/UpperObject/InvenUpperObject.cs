/*
 * Holds the lobby inventory panel and fills it through LobbySceneLogic.LoadUI, using this object's
 * transform.
 */
using UnityEngine;

namespace Torvaria {
public class InvenUpperObject : MonoBehaviour {

    public InventoryUI mInventoryUI;    //가방

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<InventoryUI>(ref this.mInventoryUI, "UIPrefabs/Inven/01_Inventory", this.transform, false);
    }
}

}
