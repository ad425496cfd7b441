/*
 * Sets up a battle object when it wakes. It spawns an optional shadow from a resource path, adds a
 * rigidbody with all movement and rotation frozen, asserts that a collider exists, and then runs
 * the subclass hook OnInit. Later, OnInitAgent spawns the instantiateOnBattle prefabs and gives
 * those flagged disappearOnDeath to an AASwitcher on the same object, so they hide on death.
 * Equipment is grouped in socket sets: EquipItem replaces the attachment-tagged child in each
 * socket with a new prefab instance and hides the group's hideOptions, and GetCurrentItemInfo
 * snapshots what is attached now.
 */
using System.Collections;
using Fensanix;
using Fensanix.Action;
using UnityEngine;

namespace Torvaria
{
	public abstract class ABaseObjSetup : MonoBehaviour {
		abstract public ABaseAttrInfo GetAttrInfo();

		/// <summary>
		/// Resource path plus the transform to instantiate under. For the shadow only, a null
		/// parent falls back to this object's own transform.
		/// </summary>
		[System.Serializable] public class PrefabData
		{
			public Transform parent;
			public string prefabPath;
		}
		
		[System.Serializable] public class PrefabDataAA : PrefabData
		{
			public bool disappearOnDeath;
		}
		
		[System.Serializable] public class PrefabInfo
		{
			public PrefabData shadow;
			public PrefabDataAA[] instantiateOnBattle;
		}
		
		/// <summary>
		/// One equipment group. EquipItem fills its sockets in order and deactivates its
		/// hideOptions whenever the group is equipped.
		/// </summary>
		[System.Serializable] public class SocketInfo
		{
			public Transform[] hideOptions;
			public Transform[] sockets;
		}
		
		public PrefabInfo prefabs;
		public SocketInfo[] socketInfos;
		public Transform center;
		public Transform top;
		public Transform hpBarOffset;
		public bool rotateImmediately = true;
		
		private GameObject shadow;

		private void CreateShadow()
		{
			// An empty path means no shadow, so shadow stays null, which DestroyShadow tolerates.
			if(prefabs.shadow.prefabPath == string.Empty)
				return;
			
			Transform root = prefabs.shadow.parent;
			if(root == null)
				root = gameObject.transform;
			
			shadow = Fensanix.Util.InstantiateResource(prefabs.shadow.prefabPath, root);
			shadow.tag = Define.TagName.Shadow;
			
			Vector3 pos = shadow.transform.position;
			// Lifts the shadow 0.01 units in world space above the point where it was spawned.
			pos.y += 0.01f;
			shadow.transform.position = pos;
		}
		
		public void DestroyShadow()
		{
			if(shadow == null)
				return;
			
			Destroy(shadow);
			shadow = null;
		}

		/// <summary>
		/// Snapshot of an attached item's local position, rotation and scale, taken in the
		/// constructor; later transform changes are not reflected.
		/// </summary>
		public class ItemData
		{
			public readonly Transform parent;
			public readonly GameObject item;
			
			public readonly Vector3 localPos;
			public readonly Quaternion localRot;
			public readonly Vector3 localScale;
			
			public ItemData(Transform _p, GameObject _i)
			{
				parent = _p;
				item = _i;
				
				localPos = item.transform.localPosition;
				localRot = item.transform.localRotation;
				localScale = item.transform.localScale;
			}
		}

		public abstract class ABaseAttrInfo
		{
			public abstract bool MoveAnim		{get;}
			public abstract bool Fixed			{get;}
			
			public AnimationCullingType animCullingType = AnimationCullingType.BasedOnRenderers;
		}
		
		virtual protected void CheckCollider()
		{
			Fensanix.Util.CheckCondition(gameObject.collider != null);
		}
		
		virtual protected void AttachRigidbod()
		{
			Rigidbody r = gameObject.AddComponent<Rigidbody>();
			// Freezing rotation and all three position axes keeps physics from moving the object;
			// only direct transform changes move it.
			r.constraints = RigidbodyConstraints.FreezeRotation |
							RigidbodyConstraints.FreezePositionX |
							RigidbodyConstraints.FreezePositionY |
							RigidbodyConstraints.FreezePositionZ;
		}
		
		virtual protected void OnInit()
		{}
		
		/// <summary>
		/// Static, so other objects can reuse it. It instantiates every entry and gives those
		/// flagged disappearOnDeath to a single AASwitcher added to _actionAgent; a null array does
		/// nothing.
		/// </summary>
		public static void Instantiates(GameObject _actionAgent, PrefabDataAA[] _datas)
		{
			if(_datas == null)	return;
			
			ArrayList a = new ArrayList();

			foreach(PrefabDataAA data in _datas)
			{
				GameObject prefab = Fensanix.Util.InstantiateResource(data.prefabPath, data.parent);
				
				if(data.disappearOnDeath)
				{
					a.Add(prefab);
				}
			}
			
			if(a.Count > 0)
			{
				// Init runs right after AddComponent, before the switcher's Start, so the target
				// list is set before the switcher subscribes to death events.
				_actionAgent.AddComponent<AASwitcher>().Init(a);
			}
		}
		
		private void Instantiates()
		{
			Instantiates(gameObject, prefabs.instantiateOnBattle);
		}
		
		private void Awake()
		{
			CreateShadow();
			AttachRigidbod();
			CheckCollider();
			
			OnInit();
		}
		
		/// <summary>
		/// Returns the first direct child tagged Attachments, or null; other children of the socket
		/// are ignored.
		/// </summary>
		private GameObject FindAttachment(Transform _parentNode)
		{
			foreach(Transform child in _parentNode)
			{
				if(child.tag == Define.TagName.Attachments)
					return child.gameObject;
			}
			
			return null;
		}
		
		public void EquipItem(int _socketIndex, GameObject[] _prefabs)
		{
			// Prefab i goes into socket i, so the prefab count may not exceed the group's socket
			// count. Sockets past the last prefab keep what they hold.
			Fensanix.Util.CheckCondition(_socketIndex < socketInfos.Length);
			Fensanix.Util.CheckCondition(_prefabs.Length <= socketInfos[_socketIndex].sockets.Length);
			
			for(int i = 0; i < _prefabs.Length; i ++)
			{
				Transform root = socketInfos[_socketIndex].sockets[i];
				
				if(root.childCount > 0)
				{
					GameObject old = FindAttachment(root);
					
					if(old != null)
					{
						// Deactivated first because Destroy only takes effect at the end of the
						// frame.
						old.SetActive(false);
						Destroy(old);
					}
				}
				
				Fensanix.Util.InstantiatePrefab(_prefabs[i], root);
			}
			
			if(socketInfos[_socketIndex].hideOptions != null)
			{
				foreach(Transform o in socketInfos[_socketIndex].hideOptions)
				{
					o.gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Builds one ItemData for each socket in the group that has an attachment child. Empty
		/// sockets are skipped, so the list may be shorter than the socket count.
		/// </summary>
		public ArrayList GetCurrentItemInfo(int _socketIndex)
		{
			ArrayList a = new ArrayList();
			
			int count = socketInfos[_socketIndex].sockets.Length;
			for(int i = 0; i < count; i ++)
			{
				Transform socket = socketInfos[_socketIndex].sockets[i];
				
				if(socket.childCount == 0)	continue;
				
				GameObject item = FindAttachment(socket);
				if(item == null)	continue;
				
				a.Add(new ItemData(socket, item));
			}
			
			return a;
		}
		
		virtual public void OnInitAgent()
		{
			Instantiates();
		}
	}
}
