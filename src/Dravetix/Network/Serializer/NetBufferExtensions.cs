using System;
using System.Collections.Generic;
using Lidgren.Network;
using Newtonsoft.Json;

namespace Dravetix.Network.Serializer
{
    /// <summary>
    /// Reading and writing of dates, whole objects (as JSON text) and dictionary deltas.
    /// </summary>
    public static class NetBufferExtensions
    {
        public static void Write(this NetBuffer buffer, DateTime time)
        {
            buffer.Write(time.ToBinary());
        }

        public static DateTime ReadDateTime(this NetBuffer buffer)
        {
            return DateTime.FromBinary(buffer.ReadInt64());
        }

        public static void WriteObject(this NetBuffer buffer, object obj)
        {
            buffer.Write(JsonConvert.SerializeObject(obj));
        }

        public static object ReadObject(this NetBuffer buffer, Type type)
        {
            return JsonConvert.DeserializeObject(buffer.ReadString(), type);
        }

        public static T ReadObject<T>(this NetBuffer buffer)
        {
            return (T)buffer.ReadObject(typeof(T));
        }

        /// <summary>
        /// Writes the entries of current that are new or differ from the snapshot, then the keys the
        /// snapshot has and current lacks; the snapshot then holds copies of what was sent.
        /// </summary>
        public static void WriteMessageDictionaryDelta<TKey, TValue>(this NetBuffer buffer, IDictionary<TKey, TValue> current, IDictionary<TKey, TValue> snapshot)
        {
            var changed = new List<KeyValuePair<TKey, string>>();
            foreach (var pair in current)
            {
                TValue old;
                var json = JsonConvert.SerializeObject(pair.Value);
                if (!snapshot.TryGetValue(pair.Key, out old) || JsonConvert.SerializeObject(old) != json)
                {
                    changed.Add(new KeyValuePair<TKey, string>(pair.Key, json));
                }
            }

            var removed = new List<TKey>();
            foreach (var key in snapshot.Keys)
            {
                if (!current.ContainsKey(key))
                {
                    removed.Add(key);
                }
            }

            buffer.Write(changed.Count);
            foreach (var pair in changed)
            {
                buffer.WriteObject(pair.Key);
                buffer.Write(pair.Value);
                snapshot[pair.Key] = JsonConvert.DeserializeObject<TValue>(pair.Value);
            }

            buffer.Write(removed.Count);
            foreach (var key in removed)
            {
                buffer.WriteObject(key);
                snapshot.Remove(key);
            }
        }

        /// <summary>
        /// Applies a delta. A changed entry is updated in place, so that holders of the entry see its
        /// new values, then removed and added again, so that listeners of the dictionary see every
        /// received entry as an addition.
        /// </summary>
        public static void ReadMessageDictionaryDelta<TKey, TValue>(this NetBuffer buffer, IDictionary<TKey, TValue> target)
        {
            int changedCount = buffer.ReadInt32();
            for (int i = 0; i < changedCount; i++)
            {
                var key = buffer.ReadObject<TKey>();
                var json = buffer.ReadString();
                TValue value;
                if (target.TryGetValue(key, out value))
                {
                    JsonConvert.PopulateObject(json, value);
                    target.Remove(key);
                }
                else
                {
                    value = JsonConvert.DeserializeObject<TValue>(json);
                }
                target.Add(key, value);
            }

            int removedCount = buffer.ReadInt32();
            for (int i = 0; i < removedCount; i++)
            {
                target.Remove(buffer.ReadObject<TKey>());
            }
        }
    }
}
