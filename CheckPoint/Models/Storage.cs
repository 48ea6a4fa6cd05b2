/*
 * Every call reads or writes a key's whole JSON value, so Add loads and rewrites the full list. A
 * missing key, or one saved as null, reads as JSON null: default(T) from Load and an empty list
 * from LoadList.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace CheckPoint.Models
{
    /// <summary>
    /// Models kept as JSON in Preferences; lists keep their order
    /// </summary>
    internal static class Storage
    {
        public static T Load<T>(string key) => JsonConvert.DeserializeObject<T>(Preferences.Get(key, "null"));

        public static List<T> LoadList<T>(string key) => Load<List<T>>(key) ?? new List<T>();

        public static void Save(string key, object value) => Preferences.Set(key, JsonConvert.SerializeObject(value));

        public static void Add<T>(string key, T item)
        {
            var list = LoadList<T>(key);
            list.Add(item);
            Save(key, list);
        }
    }
}
