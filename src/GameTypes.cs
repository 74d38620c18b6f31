using System.Collections.Generic;
using UnityEngine;

public enum GameType
{
    NomalGame,
    SoloGame,
    BattleGame
}

public enum SceneType
{
    City
}

/// <summary>
/// Holds instances made from it and takes them back.
/// </summary>
public interface IInstanceContainer
{
    void Recycle(GameObject instance);
}

/// <summary>
/// A list of sprites, picked by index or at random.
/// </summary>
public class SpriteTable : ScriptableObject
{
    public List<Sprite> spriteList = new List<Sprite>();
}

/// <summary>
/// Which set of sounds a clip belongs to.
/// </summary>
public enum AudioUsage
{
    Common,
    MainMenuAudio,
    InGameAudio
}

public enum LevelMode
{
    Normal,
    Solo,
    BattleRoyale,
    Story
}
