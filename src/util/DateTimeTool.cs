/*
 * Builds and parses DateTime values for date-range work. Today, Yesterday and
 * GetCurrDateTimeByType truncate a time to midnight by formatting it as text and parsing it back,
 * then derive period bounds from that midnight. parse turns a range string into a
 * DateTimeDuanInfo, padding partial timestamps to the full "yyyy-MM-dd HH:mm:ss" form that
 * DateTime.ParseExact needs; ToDate wraps the same call.
 */
using System;

namespace SelveZa.util
{
    /// <summary>
    /// 时间操作工具类
    /// </summary>
    public class DateTimeTool
    {
        /// <summary>
        /// 当前日期
        /// </summary>
        public static DateTime Today
        {
            get
            {
                // Formatting only the date part and appending midnight drops the time of day
                // before the value is parsed back.
                return ToDate(DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00", "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 昨天日期
        /// </summary>
        public static DateTime Yesterday
        {
            get
            {
                DateTime date = DateTime.Now;
                date = date.AddDays(-1);
                return ToDate(date.ToString("yyyy-MM-dd") + " 00:00:00", "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 时间格式化
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static string FormatToString(object obj, string f)
        {
            // Only DateTime values use the format f. Any other object falls back to its own
            // ToString, and a null obj throws.
            if (obj is DateTime)
                return ((DateTime)obj).ToString(f);
            else
                return obj.ToString();
        }

        /// <summary>
        /// 获取指定日期所在年，月，季，周，日的起始-结束时间
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DateTime[] GetCurrDateTimeByType(int type)
        {
            return GetCurrDateTimeByType(DateTime.Now, type);
        }

        /// <summary>
        /// 获取指定日期所在年，月，季，周，日的起始-结束时间
        /// </summary>
        /// <param name="date"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DateTime[] GetCurrDateTimeByType(DateTime date, int type)
        {
            // Every type starts from this midnight value. Each end bound is the next period's
            // start minus one second, so a range runs inclusively up to 23:59:59 of its last day.
            DateTime dayStart = DateTime.Parse(date.ToString("yyyy-MM-dd 00:00:00"));
            DateTime[] dates = new DateTime[2];
            if (type == 1)
            {
                // Type 1 is the whole calendar year that contains date.
                dates[0] = DateTime.Parse(dayStart.ToString("yyyy-01-01"));
                dates[1] = DateTime.Parse(dayStart.ToString("yyyy-01-01")).AddYears(1).AddSeconds(-1);
            }
            else if (type == 2)
            {
                // Type 2 steps back Day - 1 days to reach the 1st of the month.
                dates[0] = dayStart.AddDays(1 - dayStart.Day);
                dates[1] = dates[0].AddMonths(1).AddSeconds(-1);
            }
            else if (type == 3)
            {
                // Type 3 is the quarter: (Month - 1) % 3 counts the months past the quarter's
                // first month. Month 8 gives 1, so the 1st of month 8 moves back to the 1st of
                // month 7, and the end is 3 months later minus a second.
                dates[0] = dayStart.AddDays(1 - dayStart.Day).AddMonths(0 - (dayStart.Month - 1) % 3);
                dates[1] = dates[0].AddMonths(3).AddSeconds(-1);
            }
            else if (type == 4)
            {
                // Type 4 is a Monday-to-Sunday week. The "d" format yields the numeric DayOfWeek
                // and Sunday's 0 becomes 7, so a Wednesday (3) steps back 2 days to Monday.
                int dayOfWeek = Convert.ToInt32(dayStart.DayOfWeek.ToString("d"));
                if (dayOfWeek == 0)
                    dayOfWeek = 7;
                dates[0] = dayStart.AddDays(1 - dayOfWeek);
                dates[1] = dates[0].AddDays(7).AddSeconds(-1);
            }
            else
            {
                // Any other type value falls back to the single day.
                dates[0] = dayStart;
                dates[1] = dayStart.AddDays(1).AddSeconds(-1);
            }
            return dates;
        }

        /// <summary>
        /// 转换成DateTime
        /// </summary>
        /// <param name="d"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static DateTime ToDate(string d, string f)
        {
            // A null provider means the current culture, and input that does not match f exactly
            // throws FormatException.
            return DateTime.ParseExact(d, f, null);
        }


        public static DateTimeDuanInfo parse(string fv)
        {
            // No "~" gives one part, running from the start to now. One "~" gives a start and an
            // end. More parts set Sucess false and leave Start and End at their defaults.
            string[] fvs = fv.Split('~');
            DateTimeDuanInfo info = new DateTimeDuanInfo();
            if (fvs.Length == 1)
            {
                string start = fvs[0].Trim();
                // Length picks the precision: 10 is date only, 13 adds the hour and 16 adds
                // minutes. Other lengths pass through unchanged and must already be the full
                // 19-character form.
                if (start.Length == 10)
                {
                    start += " 00:00:00";
                }
                else if (start.Length == 13)
                {
                    start += ":00:00";
                }
                else if (start.Length == 16)
                {
                    start += ":00";
                }
                info.Start = DateTime.ParseExact(start, "yyyy-MM-dd HH:mm:ss", null);
                info.End = DateTime.Now;
                info.Sucess = true;
            }
            else if (fvs.Length == 2)
            {
                string start = fvs[0].Trim();
                string End = fvs[1].Trim();
                if (start.Length == 10)
                {
                    start += " 00:00:00";
                    // The end gets the last second of its unit, chosen by the start's length, so
                    // both sides need the same precision. A 13-character pair, for example, pads
                    // to ":00:00" and ":59:59".
                    End += " 23:59:59";
                }
                else if (start.Length == 13)
                {
                    start += ":00:00";
                    End += ":59:59";
                }
                else if (start.Length == 16)
                {
                    start += ":00";
                    End += ":59";
                }
                // Parse failures throw rather than setting Sucess false; Sucess only reports a
                // wrong number of parts.
                info.Start = DateTime.ParseExact(start, "yyyy-MM-dd HH:mm:ss", null);
                info.End = DateTime.ParseExact(End, "yyyy-MM-dd HH:mm:ss", null);
                info.Sucess = true;
            }
            else
                info.Sucess = false;

            return info;
        }

    }


    /// <summary>
    /// Result of parse: Sucess reports whether the part count was valid, and Start and End hold the
    /// bounds.
    /// </summary>
    public class DateTimeDuanInfo
    {
        public bool Sucess
        {
            set;
            get;
        }
        public DateTime Start
        {
            set;
            get;
        }
        public DateTime End
        {
            set;
            get;
        }

    }

}
