using System.Runtime.InteropServices;
using UnityEngine;

namespace Zenvotix
{
    /// <summary>
    /// Each method forwards to a JavaScript function linked as __Internal; the build must include
    /// those functions.
    /// </summary>
    public class TestLocalStorage : MonoBehaviour
    {
        // Importa a função JavaScript para salvar no localStorage
        [DllImport("__Internal")]
        private static extern void SetLocalStorage(string key, string value);

        // Importa a função JavaScript para buscar valores do localStorage
        [DllImport("__Internal")]
        private static extern string GetLocalStorage(string key);
        [DllImport("__Internal")]
        private static extern void RemoveLocalStorage(string key);

        public void Save(string key,string value)
        {
            SetLocalStorage(key, value);
        }


        public string Load(string key)
        {
            return GetLocalStorage(key);
        }

        public void Remove (string key)
        {
            RemoveLocalStorage(key);
        }
    }
}
