/*
 * Thin wrappers over Newtonsoft.Json that turn objects into JSON text and JSON text back into
 * objects; Cut uses DeserializeJsonToList to read material arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
namespace Optimizer
{
    public class JsonHelper
    {
        /// <summary> 
        /// SerializeObject 
        /// </summary> 
        public static string SerializeObject(Object o)
        {
            return JsonConvert.SerializeObject(o);
        }
        /// <summary> 
        /// 反序列化JSON到给定的对象 
        /// </summary> 
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
            // The as cast returns null instead of throwing when the parsed value is not a T, for
            // example when the text is JSON null.
            return o as T;
        }
        /// <summary> 
        /// 反序列化JSON到给定的JSONList对象集合 
        /// </summary> 
        public static List<T> DeserializeJsonToList<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
            // As above, JSON null gives null rather than an empty list.
            return o as List<T>;
        }
        /// <summary> 
        /// 反序列化JSON到动态匿名类型 
        /// </summary> 
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            return JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
        }
    }
}
