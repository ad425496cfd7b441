/*
 * Base type for records looked up by a string key. Get and GetWithoutException both scan the array
 * in order and return the first entry whose key equals the given one, or null when none matches.
 */
namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     */   
    public class KeyData {
        public string key;
        
        /*!
         * \brief retrieve KeyData instance
         */  
        static public T Get<T>(T[] _repo, string _key) where T : KeyData {
            KeyData[] srcRepo = (KeyData[])_repo;
            foreach(KeyData data in srcRepo)
                if(data.key == _key) return data as T;

            return default(T);
        }
        
        static public T GetWithoutException<T>(T[] _repo, string _key) where T : KeyData {
            KeyData[] srcRepo = (KeyData[])_repo;
            foreach(KeyData data in srcRepo)
                if(data.key == _key) return data as T;
            return default(T);
        }
    }
}
