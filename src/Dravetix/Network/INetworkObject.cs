namespace Dravetix.Network
{
    /// <summary>
    /// An object kept in a network dictionary under its instance ID.
    /// </summary>
    public interface INetworkObject
    {
        int InstanceID { get; set; }
    }
}
