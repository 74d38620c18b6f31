/*
 * Marks string fields with an AudioUsage category through a field-only Unity PropertyAttribute;
 * AudioName uses it to group its audio clip name constants under main menu or in-game use.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class AudioNameAttribute : PropertyAttribute
{
    public AudioUsage usage;
    public AudioNameAttribute(AudioUsage p_usage)
    {
        usage = p_usage;
    }

    /// <summary>
    /// Without an argument, usage keeps the default value of AudioUsage.
    /// </summary>
    public AudioNameAttribute()
    {
    }
}

public class AudioName
{
    [AudioName(AudioUsage.MainMenuAudio)]
    public const string BGM = "game_maoudamashii_7_rock52";
    [AudioName(AudioUsage.MainMenuAudio)]
    public const string UnLockItem = "UnlockStory";
    [AudioName(AudioUsage.MainMenuAudio)]
    public const string Click = "Confirm_Click";
    [AudioName(AudioUsage.InGameAudio)]
    public const string BGMInGame = "game_maoudamashii_5_casino04";
    [AudioName(AudioUsage.InGameAudio)]
    public const string Eat = "MonsterBorn1";
    [AudioName(AudioUsage.InGameAudio)]
    public const string Upgrade = "Upgrade";
}
