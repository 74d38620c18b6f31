using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Counts the KPI events the game posts, by type.
    /// </summary>
    public class ObjectiveManager
    {
        private readonly Dictionary<KPIType, int> counters = new Dictionary<KPIType, int>();

        public void PostEvent(KPIType type, int value)
        {
            int count;
            counters.TryGetValue(type, out count);
            counters[type] = count + value;
        }
    }
}
