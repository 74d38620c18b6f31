/*
 * Three unlock-condition records, each keyed by ItemID: a times count for ads, a currency type
 * with a count, and a KPI type with a target value.
 */
namespace Dravetix.ColorRoad
{
    public class AdUnlockData
    {
        public string ItemID;
        public int times;
    }
    public class CurrencyUnlockData
    {
        public string ItemID;
        public CurrencyType CurrencyType;//货币类型
        public int count;//次数
    }
    public class KPIUnlockData
    {
        public string ItemID;
        public KPIType KPIType;//KPI类型
        public int TargetValue;
    }
}
