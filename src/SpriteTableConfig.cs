/*
 * Asset listing folders to gather sprites from, each with a recursive flag and its collected
 * sprite paths.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteTableConfig : ScriptableObject
{
    [System.Serializable]
    public class Item
    {
        public string folderPath;
        public bool recursive;
        public List<string> spritePathList = new List<string>();
    }

    public List<Item> itemList = new List<Item>();
    
}
