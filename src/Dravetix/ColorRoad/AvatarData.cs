/*
 * A plain data record for an avatar item: item and model IDs, names, a default-model flag, unlock
 * settings and the asset name it uses in game.
 */
using Dravetix.ColorRoad;

namespace Dravetix.ColorRoad
{
    public class AvatarData
    {
        public string ItemID;
        public string ModelID;
        public ItemType ItemType;
        public string ItemName;
        public string Description;

        public string ModelName;

        public bool defaultModel;

        public UnlockType UnlockType;//解锁方式

        public string UnlockItemID;//解锁ID

        public string InGameAssetName;
    }
}
