using System.Collections;
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 궁극기 연출 카메라. 켜져 있는 동안 등록한 오브젝트들의 레이어를 바꾸고, 꺼지면 되돌린다.
	/// Add* : 연출 중 가릴 것 (hideLayer), Insert* : 연출 중 보일 것 (showLayer).
	/// 2D 는 UI 오브젝트, Renderer 는 3D 오브젝트(자식 포함)의 Renderer 가 있는 것만 (유닛 자신의 레이어는 편(TorvariaIdentifier)이라 그대로).
	/// </summary>
	public class SetLayerOnEnable : MonoBehaviour
	{
		public int hideLayer = 31;
		public int showLayer = 30;
		public int hide2DLayer = 31;
		public int show2DLayer = 30;

		// GameObject -> 원래 레이어
		Hashtable orgLayers = new Hashtable();
		ArrayList entries = new ArrayList();

		class Entry
		{
			public GameObject go;
			public int layer;
			public bool renderers;
		}

		public void AddRenderer(GameObject _go) { Register(_go, hideLayer, true); }
		public void InsertRenderer(GameObject _go) { Register(_go, showLayer, true); }
		public void Add2D(GameObject _go) { Register(_go, hide2DLayer); }
		public void Insert2D(GameObject _go) { Register(_go, show2DLayer); }
		public void Add(GameObject _go) { Register(_go, hideLayer); }
		public void Insert(GameObject _go) { Register(_go, showLayer); }

		public void AddParticleSystem(Object _o)
		{
			GameObject go = _o as GameObject;
			if (go == null && _o is Component)
			{
				go = (_o as Component).gameObject;
			}
			Register(go, hideLayer);
		}

		void Register(GameObject _go, int _layer, bool _renderers = false)
		{
			if (_go == null)
			{
				return;
			}

			Entry e = new Entry();
			e.go = _go;
			e.layer = _layer;
			e.renderers = _renderers;
			entries.Add(e);

			if (isActiveAndEnabled)
			{
				Apply(e);
			}
		}

		void Apply(Entry _e)
		{
			if (_e.go == null)
			{
				return;
			}

			Component[] parts = _e.renderers ? (Component[])_e.go.GetComponentsInChildren<Renderer>(true) : _e.go.GetComponentsInChildren<Transform>(true);
			foreach (Component t in parts)
			{
				if (!orgLayers.Contains(t.gameObject))
				{
					orgLayers.Add(t.gameObject, t.gameObject.layer);
				}
				t.gameObject.layer = _e.layer;
			}
		}

		void OnEnable()
		{
			foreach (Entry e in entries)
			{
				Apply(e);
			}
		}

		void OnDisable()
		{
			foreach (DictionaryEntry d in orgLayers)
			{
				GameObject go = d.Key as GameObject;
				if (go != null)
				{
					go.layer = (int)d.Value;
				}
			}
			orgLayers.Clear();
			entries.Clear();
		}
	}
}
