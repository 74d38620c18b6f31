/*
 * A data record for a currency item. It exposes ItemID and ItemType as properties to meet
 * IItemData, and keeps the currency kind, amount, bonus, icon, name, description and effect colour
 * as labelled public fields.
 */
using Dravetix.ExcelSerializer;

namespace Dravetix.ColorRoad
{
    public class CurrencyItemData:IItemData
    {
        public ItemType ItemType { get; set; }
        public string ItemID { get; set; }
        [DisplayName("货币类型")]
        public CurrencyType CurrencyType;

        [DisplayName("货币数量")]
        public int Amount;

        /// <summary>
        /// Extra names another item by its ItemID rather than holding a number.
        /// </summary>
        [DisplayName("额外赠送(填ItemID)")]
        public string Extra;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("物品名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("特效颜色")]
        public string FxColorKey;
    }
}
