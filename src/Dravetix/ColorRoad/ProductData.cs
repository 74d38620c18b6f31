/*
 * Describes a purchasable product: its product ID and name, separate Apple App Store and Google
 * Play IDs, a reference to the item it maps to, a comment, a decimal default price and an int pay
 * code.
 */
using Dravetix.ExcelSerializer;
using Newtonsoft.Json;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class ProductDataRef
    {
        /// <summary>
        /// RemoveAd is the only category a product reference can name.
        /// </summary>
        public enum Category
        {
            RemoveAd
        }

        public Category category;

        public string itemID;//ID
    }
    public class ProductData
    {
        public string productID;
        public string productName;//产品的名称

        public string appleAppStoreID;

        public string googlePlayID;

        [DisplayName("物品引用")]
        public ProductDataRef itemRef;

        [DisplayName("商品备注")]
        public string comment;

        [DisplayName("默认价格")]
        public decimal defaultPrice;
        public int VIGamePayCode;
    }
}
