/*
 * Sets the _ColorBlending shader property for a limited time, either on all skinned mesh renderers
 * of an object or on one material, then restores the earlier colour. Each timed change runs as a
 * coroutine on this component, started through Do. Base colours are cached per renderer so
 * restores find the right value. ChangeOrgColor and RestoreOrgColor let permanent recolours
 * replace or bring back that cached colour. The first instance to wake becomes the static
 * instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
	public class ChangeColorBlending : MonoBehaviour
	{
		private static ChangeColorBlending instChangeColorBlending;
		public static ChangeColorBlending Inst{get{return instChangeColorBlending;}}
		
		public static readonly string ColorBlendingKey = "_ColorBlending";
		
		/// <summary>
		/// Base colour per renderer, read on first use and overwritten by ChangeOrgColor and
		/// RestoreOrgColor; timed blends restore to it.
		/// </summary>
		private System.Collections.Hashtable orgColorsPerSkinnedMeshRenderer = new System.Collections.Hashtable();
		private System.Collections.ArrayList alreadySet = new System.Collections.ArrayList();
		/// <summary>
		/// For each renderer given a permanent colour, the base colour it had before the first such
		/// change.
		/// </summary>
		private System.Collections.Hashtable changedOrgColors = new System.Collections.Hashtable();
		
		private void Awake()
		{
			if(instChangeColorBlending != null)
			{
				return;
			}
			instChangeColorBlending = this;
		}
		
		private void OnLevelWasLoaded(int _level)
		{
			orgColorsPerSkinnedMeshRenderer.Clear();
			alreadySet.Clear();
			changedOrgColors.Clear();
		}
		
		private Color GetOrgColor(SkinnedMeshRenderer _renderer, string _colorKey)
		{
			if(orgColorsPerSkinnedMeshRenderer.Contains(_renderer))
			{
				return (Color)orgColorsPerSkinnedMeshRenderer[_renderer];
			}
			
			// Only the renderer's first material is read, and that colour then stands for all its
			// materials.
			Color color = _renderer.material.GetColor(_colorKey);
			orgColorsPerSkinnedMeshRenderer.Add(_renderer, color);

			return color;
		}
		
		public static bool CheckValidMaterial(Material _m)
		{
			return _m.HasProperty(ColorBlendingKey);
		}
		
		private IEnumerator CoroutineChangeAllMaterial
		(
			GameObject _target,
			Color _c,
			float _life
		)
		{
			Renderer[] renderers = _target.GetComponentsInChildren<SkinnedMeshRenderer>();
			if(renderers == null || renderers.Length == 0)
			{
				yield break;
			}
			
			if(!CheckValidMaterial(renderers[0].material))
			{
				yield break;
			}
			
			foreach(SkinnedMeshRenderer renderer in renderers)
			{
				if(alreadySet.Contains(renderer))
				{
					yield break;
				}
				
				// Must run before the colour is overwritten, or the first blend would cache the
				// blend colour as the original.
				GetOrgColor(renderer, ColorBlendingKey);
				foreach(Material m in renderer.materials)
				{
					m.SetColor(ColorBlendingKey, _c);
				}
				
				alreadySet.Add(renderer);
			}
			
			yield return new WaitForSeconds(_life);

			// Unity's null check is true once the target was destroyed during the wait, and then
			// nothing is restored.
			if(_target == null)
			{
				yield break;
			}
			
			foreach(SkinnedMeshRenderer renderer in renderers)
			{
				// Reads the cache again instead of a colour saved before the wait, so a
				// ChangeOrgColor made meanwhile is what gets restored.
				Color orgColor = GetOrgColor(renderer, ColorBlendingKey);
				foreach(Material m in renderer.materials)
				{
					m.SetColor(ColorBlendingKey, orgColor);
				}
				alreadySet.Remove(renderer);
			}
		}
		
		private IEnumerator CoroutineChangeMaterial
		(
			Material _mat,
			Color _c,
			float _life
		)
		{
			if(!CheckValidMaterial(_mat))
			{
				yield break;
			}
			
			// Acts only when the current colour is fully transparent; a material already showing a
			// blend is left alone.
			if(_mat.GetColor(ColorBlendingKey).a > 0.0f)
			{
				yield break;
			}
			
			Color orgColor = _mat.GetColor(ColorBlendingKey);
			_mat.SetColor(ColorBlendingKey, _c);
			
			yield return new WaitForSeconds(_life);
			
			if(_mat == null)
			{
				yield break;
			}
			
			_mat.SetColor(ColorBlendingKey, orgColor);
		}
		
		private Color GetOrgColorWithChanged(SkinnedMeshRenderer _renderer, string _colorKey)
		{
			if(changedOrgColors.Contains(_renderer))
			{
				return (Color)changedOrgColors[_renderer];
			}
			
			return GetOrgColor(_renderer, _colorKey);
		}
		
		public void ChangeOrgColor(GameObject _target, Color _newColor)
		{
			Renderer[] renderers = _target.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(SkinnedMeshRenderer renderer in renderers)
			{
				// oldColor is the colour from before the first permanent change when one is
				// recorded, else the cached base.
				Color oldColor = GetOrgColorWithChanged(renderer, ColorBlendingKey);
				orgColorsPerSkinnedMeshRenderer[renderer] = _newColor;
				if(!changedOrgColors.Contains(renderer))
				{
					changedOrgColors.Add(renderer, oldColor);
				}
				
				// Repaints only when the first material still shows oldColor; otherwise, e.g.
				// during a timed blend, only the cache changes.
				if(renderer.material.GetColor(ColorBlendingKey) != oldColor)
				{
					continue;
				}
				
				foreach(Material m in renderer.materials)
				{
					m.SetColor(ColorBlendingKey, _newColor);
				}
			}
		}
		
		public void RestoreOrgColor(GameObject _target, Color _oldColor)
		{
			Renderer[] renderers = _target.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(SkinnedMeshRenderer renderer in renderers)
			{
				if(!changedOrgColors.Contains(renderer))
				{
					continue;
				}
				
				Color orgColor = (Color)changedOrgColors[renderer];
				orgColorsPerSkinnedMeshRenderer[renderer] = orgColor;
				
				// As in ChangeOrgColor, materials are repainted only if the first one currently
				// shows _oldColor.
				if(renderer.material.GetColor(ColorBlendingKey) != _oldColor)
				{
					continue;
				}
				
				foreach(Material m in renderer.materials)
				{
					m.SetColor(ColorBlendingKey, orgColor);
				}
			}
		}
		
		public void Do
		(
			GameObject _target,
			ColorBlendingInfo _cbi,
			float _forceLife
		)
		{
			// A positive _forceLife overrides the preset; e.g. 0 with _cbi.life 1.5 blends for 1.5
			// s, while 3 blends for 3 s.
			float life = _forceLife > 0 ? _forceLife : _cbi.life;
			
			StartCoroutine(CoroutineChangeAllMaterial(_target, _cbi.color, life));
		}
		
		public void Do
		(
			Material _mat,
			ColorBlendingInfo _cbi,
			float _forceLife
		)
		{
			float life = _forceLife > 0 ? _forceLife : _cbi.life;

			StartCoroutine(CoroutineChangeMaterial(_mat, _cbi.color, life));
		}
	}
}
