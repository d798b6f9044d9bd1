using GarroVan.Core.Data.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace GarroVan.Core
{
    /// <summary>
    /// A collection of multiple purpose extensions to make recurring tasks easier.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// A generic deep clone method based on the BinaryFormatter. If performance ever get criticial it may be a
        /// good option to replace this with a custom cloning mechanism later on.
        /// </summary>
        /// <typeparam name="T">The underlaying type of the object</typeparam>
        /// <param name="obj">The source object to clone</param>
        /// <returns></returns>
        public static T DeepClone<T>(this T obj)
        {
            // The object graph must be marked Serializable throughout, so fields marked
            // NonSerialized come back as their default value in the copy.
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewind so deserialization reads the bytes just written rather than starting at
                // the end of the stream.
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// An extension method to get a dictionaly item based on the guid key. 
        /// It works similar to the dictionary[id] where instead of an exception the default value will be returned if not found.
        /// </summary>
        /// <typeparam name="T">The underlaying type of the object</typeparam>
        /// <param name="dictionary">The IDictionary type object sent with the extended class</param>
        /// <param name="key">Guid key used to to retrieve the value of the dictionary</param>
        /// <returns></returns>
        public static T Get<T>(this Dictionary<Guid, T> dictionary, Guid key)
        {
            // A missing key yields default(T), which is null for reference types, instead of
            // throwing.
            return (dictionary.ContainsKey(key)) ? dictionary[key] : default(T);
        }

        /// <summary>
        /// An extension method to get a dictionaly RhinoMappedObject based on the rhinoId.
        /// </summary>
        /// <typeparam name="T">The underlaying type of the object</typeparam>
        /// <param name="dictionary"></param>
        /// <param name="rhinoId"></param>
        /// <returns></returns>
        public static T GetByRhinoId<T>(this Dictionary<Guid, T> dictionary, Guid rhinoId) where T : RhinoMappedObject
        {
            // Scans every value, so the cost grows with the dictionary; returns null when no
            // object holds the Rhino id.
            return dictionary.Values.FirstOrDefault(v => v.RhinoIds.Contains(rhinoId));
        }

        /// <summary>
        /// Throws on the first duplicate key; entries added before that point stay in the target
        /// dictionary.
        /// </summary>
        public static void AddRange<T>(this Dictionary<Guid, RhinoMappedObject> dictionary, Dictionary<Guid, T> list) where T : RhinoMappedObject
        {
            foreach (var item in list)
            {
                dictionary.Add(item.Key, item.Value);
            }
        }
    }
}
