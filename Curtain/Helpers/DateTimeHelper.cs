using System;

namespace Curtain.Helpers
{
    /// <summary>
    /// 日期时间操作辅助类
    /// </summary>
    public static class DateTimeHelper
    {
        #region ==属性==

        //开始日期
        private static DayOfWeek _weekBegin;

        /// <summary>
        /// 获取或设置每周的开始日期
        /// </summary>
        public static DayOfWeek WeekBegin
        {
            get { return _weekBegin; }
            set
            {
                _weekBegin = value;
                if (_weekBegin > DayOfWeek.Monday) _weekBegin = DayOfWeek.Sunday;
            }
        }
        #endregion

        #region ==方法==

        #region ==日期和星期==

        /// <summary>
        /// 获取一段时间内指定星期的天数
        /// </summary>
        /// <param name="beginDate">一段时间的开始日期</param>
        /// <param name="days">一段时间的总天数</param>
        /// <param name="weeks">指定星期数组</param>
        /// <returns>指定星期的天数，当参数不正确时为 -1</returns>
        public static int DayOfWeeksInDays(DateTime beginDate, int days, params DayOfWeek[] weeks)
        {
            if (days < 1) return -1;
            if (weeks == null || weeks.Length == 0) weeks = new DayOfWeek[] { DayOfWeek.Sunday };

            int result = 0;
            DayOfWeek begin = beginDate.DayOfWeek;
            days += (int)begin;
            foreach (DayOfWeek week in weeks)
            {
                result += (days - (int)week - 1) / 7;
                if (begin <= week && (int)week < days) result += 1;
            }
            return result;
        }

        /// <summary>
        /// 获取一段时间内指定星期的天数
        /// </summary>
        /// <param name="beginDate">一段时间的开始日期</param>
        /// <param name="endDate">一段时间的结束日期</param>
        /// <param name="weeks">指定星期数组</param>
        /// <returns>指定星期的天数，当参数不正确时为 -1</returns>
        public static int DayOfWeeksInDays(DateTime beginDate, DateTime endDate, params DayOfWeek[] weeks)
        {
            return DayOfWeeksInDays(beginDate, (endDate.Date - beginDate.Date).Days + 1, weeks);
        }

        /// <summary>
        /// 获取指定年月内指定星期的天数
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="month">月份</param>
        /// <param name="weeks">指定星期数组</param>
        /// <returns>指定星期的天数</returns>
        public static int DayOfWeeksInMonth(int year, int month, params DayOfWeek[] weeks)
        {
            return DayOfWeeksInDays(new DateTime(year, month, 1), DateTime.DaysInMonth(year, month), weeks);
        }
        #endregion

        #region ==年中的周索引和周数==

        #region ==第 1 周 为当年 1 月 1 日 到当前周的最后一天==

        /// <summary>
        /// 获取当前周是所在年的第几周（第 1 周 为当年 1 月 1 日 到当前周的最后一天）
        /// </summary>
        /// <param name="date">当前日期</param>
        /// <returns>第几周，如果属于下一年的第一周则为 -1</returns>
        public static int WeekIndexOfYearOne(DateTime date)
        {
            DateTime January = new DateTime(date.Year, 1, 1);                   //1月1日
            int index = ((date.Date - January).Days + DayIndexInWeek(January) - 1) / 7 + 1;
            if (index > 52)
            {
                DateTime nextYear = new DateTime(date.Year + 1, 1, 1);
                if (InOneWeek(date, nextYear)) return -1;
            }
            return index;
        }
        #endregion

        #region ==第 1 周 为当年 第一个开始日（默认周日）所在的周==

        /// <summary>
        /// 获取当前周是所在年的第几周（第 1 周 为当年 第一个周开始日（默认周日）所在的周）
        /// </summary>
        /// <param name="date">当前日期</param>
        /// <returns>第几周，负数表示属于上一年的周</returns>
        public static int WeekIndexOfYear(DateTime date)
        {
            DateTime January = new DateTime(date.Year, 1, 1);                //1月1日

            //开始日期就是 1 月 1 日的情况
            if (January.DayOfWeek == WeekBegin)
            {
                return ((date.Date - January).Days) / 7 + 1;
            }

            January = January.AddDays(8 - DayIndexInWeek(January));             //当年第一个周开始日
            if (date >= January) return ((date.Date - January).Days) / 7 + 1;
            else return -WeekIndexOfYear(January.AddDays(-7));
        }

        /// <summary>
        /// 获取指定年份有几周（第 1 周 为当年 1 月 1 日 到当前周的最后一天）
        /// </summary>
        /// <param name="year">指定年份</param>
        /// <returns>当年周数</returns>
        public static int WeeksInYearOne(int year)
        {
            DateTime firstDateInYear = new DateTime(year, 1, 1);                                                        //当年的第一天
            int days = (DateTime.IsLeapYear(year) ? 366 : 365) + DayIndexInWeek(firstDateInYear) - 1;                   //当年的 天数 加上 第一天之前的固定时间
            return days / 7;
        }

        /// <summary>
        /// 获取指定年份有几周（第 1 周 为 当年 第一个（周日）开始日所在的周）
        /// </summary>
        /// <param name="year">指定年份</param>
        /// <returns>当年周数</returns>
        public static int WeeksInYear(int year)
        {
            return WeekIndexOfYear(new DateTime(year, 12, 31));
        }
        #endregion
        #endregion

        #region ==月中的周索引和周数==

        #region ==第 1 周 为当月 1 日 到当前周的最后一天==

        /// <summary>
        /// 获取当前周是所在月份的第几周（第 1 周 为当月 1 日 到当前周的最后一天）
        /// </summary>
        /// <param name="date">当前日期</param>
        /// <returns>当前周所在月份的位置</returns>
        public static int WeekIndexOfMonthOne(DateTime date)
        {
            DateTime firstDateMonth = new DateTime(date.Year, date.Month, 1);               //当月1号
            int index = (date.Date - firstDateMonth).Days + DayIndexInWeek(firstDateMonth);
            index = (index - 1) / 7 + 1;
            if (index > 4)
            {
                DateTime nextMonth = firstDateMonth.AddMonths(1);
                if (InOneWeek(date, nextMonth)) return -1;
            }
            return index;
        }

        /// <summary>
        /// 获取指定年份和月份有几周（第 1 周 为当月 1 日 到当前周的最后一天）
        /// </summary>
        /// <param name="year">指定年份</param>
        /// <param name="month">指定月份</param>
        /// <returns>当年周数</returns>
        public static int WeeksInMonthOne(int year, int month)
        {
            DateTime firstDateMonth = new DateTime(year, month, 1);                                                             //当月第一天
            int days = DateTime.DaysInMonth(year, month) + DayIndexInWeek(firstDateMonth) - 1;                                   //当月的 天数 加上 第一天之前的固定时间
            return days / 7;
        }
        #endregion

        #region ==第 1 周 为当月 第一个开始日（默认周日）所在的周==

        /// <summary>
        /// 获取当前周是所在月份的第几周（第 1 周 为当月 第一个（周日）开始日所在的周）
        /// <para>
        /// 当前日期在当月第一个周开始日之前时，返回上月对应周索引的负数
        /// </para>
        /// </summary>
        /// <param name="date">当前日期</param>
        /// <returns>第几周，负数表示属于上月的周</returns>
        public static int WeekIndexOfMonth(DateTime date)
        {
            DateTime firstDateMonth = new DateTime(date.Year, date.Month, 1);         //当月1日

            //开始日期就是 1 号的情况
            if (firstDateMonth.DayOfWeek == WeekBegin)
            {
                return ((date.Date - firstDateMonth).Days) / 7 + 1;
            }

            //第一个 开始日（默认周日） 月的索引
            firstDateMonth = firstDateMonth.AddDays(8 - DayIndexInWeek(firstDateMonth));     //当月第一个周开始日
            if (date >= firstDateMonth) return (date.Date - firstDateMonth).Days / 7 + 1;
            else return -WeekIndexOfMonth(firstDateMonth.AddDays(-7));
        }

        /// <summary>
        /// 获取指定年份和月份有几周（第 1 周 为当月 第一个（周日）开始日所在的周）
        /// </summary>
        /// <param name="year">指定年份</param>
        /// <param name="month">指定月份</param>
        /// <returns>当年周数</returns>
        public static int WeeksInMonth(int year, int month)
        {
            return WeekIndexOfMonth(new DateTime(year, month, 1).AddMonths(1).AddDays(-1));
        }
        #endregion
        #endregion

        #region ==判断在同一周==

        /// <summary>
        /// 判断 date1 和 date2 是不是在同一周（以 WeekBegin 为每周的开始）
        /// </summary>
        /// <param name="date1">比较日期1</param>
        /// <param name="date2">比较日期2</param>
        /// <returns>是否在同一周</returns>
        public static bool InOneWeek(DateTime date1, DateTime date2)
        {
            if (date1.Date == date2.Date) return true;
            if (date1 > date2)
            {
                if ((date1.Date - date2.Date).Days < DayIndexInWeek(date1)) return true;
                return false;
            }
            else
            {
                if ((date2.Date - date1.Date).Days < DayIndexInWeek(date2)) return true;
                return false;
            }
        }
        #endregion

        #region ==当日是本周的第几天==

        /// <summary>
        /// 获取当日是当前周的第几天（以 WeekBegin 为第一天，从 1 开始）
        /// </summary>
        /// <param name="date">日期</param>
        /// <returns>当日是当前周的第几天</returns>
        public static int DayIndexInWeek(DateTime date)
        {
            //如果星期天是第一天 则加 1
            if (WeekBegin == DayOfWeek.Sunday) return (int)date.DayOfWeek + 1;
            if (date.DayOfWeek == DayOfWeek.Sunday) return 7;
            return (int)date.DayOfWeek;
        }
        #endregion
        #endregion
    }
}
