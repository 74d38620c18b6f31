/*
 * Dictionary of product entries keyed by their productID; a lookup with an unknown ID logs a
 * warning instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.Platform
{
    public class ProductDataCollection
    {      
        public Dictionary<string, Dravetix.ColorRoad.ProductData> Products
        {
            get
            {
                return products;
            }
        }

        public ProductDataCollection()
        {
            products = new Dictionary<string, Dravetix.ColorRoad.ProductData>();
        }

        public void AddProductData(Dravetix.ColorRoad.ProductData data)
        {
            // Dictionary.Add throws if the same productID is added twice.
            products.Add(data.productID, data);
        }

        public Dravetix.ColorRoad.ProductData GetProductDataByProductID(string productID)
        {
            Dravetix.ColorRoad.ProductData data;
           
            // On a miss, data holds the type's default value, which is returned after the warning.
            if (!products.TryGetValue(productID, out data))
            {
                Debug.LogWarningFormat("Invalid product ID {0}", productID);
            }

            return data;
        }

        private Dictionary<string, Dravetix.ColorRoad.ProductData> products;
    }
}
