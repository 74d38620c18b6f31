/*
 * Links a remove-ads item ID to an int TargetPayment value.
 */
namespace Dravetix.ColorRoad
{
    public class RemoveAdsItem
    {
        public string itemID;
        public int TargetPayment;
    }
}
