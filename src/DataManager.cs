/*
 * Loads configuration objects by path and caches them per path in one process-wide instance. Load
 * returns the cached object when the path has been seen; otherwise LoadFromResources reads a
 * TextAsset under the Data folder, Deserialize turns it into the requested type according to
 * fileFormat, and the result is stored under that path, null included. PreLoad lets a caller
 * supply the asset directly and overwrite the cache entry, so a later Load for that path never
 * reads Resources.
 */
using Dravetix.ExcelSerializer;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DataManager
{
    /// <summary>
    /// 资源目录
    /// </summary>
    public const string BaseDirectory = "Data";

    private StringEnumConverter stringEnumConverter = new StringEnumConverter();

    /// <summary>
    /// Cache keyed by the path passed to Load or PreLoad, not by the full resource path; a value
    /// may be null after a failed load.
    /// </summary>
    private Dictionary<string, object> dataDictionary = new Dictionary<string, object>();

    private class Nested
    {
        /// <summary>
        /// An explicit static constructor keeps the runtime from initializing instance early, so
        /// the DataManager is created on the first read of Instance.
        /// </summary>
        static Nested()
        {

        }
        internal static readonly DataManager instance = new DataManager();
    }

    public static DataManager Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    /// <summary>
    /// 读取配置文件。
    /// 目前的做法。dataDictionary中已经读取的，直接返回。未读取的从资源目录中读取，然后保存到 dataDictionary 中使用。
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public object Load(string path,Type type)
    {
        if(dataDictionary.ContainsKey(path))
        {
            var obj = dataDictionary[path];
            if (obj == null)
                return null;
            Type t = obj.GetType();
            // Types must match exactly: a cached Weapon requested as Item fails here and returns
            // null, even though the cast would succeed.
            if(t != type)
            {
                UnityEngine.Debug.LogErrorFormat("Type not match, loaded={0}, expected={1}", obj.GetType(), type);
                return null;
            }
            return obj;
        }
     
        // load from resources
        var data = LoadData(path, type);
        dataDictionary.Add(path, data);
        return data;
    }

    public T Load<T>(string path)
    {
        return (T)Load(path, typeof(T));
    }

    /// <summary>
    /// 另外两种是读bson和bytes(二进制数据)
    /// 后续可以用到。
    /// </summary>
    /// <returns></returns>
    public enum FileFormat
    {
        Json,
        Bson,
        Binary,
    }

    /// <summary>
    /// Defaults to Json, the first enum member; Binary makes Deserialize throw
    /// ApplicationException.
    /// </summary>
    public FileFormat fileFormat;

    private object LoadData(string path, Type type)
    {
        return LoadFromResources(path, type);
    }

    /// <summary>
    /// 从resources目录读取文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private object LoadFromResources(string path, Type type)
    {
        var url = string.Format("{0}/{1}", BaseDirectory, path);

        var f = Resources.Load<TextAsset>(url);

        if (f == null)
        {
            UnityEngine.Debug.LogErrorFormat("File {0} is not found.", url);
            return null;
        }

        var obj = Deserialize(f, type);
        
        // The TextAsset is released only after Deserialize has built the object from its text or
        // bytes.
        Resources.UnloadAsset(f);//加载出来，反序列化后，卸载文件资源
        return obj;
    }

    /// <summary>
    /// 资源预加载。服务器传数据给客户端。
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <param name="asset"></param>
    public void PreLoad(string path,Type type,TextAsset asset)
    {
        // Deserialization happens before the cache check, and an existing entry is replaced with
        // only a warning.
        var data = Deserialize(asset,type);
        if(dataDictionary.ContainsKey(path))
        {
            Debug.LogWarningFormat("Replace data {0}", path);
        }
        dataDictionary[path] = data;
    }

    /// <summary>
    /// 反序列化
    /// </summary>
    /// <param name="asset"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    /// <exception cref="ApplicationException"></exception>
    private object Deserialize(TextAsset asset, Type type)
    {
        object parsedObject = null;
        if (fileFormat == FileFormat.Json)
        {
            var text = asset.text;
            parsedObject = JsonConvert.DeserializeObject(text, type, stringEnumConverter);
        }
        else if (fileFormat == FileFormat.Bson)
        {
            // Bson reads the raw bytes through a plain JsonSerializer, so the string enum
            // converter used for Json is not applied here.
            using (var stream = new MemoryStream(asset.bytes))
            {
                using (var reader = new Newtonsoft.Json.Bson.BsonReader(stream))
                {
                    var j = new JsonSerializer();
                    parsedObject = j.Deserialize(reader, type);
                }
            }
        }
        else
        {
            throw new ApplicationException("Unsupported FileFormat");
        }
        return parsedObject;
    }
}
