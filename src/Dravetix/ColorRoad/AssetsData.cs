/*
 * A plain data record for a resource-type store item, holding its ID and type, its name and icons,
 * an info string, and how it is unlocked.
 */
namespace Dravetix.ColorRoad
{
    /// <summary>
    /// 资源类商品物品
    /// </summary>
    public class AssetsData
    {
        public string ItemID;
        public ItemType ItemType;

        public string ItemName;

        public string IconName;

        public string AssetsIconName;

        public string AssetsIconShadow;
        public string AssetInfo;
        public UnlockType UnlockType;//解锁方式

        public string UnlockItemID;//解锁ID

        public bool isCanUnlock;//可购买
    }
}
