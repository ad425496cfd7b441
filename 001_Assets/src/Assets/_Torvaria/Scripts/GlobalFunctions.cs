/*
 * Holds scene-wide settings and static helpers for outlines, colour blending and camera shake. The
 * first GlobalFunctions to wake becomes the static instance that the static methods and CSO read,
 * so it must be awake before they are used. Blending looks up a ColorBlendingInfo by key. Timed
 * changes go to the required ChangeColorBlending component. Permanent changes are painted here and
 * then reported to it, so later timed blends restore to the new colour.
 */
using UnityEngine;
using System;
using Fensanix;

namespace Torvaria
{
	[Serializable]
	public class CameraShakeOption : KeyData
	{
		public float delay;
		public float time;
		public Vector3 amount;
		public iTween.EaseType easeType;
	}
	
	[Serializable]
	public class OutlineFX : KeyData
	{
		public Shader shader;
		public Shader deathShader;
		public Color allyColor;
		public Color enemyColor;
		public float amount;
	}
	
	[RequireComponent(typeof(ChangeColorBlending))]
	public class GlobalFunctions : MonoBehaviour
	{
		private static GlobalFunctions instGlobalFunctions = null;
		public ColorBlendingInfo[] colorBlendingInfos;
		public OutlineFX outlineFX;
		public CameraShakeOptions cameraShakeOptions;
		
		public static GlobalFunctions Inst{get{return instGlobalFunctions;}}
		
		/// <summary>
		/// Dereferences the static instance directly, so it throws if read before any
		/// GlobalFunctions has woken.
		/// </summary>
		public static GlobalFunctions.CameraShakeOptions CSO{get{return instGlobalFunctions.cameraShakeOptions;}}
		
		[Serializable]
		public class CameraShakeOptions
		{
			public CameraShakeOption criticalHit;
			public CameraShakeOption overPoweredHit;
		}
		
		public static void SetOutline(GameObject _target)
		{
			// The outline colour is chosen from the target's layer; every material of each listed
			// renderer gets the outline shader, that colour and the configured amount.
			Color color = Identifier.Instance.IsAlly(_target.layer) ? instGlobalFunctions.outlineFX.allyColor : instGlobalFunctions.outlineFX.enemyColor;
			ObjectSetup os = _target.GetComponent<ObjectSetup>();
			if(os.materialTargets != null)
			{
				foreach(Renderer rend in os.materialTargets)
				{
					foreach(Material m in rend.materials)
					{
						m.shader = instGlobalFunctions.outlineFX.shader;
						m.SetColor("_OutlineColor", color);
						m.SetFloat("_Outline", instGlobalFunctions.outlineFX.amount);
					}
				}
			}
		}
		
		public static void CheckSetDeathOutline(GameObject _target)
		{
			ObjectSetup os = _target.GetComponent<ObjectSetup>();
			if(os == null)
			{
				return;
			}
			
			if(os.materialTargets == null)
			{
				return;
			}
			
			if(os.materialTargets.Length == 0)
			{
				return;
			}
			
			// Only the first material of the first listed renderer is checked, so the swap happens
			// only when that material already uses the outline shader.
			if(os.materialTargets[0].material.shader != instGlobalFunctions.outlineFX.shader)
			{
				return;
			}
			
			foreach(Renderer rend in os.materialTargets)
			{
				foreach(Material m in rend.materials)
				{
					m.shader = instGlobalFunctions.outlineFX.deathShader;
				}
			}
		}
		
		private void Awake()
		{
			// A later instance never replaces the first; it just stays unregistered.
			if(instGlobalFunctions != null)
			{
				return;
			}
			instGlobalFunctions = this;
		}
		
		public void ChangeColorBlendingForever(GameObject _target, Color _color)
		{
			Renderer[] renderers = _target.GetComponentsInChildren<Renderer>();
			if(renderers == null || renderers.Length == 0)
			{
				return;
			}
			
			int count = 0;
			foreach(Renderer renderer in renderers)
			{
				foreach(Material m in renderer.materials)
				{
					if(!Torvaria.ChangeColorBlending.CheckValidMaterial(m))
					{
						continue;
					}

					m.SetColor(Torvaria.ChangeColorBlending.ColorBlendingKey, _color);
					
					++count;
				}
			}
			
			// Skipped when no material had the property, leaving ChangeColorBlending's stored base
			// colours untouched.
			if(count > 0)
			{
				Torvaria.ChangeColorBlending.Inst.ChangeOrgColor(_target, _color);
			}
		}
		
		public void ChangeColorBlending
		(
			GameObject _target,
			string _key
		)
		{
			ChangeColorBlending(_target, _key, 0.0f);
		}
		
		public void ChangeColorBlending
		(
			GameObject _target,
			string _key,
			float _forceLife
		)
		{
			ColorBlendingInfo cbi = KeyData.Get<ColorBlendingInfo>(colorBlendingInfos, _key);
			// A life of exactly zero marks a permanent change, which ignores _forceLife.
			if(cbi.life == 0.0f)
			{
				ChangeColorBlendingForever(_target, cbi.color);
				return;
			}
			
			CustomTarget ct = _target.GetComponent<CustomTarget>();
			if(ct == null)
			{
				Torvaria.ChangeColorBlending.Inst.Do(_target, cbi, _forceLife);
			}
			else
			{
				// CustomTarget narrows the blend to listed material indices of ct.target's
				// Renderer; e.g. param "0,2" blends materials 0 and 2, and a non-numeric entry
				// makes Convert.ToInt32 throw.
				string[] indices = ct.param.Split(',');
				foreach(string strIndex in indices)
				{
					int index = Convert.ToInt32(strIndex);
					Renderer rend = ct.target.GetComponent<Renderer>();
					Torvaria.ChangeColorBlending.Inst.Do(rend.materials[index], cbi, _forceLife);
				}
			}
		}
		
		public static void ShakeCamera(CameraShakeOption _cso)
		{
			// A zero time disables the preset.
			if(_cso.time == 0.0f)
			{
				return;
			}
			
			// Resetting to the local origin first makes each shake centre on it rather than on an
			// offset a previous shake left.
			Camera.main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			iTween.ShakePosition
			(
				Camera.main.gameObject,
				iTween.Hash
				(
					"amount", _cso.amount,
					"delay", _cso.delay,
					"time", _cso.time,
					"islocal", true,
					"easetype", _cso.easeType
				)
			);
		}
	}
}
