/*
 * Two price records that pair a currency type with a price, one as an int and one as a float.
 */
namespace Dravetix.ColorRoad
{
    public class Payment
    {
        public CurrencyType Currency;
        public int Price;
    }
    public class FloatPayment
    {
        public CurrencyType Currency;
        public float Price;
    }
}
