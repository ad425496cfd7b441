/*
 * Holds a hero's stage data and a scene UI's item prefab and grid fields.
 */
using UnityEngine;

namespace Torvaria
{
	public class Hero
	{
		public Stage StageData = new Stage();
	}

	public class HeroChangeUI : BaseSceneUI 
	{
        public GameObject itemPrefab;
        public UIGrid itemParent;

	}
}
