/*
 * Tag name constants, and helpers that report whether a collider's or GameObject's tag equals any
 * entry in a list.
 */
using UnityEngine;

public static class Tag
{
    public const string Player = "Player";
    public const string Enemy = "Enemy";
    public const string Item = "Item";

    public static bool CheckTag(Collider other, string[] targetTags)
    {
        // Returns at the first match; an empty list gives false.
        foreach(string tag in targetTags)
        {
            if(other.CompareTag(tag))
            {
                return true;
            }
        }

        return false;
    }

    public static bool CheckTag(GameObject other, string[] targetTags)
    {
        foreach (string tag in targetTags)
        {
            if (other.CompareTag(tag))
            {
                return true;
            }
        }

        return false;
    }
}
