/*
 * Pairs an in-app purchase ID with an item reference.
 */
using Dravetix.ExcelSerializer;

namespace Dravetix.ColorRoad
{
	public class IAPData
    {
        public string ID;
        public ItemReferenceData Item;
    }
}
