/*
 * Finds and invokes static non-public methods by name through reflection, with helpers to list
 * such methods, test for one and read their parameter types. The private methods in the
 * UnityMethod region are the built-in targets, each applying one action to an array of objects
 * cast to GameObject. GetArgsInfo returns Korean help text for their arguments, and Call with only
 * a name targets this class itself.
 */
using System.Reflection;
using UnityEngine;

namespace Fensanix
{
    public static class MethodCollection
    {
        #region >> Fields
        /// <summary>
        /// Only static non-public methods are matched, so public or instance methods are never
        /// found by these helpers.
        /// </summary>
        private static readonly BindingFlags bf = BindingFlags.Static | BindingFlags.NonPublic;
        #endregion

        #region >> Functions
        public static void Call(string _func, object[] _params)
        {
            Call(typeof(MethodCollection), _func, _params);
        }
        public static void Call(System.Type _type, string _func, object[] _params)
        {
            // GetMethod returns null for an unknown name, which makes the call throw
            // NullReferenceException; an overloaded name makes it throw AmbiguousMatchException.
            // _params must match the target's parameters in count and type.
            _type.GetMethod(_func, bf).Invoke(null, _params);
        }
        public static string[] GetMethods(System.Type _type)
        {
            MethodInfo[] infos = _type.GetMethods(bf);
            string[] methodNames = new string[infos.Length];
            int i = 0;
            foreach (MethodInfo e in infos)
                methodNames[i++] = e.Name;

            return methodNames;
        }
        public static bool HasMethod(System.Type _type, string _func)
        {
            if (_type.GetMethod(_func, bf) == null)
                return false;
            return true;
        }
        public static System.Type[] GetParamTypes(System.Type _type, string _func)
        {
            ParameterInfo[] types = _type.GetMethod(_func, bf).GetParameters();
            System.Type[] rType = new System.Type[types.Length];
            for (int i = 0; i < rType.Length; ++i)
                rType[i] = types[i].ParameterType;
            return rType;
        }
        /// <summary>
        /// Appends the simple names of the method's parameter types to the prefix, then removes
        /// every occurrence of _filtering. Example: prefix 'P' with SetActive's (Object[], Boolean)
        /// gives 'PObject[]Boolean', and filtering '[]' gives 'PObjectBoolean'.
        /// </summary>
        public static string GetParamClassName(System.Type _owner, string _func, string _prefix, string _filtering)
        {
            System.Type[] types = GetParamTypes(_owner, _func);
            string pName = _prefix;
            foreach (System.Type e in types)
                pName += e.Name;

            if (_filtering != "")
                pName = pName.Replace(_filtering, "");

            return pName;
        }
        #endregion

        #region >> UnityMethod
        /// <summary>
        /// Every target must be a GameObject; the cast throws for any other Object.
        /// </summary>
        private static void SetActive(Object[] _targets, bool _active)
        {
            foreach (Object e in _targets)
                ((GameObject)e).SetActive(_active);
        }

        private static void SendMessage(Object[] _targets, string _function)
        {
            foreach (Object e in _targets)
                ((GameObject)e).SendMessage(_function);
        }

        /// <summary>
        /// The component is looked up by type name and must be a MonoBehaviour on the object
        /// itself; otherwise the as-cast yields null and setting enabled throws.
        /// </summary>
        private static void EnableComponent(Object[] _targets, string _comp, bool _enabled)
        {
            foreach (Object e in _targets)
                (((GameObject)e).GetComponent(_comp) as MonoBehaviour).enabled = _enabled;
        }

        /// <summary>
        /// Changes every Collider on each target and its children, and logs each change.
        /// </summary>
        private static void EnableCollider(Object[] _targets, bool _enabled)
        {
            foreach (Object e in _targets)
                foreach (Collider c in ((GameObject)e).GetComponentsInChildren<Collider>())
                {
                    c.enabled = _enabled;
                    Debug.Log(c.gameObject.name + ": " + _enabled);
                }
        }

        /// <summary>
        /// A positive fade time cross-fades to the clip over that many seconds, while zero or less
        /// plays it at once. It applies to every Animation on each target and its children.
        /// </summary>
        private static void PlayAnim(Object[] _targets, string _anim, float _fadeTime)
        {
            Util.BaseDelegateParams animFunc = null;
            if (_fadeTime > 0f)
                animFunc = (_params) => { (_params[0] as Animation).CrossFade(_anim, _fadeTime); };
            else
                animFunc = (_params) => { (_params[0] as Animation).Play(_anim); };

            foreach (GameObject e in _targets)
                foreach (Animation a in e.GetComponentsInChildren<Animation>())
                    animFunc(new object[] { a });
        }
        #endregion

        #region >> Helper
        /// <summary>
        /// Names without help text give an empty string.
        /// </summary>
        public static string GetArgsInfo(string _func)
        {
            switch (_func)
            {
                case "SetActive":
                    return "Targets: 대상(상위 지정 불가)\nCheck: 활성화 여부";
                case "EnableComponent":
                    return "Targets: 대상(상위 지정 불가)\nText: Component 이름\nCheck: 활성화 여부";
                case "EnableCollider":
                    return "Targets: 대상\nCheck: 활성화 여부";
                case "SendMessage":
                    return "Targets: 대상(상위 지정 불가)\nText: Message";
                case "PlayAnim":
                    return "Targets: 대상\nText: Anim name\nValue: 블랜딩 시간(초)";
            }
            return "";
        }
        #endregion
    }
}
