// Stand-in for Unity's serializer and JsonUtility, handed on to Newtonsoft.Json with Unity's rules:
// public and [SerializeField] fields, never properties; a UnityEngine.Object as {"instanceID":N}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// ToJson, FromJson and FromJsonOverwrite pass through Newtonsoft.Json with one shared settings
    /// object. Its resolver limits members to Fields and sends UnityEngine.Object values, and list
    /// or array items of that type, through ObjectReferenceConverter. Reading an inline asset
    /// creates a ScriptableObject, fills it, then calls OnEnable.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Serialization.settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Serialization.settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Serialization.settings);
        }
    }

    internal static class Serialization
    {
        internal static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>
        /// The resource path of the asset being loaded, and how many assets inline in it so far.
        /// </summary>
        internal static string loadingPath;
        internal static int inlineCount;

        /// <summary>
        /// The fields Unity serializes, declared in type and its bases below stop.
        /// </summary>
        internal static IEnumerable<FieldInfo> Fields(Type type, Type stop)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            // A public field marked [NonSerialized] is kept, unlike Unity's serializer, which
            // skips it.
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly));
            return fields;
        }

        /// <summary>
        /// As Unity's serializer does: a serialized field of a [Serializable] class or list type is
        /// never null.
        /// </summary>
        internal static void FillDefaults(Object obj)
        {
            foreach (FieldInfo field in Fields(obj.GetType(), typeof(Object)))
            {
                Type type = field.FieldType;
                if (field.GetValue(obj) != null || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                    continue;
                if (type.IsArray)
                    field.SetValue(obj, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(obj, Activator.CreateInstance(type));
            }
        }

        internal static int StableId(string key)
        {
            uint hash = 2166136261;
            foreach (char c in key)
                hash = (hash ^ c) * 16777619;
            return (int)(hash & 0x3FFFFFFF) + 1;
        }

        private class UnityContractResolver : DefaultContractResolver
        {
            private static readonly ObjectReferenceConverter references = new ObjectReferenceConverter();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // A Dictionary field is kept and Newtonsoft.Json writes it as an object, unlike
                // Unity's serializer, which skips dictionaries.
                return Fields(objectType, typeof(Object)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                Type type = property.PropertyType;
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type))
                    property.Converter = references;
                else if (element != null && typeof(Object).IsAssignableFrom(element))
                    property.ItemConverter = references;
                return property;
            }
        }

        /// <summary>
        /// Writes {"instanceID":N}; reads it back as the live object, or reads an asset written inline.
        /// </summary>
        private class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object obj = value as Object;
                new JObject(new JProperty("instanceID", obj ? obj.instanceID : 0)).WriteTo(writer);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;
                JObject json = JObject.Load(reader);
                if (json.Count == 1 && json["instanceID"] != null)
                {
                    Object.live.TryGetValue((int)json["instanceID"], out Object found);
                    return objectType.IsInstanceOfType(found) ? found : null;
                }
                ScriptableObject asset = ScriptableObject.Create(objectType);
                if (loadingPath != null)
                    asset.SetAssetId(StableId(loadingPath + "#" + ++inlineCount));
                serializer.Populate(json.CreateReader(), asset);
                Engine.Call(asset, "OnEnable");
                return asset;
            }
        }
    }
}
