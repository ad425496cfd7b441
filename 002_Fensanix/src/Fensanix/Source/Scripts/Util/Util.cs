/*
 * Collects shared helpers: delegate types, a condition check that logs and throws, prefab
 * instantiation from a reference or from Resources with local or world placement, a screen
 * raycast, child removal, layer masks, a real-time wait, server time conversion, enum parsing and
 * shuffling. Every Resources overload goes through LoadPrefab, so a missing path throws through
 * CheckCondition before anything is instantiated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
        public delegate float FloatDelegateParams(params object[] _params);
        public delegate void BaseDelegateInt(int _value);
        public delegate void BaseDelegateGO(GameObject _go);

        public static void CheckCondition(bool _condition)
        {
            CheckCondition(_condition, "");
        }

        public static void CheckCondition(bool _condition, string _msg)
        {
            // Logs and then throws, so a failed check stops the caller instead of only printing.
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
            // Assigning parent keeps world values and changes the local ones, so the saved local
            // position, rotation and scale are restored after it; a prefab at local (0,1,0) stays
            // at (0,1,0) under the parent.
            _child.parent = _parent;
            _child.localPosition = pos;
            _child.localRotation = rot;
            _child.localScale = scale;
        }

        public static void CheckComponent<T>(Component _owner, ref T _comp) where T : Component
        {
            // A component is looked up only when none was passed, and the check throws if it is
            // still missing.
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
            // With worldPositionStays set to true, the object keeps its world position, rotation
            // and scale under the new parent.
            go.transform.SetParent(_parent, true);
            return go;
        }

        public static GameObject InstantiatePrefab(GameObject _prefab, Vector3 _pos, bool _local)
        {
            GameObject go = UnityEngine.Object.Instantiate(_prefab) as GameObject;
            // The new object has no parent, so both branches place it at the same world point.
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
            // Unlimited distance; only layers in the mask can be hit, and a miss returns null.
            if (!Physics.Raycast(_camera.ScreenPointToRay(_screenPoint), out hit, Mathf.Infinity, _mask.value))
                return null;
            return hit.collider.gameObject;
        }

        public static IEnumerator WaitForStart(float _delay, BaseDelegate _func)
        {
            yield return new WaitForSeconds(_delay);
            _func();
        }

        static GameObject LoadPrefab(string _path)
        {
            GameObject prefab = Resources.Load<GameObject>(_path);
            CheckCondition(prefab != null, _path);
            return prefab;
        }

        /// Resources 의 프리팹을 만든다
        public static GameObject InstantiateResource(string _path)
        {
            return UnityEngine.Object.Instantiate(LoadPrefab(_path)) as GameObject;
        }

        /// Resources 의 프리팹을 만들어 부모에 붙인다 (프리팹의 local 값을 유지)
        public static GameObject InstantiateResource(string _path, Transform _parent)
        {
            return InstantiatePrefab(LoadPrefab(_path), _parent);
        }

        public static GameObject InstantiateResource(string _path, Transform _parent, bool _local)
        {
            return InstantiatePrefab(LoadPrefab(_path), _parent, _local);
        }

        public static GameObject InstantiateResource(string _path, Vector3 _pos, Quaternion _rot)
        {
            return InstantiatePrefab(LoadPrefab(_path), _pos, _rot);
        }

        /// Resources 의 프리팹을 부모 아래 _offset (local) 위치에 만든다
        public static GameObject InstantiateResource(string _path, Transform _parent, Vector3 _offset)
        {
            GameObject go = InstantiateResource(_path, _parent);
            go.transform.localPosition = _offset;
            return go;
        }

        /// Resources 의 프리팹을 월드 위치 _pos 에 만든다
        public static GameObject InstantiateResource(string _path, Vector3 _pos)
        {
            GameObject go = InstantiateResource(_path);
            go.transform.position = _pos;
            return go;
        }

        /// 자식들을 모두 지운다
        public static void SafeDestroyAllTransform(this Transform _parent)
        {
            if (_parent == null) return;
            // Destroy happens at the end of the frame, so each child is also switched off to
            // vanish at once; the children stay counted until then.
            for (int i = _parent.childCount - 1; i >= 0; i--)
            {
                GameObject child = _parent.GetChild(i).gameObject;
                child.SetActive(false);
                UnityEngine.Object.Destroy(child);
            }
        }

        /// 레이어 이름의 마스크
        public static LayerMask ToLayerMask(string _layerName)
        {
            // An unknown name makes NameToLayer return -1, and 1 << -1 in C# shifts by 31, giving
            // only the top bit.
            LayerMask mask = 1 << LayerMask.NameToLayer(_layerName);
            return mask;
        }

        public static LayerMask ToLayerMask(int _layer)
        {
            LayerMask mask = 1 << _layer;
            return mask;
        }

        /// Time.timeScale 에 상관없이 기다린다
        public static IEnumerator CoroutineWaitForRealSeconds(float _seconds)
        {
            // Uses real time, so it is unaffected by Time.timeScale; zero or negative seconds end
            // without yielding.
            float end = Time.realtimeSinceStartup + _seconds;
            while (Time.realtimeSinceStartup < end)
            {
                yield return null;
            }
        }

        static DateTime ServerTimeToLocal(double _time)
        {
            // Server time is seconds since the Unix epoch in UTC, converted to the device's local
            // time zone.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(_time).ToLocalTime();
        }

        /// 서버 시각(초)의 그 해 몇 번째 주인지
        public static int GetCurrentWeekOfYear(double _time)
        {
            DateTime date = ServerTimeToLocal(_time);
            // With FirstDay and Sunday, week 1 is the week holding January 1, and each new week
            // starts on Sunday: if January 1 is a Wednesday, Sunday January 5 starts week 2.
            return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        }

        /// 서버 시각(초)의 요일 (일요일 = 0)
        public static int GetCurrentDayOfWeek(double _time)
        {
            // In local time, Sunday is 0 and Saturday is 6.
            return (int)ServerTimeToLocal(_time).DayOfWeek;
        }

        public static T ToEnum<T>(string _value)
        {
            // Matching ignores case; a name that matches no member throws from Enum.Parse.
            return (T)Enum.Parse(typeof(T), _value, true);
        }

        /// 섞는다
        public static void Shuffle<T>(IList<T> _list)
        {
            for (int i = _list.Count - 1; i > 0; i--)
            {
                // The int Range excludes its maximum, so i + 1 lets element i stay put; each slot
                // from the end is swapped with a random one at or below it.
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = _list[i];
                _list[i] = _list[j];
                _list[j] = temp;
            }
        }
    }
}
