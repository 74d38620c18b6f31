/*
 * Wraps the list of hint item records in one object.
 */
using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
    public class HintDataContainer
    {
        public List<HintItemData> HintItems;
    }
}
