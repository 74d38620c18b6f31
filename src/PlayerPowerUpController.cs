/*
 * Holds a process-wide set of power-ups keyed by type, at most one per type. PlayerController
 * reads the set in Start and then clears it. The dictionary is created on the first AddPowerUp, so
 * GetAllPowerUp returns null until then.
 */
using System.Collections.Generic;

public enum PowerUpType
{
    None,
    ScaleUp,
    SpeedUp,
}
public class PowerUpConfig
{
    public PowerUpType powerUpType;

}
public class PlayerPowerUpController {
    #region Nested
    /// <summary>
    /// The nested class's static initializer builds the single instance the first time Instance is
    /// read.
    /// </summary>
    class Nested
    {
        internal static readonly PlayerPowerUpController instance = new PlayerPowerUpController();
    }

    public static PlayerPowerUpController Instance
    {
        get
        {
            return Nested.instance;
        }
    }
    #endregion

    private Dictionary<PowerUpType, PowerUpConfig> powerUpItems;
    public void AddPowerUp(PowerUpType type)
    {
        if(powerUpItems == null)
        {
            powerUpItems = new Dictionary<PowerUpType, PowerUpConfig>();
        }
        if (powerUpItems.ContainsKey(type))
            return;

        powerUpItems.Add(type, new PowerUpConfig() { powerUpType = type });
    }

    public Dictionary<PowerUpType, PowerUpConfig> GetAllPowerUp()
    {
        // Returns the live dictionary, not a copy, so a later ClearAllPowerUp empties what callers
        // hold.
        return this.powerUpItems;
    }

    public void ClearAllPowerUp()
    {
        if (powerUpItems == null)
            return;
        this.powerUpItems.Clear();
    }

    public void RemovePowerUp(PowerUpType type)
    {
        if (powerUpItems == null || !powerUpItems.ContainsKey(type))
            return;

        this.powerUpItems.Remove(type);
    }
}
