/*
 * Keeps user settings in a static in-memory Hashtable, which is persisted to a single file under
 * Application.persistentDataPath with BinaryFormatter. Read replaces the whole table with the
 * file's contents, and Write overwrites the file with the whole table. Changes made through
 * SetValue therefore last only until the next Read unless Write runs first.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

namespace Torvaria
{
    public static class UserData
    {
        private static readonly string file = "config.fensanix";
        private static Hashtable table = new Hashtable();

        public static object GetValue(object _key)
        {
            // Returns null both for an absent key and for a key stored with a null value; IsValue
            // tells the two apart.
            if(false == table.ContainsKey(_key)) return null;
            return table[_key];
        }

        public static bool IsValue(object _key)
        {
            if(false == table.ContainsKey(_key)) return false;
            return true;
        }

        public static void SetValue(object _key, object _value)
        {
            // Adds a new key or overwrites the existing value.
            if(false == table.ContainsKey(_key)) table.Add(_key, _value);
            else table[_key] = _value;
        }

        public static string GetExistStr()
        {
            // Diagnostic string of the form "path: True" or "path: False".
            return Application.persistentDataPath + "/" + file + ": " + File.Exists(Application.persistentDataPath + "/" + file);
        }

        public static bool Exists()
        {
            return File.Exists(Application.persistentDataPath + "/" + file);
        }

        public static void Delete()
        {
            if(false == Exists()) return;

            File.Delete(Application.persistentDataPath + "/" + file);
        }

        public static void Clear()
        {
            table.Clear();
        }

        public static void Clear(string _Key)
        {
            // Hashtable.Remove does nothing when the key is absent.
            table.Remove(_Key);
        }

        public static void Read()
        {
            // The table is emptied first, so values that were set but never written are lost.
            table.Clear();

            //파일 스트림으로 데이터 읽기
            FileStream file = new System.IO.FileStream(Application.persistentDataPath + "/" + UserData.file, System.IO.FileMode.OpenOrCreate);

            BinaryFormatter bf = new BinaryFormatter();
            table = bf.Deserialize(file) as Hashtable;

            file.Close();
        }

        public static void Write()
        {
            //시리얼로 데이더 파일 저장
            FileStream file = new System.IO.FileStream(Application.persistentDataPath + "/" + UserData.file, System.IO.FileMode.Create);

            BinaryFormatter bf = new BinaryFormatter();
            // Every key and value in the table must be serializable by BinaryFormatter for the
            // write to succeed.
            bf.Serialize(file, table);

            file.Close();
        }
    }
}
