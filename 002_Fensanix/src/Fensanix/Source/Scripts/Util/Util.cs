using System;
using System.Collections;
using UnityEngine;

namespace Fensanix
{
    /// <summary>
    /// Fensanix 공용 도구: 델리게이트 형식과 조건 검사, 프리팹 생성, 레이캐스트.
    /// </summary>
    public static class Util
    {
        public delegate void BaseDelegate();
        public delegate void BaseDelegateParams(params object[] _params);
        public delegate void BaseDelegateString(string _str);
        public delegate bool CheckerDelegate();
        public delegate bool CheckerDelegateParams(params object[] _params);

        public static void CheckCondition(bool _condition)
        {
            CheckCondition(_condition, "");
        }

        public static void CheckCondition(bool _condition, string _msg)
        {
            if (_condition) return;
            Debug.LogError("CheckCondition failed. " + _msg);
            throw new Exception("CheckCondition failed. " + _msg);
        }

        /// 부모에 붙이면서 프리팹의 local 위치, 회전, 크기를 유지한다.
        public static void AttachToParent(Transform _parent, Transform _child)
        {
            Vector3 pos = _child.localPosition;
            Quaternion rot = _child.localRotation;
            Vector3 scale = _child.localScale;
            _child.parent = _parent;
            _child.localPosition = pos;
            _child.localRotation = rot;
            _child.localScale = scale;
        }

        public static void CheckComponent<T>(Component _owner, ref T _comp) where T : Component
        {
            if (_comp == null) _comp = _owner.GetComponent<T>();
            CheckCondition(_comp != null, typeof(T).Name + " is not found in " + _owner.name);
        }

        public static GameObject InstantiatePrefab(GameObject _prefab, Transform _parent)
        {
            GameObject go = UnityEngine.Object.Instantiate(_prefab) as GameObject;
            AttachToParent(_parent, go.transform);
            return go;
        }

        /// _local: 프리팹의 local 위치, 회전, 크기를 유지한다 (false 면 월드 값을 유지)
        public static GameObject InstantiatePrefab(GameObject _prefab, Transform _parent, bool _local)
        {
            if (_local) return InstantiatePrefab(_prefab, _parent);
            GameObject go = UnityEngine.Object.Instantiate(_prefab) as GameObject;
            go.transform.SetParent(_parent, true);
            return go;
        }

        public static GameObject InstantiatePrefab(GameObject _prefab, Vector3 _pos, bool _local)
        {
            GameObject go = UnityEngine.Object.Instantiate(_prefab) as GameObject;
            if (_local) go.transform.localPosition = _pos;
            else go.transform.position = _pos;
            return go;
        }

        public static GameObject InstantiatePrefab(GameObject _prefab, Vector3 _pos, Quaternion _rot)
        {
            return UnityEngine.Object.Instantiate(_prefab, _pos, _rot) as GameObject;
        }

        /// 화면 좌표에서 쏜 광선에 처음 맞는 오브젝트
        public static GameObject Raycast(Camera _camera, LayerMask _mask, Vector3 _screenPoint)
        {
            RaycastHit hit;
            if (!Physics.Raycast(_camera.ScreenPointToRay(_screenPoint), out hit, Mathf.Infinity, _mask.value))
                return null;
            return hit.collider.gameObject;
        }

        public static IEnumerator WaitForStart(float _delay, BaseDelegate _func)
        {
            yield return new WaitForSeconds(_delay);
            _func();
        }
    }
}
