namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Inside this namespace the name Version resolves to this class rather than System.Version.
    /// </summary>
    public class Version
    {
        //schema version
        public const string CurrentVersion = "1.0.0";
        
        //save version
        public string saveVersion;
    }
}
