/*
 * Holds one server request: its ID, a path taken from the concrete class's full name, and an
 * ordered list of name/value fields already turned into strings. Subclasses call AddField in their
 * constructors. NetworkProcessor.Send then posts GetForm(Config.token) to Config.ServerPath plus
 * GetPath(). ToFieldString decides how each value becomes text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LitJson;
using UnityEngine;

namespace Torvaria.Net.Request
{
    /// <summary>
    /// 서버 요청 하나의 내용: 요청 종류(ID), 경로, 보낼 필드들.
    /// 경로는 Torvaria.Net.Request 아래의 이름을 '/' 로 이은 것이다 (Guild.Admin.Menu.Notice -> "/Guild/Admin/Menu/Notice").
    /// 필드는 요청 클래스의 생성자 인자 이름 그대로 폼(application/x-www-form-urlencoded)으로 보낸다:
    /// 숫자와 문자열은 글자 그대로, 목록·사전·구조체는 JSON 글로 보낸다. 서버(stubs/GameServer)도 같은 규칙을 쓴다.
    /// </summary>
    public abstract class BaseData
    {
        public const string PathRoot = "Torvaria.Net.Request.";

        private readonly ID mID;
        private readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

        protected BaseData(ID _id)
        {
            mID = _id;
        }

        public ID GetID()
        {
            return mID;
        }

        /// 서버 주소 뒤에 붙는 요청 경로 ("/Server/Info")
        public string GetPath()
        {
            string name = GetType().FullName;
            if (name.StartsWith(PathRoot))
                name = name.Substring(PathRoot.Length);

            // For example, Torvaria.Net.Request.Endless+Begin, which is nested in the static class
            // Endless, becomes "/Endless/Begin". A type outside PathRoot keeps its whole namespace
            // in the path.
            return "/" + name.Replace('.', '/').Replace('+', '/');
        }

        /// 보낼 필드들 (이름, 값)
        public List<KeyValuePair<string, string>> GetFields()
        {
            // Returns a copy, so callers cannot add to or reorder the fields that get sent.
            return new List<KeyValuePair<string, string>>(mFields);
        }

        public string GetField(string _name)
        {
            foreach (var field in mFields)
            {
                // The first match wins. A name added twice is sent twice, and this returns the
                // earlier value.
                if (field.Key == _name)
                    return field.Value;
            }
            return null;
        }

        protected void AddField(string _name, object _value)
        {
            mFields.Add(new KeyValuePair<string, string>(_name, ToFieldString(_value)));
        }

        /// 토큰을 더한 폼
        public WWWForm GetForm(string _token)
        {
            WWWForm form = new WWWForm();

            foreach (var field in mFields)
                form.AddField(field.Key, field.Value);

            // The token goes last, after the request's own fields, and only when it is not empty.
            if (string.IsNullOrEmpty(_token) == false)
                form.AddField("token", _token);

            return form;
        }

        public static string ToFieldString(object _value)
        {
            // Null becomes an empty string, so the field is still sent, with no value.
            if (_value == null)
                return string.Empty;

            if (_value is string)
                return (string)_value;

            // bool is checked before IConvertible, which would give "True", so the lower-case form
            // is sent.
            if (_value is bool)
                return ((bool)_value) ? "true" : "false";

            // Enums are sent as their number and must be checked before IConvertible, which they
            // also implement. For example, a value of 2 is sent as "2", not as its name.
            if (_value is Enum)
                return Convert.ToInt32(_value).ToString(CultureInfo.InvariantCulture);

            // Invariant culture keeps a value like 1.5 from being written with a comma on some
            // device locales.
            if (_value is IConvertible)
                return Convert.ToString(_value, CultureInfo.InvariantCulture);

            // Anything else, such as a List<int>, is sent as JSON text, for example [1,2,3].
            return JsonMapper.ToJson(_value);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(GetPath());

            for (int i = 0; i < mFields.Count; ++i)
            {
                sb.Append(i == 0 ? "?" : "&");
                // Values are appended as stored, without URL escaping, for example
                // "/Endless/Begin?floor=3".
                sb.Append(mFields[i].Key).Append('=').Append(mFields[i].Value);
            }

            return sb.ToString();
        }
    }
}
