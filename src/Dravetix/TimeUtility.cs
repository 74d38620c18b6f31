/*
 * Gives the local current time and compares two times by calendar date alone, ignoring their time
 * of day.
 */
using System;

namespace Dravetix
{
    /// <summary>
    /// 时间工具：本地时间与按日比较。
    /// </summary>
    public static class TimeUtility
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        public static bool IsSameDay(DateTime a, DateTime b)
        {
            return a.Date == b.Date;
        }
    }
}
