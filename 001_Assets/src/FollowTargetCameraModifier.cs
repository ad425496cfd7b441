/*
 * A trigger zone that changes the follow camera's pivot, distance and speeds while an object
 * tagged targetTag is inside it. Entering backs up the camera's current values and applies
 * modData. Leaving restores them unless onlySetOnTriggerEnter is set; in that case SetOrgData can
 * restore them later.
 */
using UnityEngine;

namespace Torvaria
{
	public class FollowTargetCameraModifier : MonoBehaviour
	{
		[System.Serializable]
		public class ModData
		{
			public Transform pivot;
			public float distance;
			public float moveSpeed;
			public float angleSpeed;
		}
		
		public FollowTargetCamera ftCamera;
		public string targetTag;
		public bool onlySetOnTriggerEnter;
		public ModData modData;
		
		private ModData orgData = new ModData();

		private void Awake()
		{
			collider.isTrigger = true;
		}

		private void Backup()
		{
			orgData.pivot = ftCamera.pivot;
			orgData.distance = ftCamera.distance;
			orgData.moveSpeed = ftCamera.moveSpeed;
			orgData.angleSpeed = ftCamera.angleSpeed;
		}

		private void Set(ModData _data)
		{
			// A null pivot or a zero or negative number leaves that camera setting unchanged, so a
			// zone can override only some settings.
			if(_data.pivot != null)
			{
				ftCamera.pivot = _data.pivot;
			}
			if(_data.distance > 0)
			{
				ftCamera.distance = _data.distance;
			}
			if(_data.moveSpeed > 0)
			{
				ftCamera.moveSpeed = _data.moveSpeed;
			}
			if(_data.angleSpeed > 0)
			{
				ftCamera.angleSpeed = _data.angleSpeed;
			}
		}
		
		private void OnTriggerEnter(Collider _other) 
		{
			if(_other.gameObject.tag != targetTag)
			{
				return;
			}
			// The backup is taken on each entry, replacing any earlier one.
			Backup();
			Set(modData);
		}

		public void SetOrgData()
		{
			Set(orgData);
		}

		private void OnTriggerExit(Collider _other)
		{
			if(onlySetOnTriggerEnter)
			{
				return;
			}

			if(_other.gameObject.tag != targetTag)
			{
				return;
			}
			
			SetOrgData();
		}
	}
}
