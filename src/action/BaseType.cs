/*
 * Converts loosely typed values, such as entries from Param or database fields, into one of eight
 * supported types kept as static Type fields. IsBaseType reports whether a type is one of those
 * eight. GetObject performs the conversion and falls back to 0, false or DateTime.MinValue when
 * parsing fails, rather than throwing. Its isget flag is false only when the target type is not
 * handled.
 */
using System;
using System.Linq;
using System.Web;

namespace SelveZa.action
{
    /// <summary>
    /// 基础类型
    /// </summary>
    public class BaseType
    {
        public static bool IsBaseType(Type ParameterType)
        {
            // Matching uses exact Type equality, so nullable forms such as int? and types derived
            // from these are not treated as base types.
            if (ParameterType == BaseType.String ||
                ParameterType == BaseType.Int ||
                ParameterType == BaseType.Bool ||
                ParameterType == BaseType.Decimal ||
                ParameterType == BaseType.Double ||
                ParameterType == BaseType.Float ||
                ParameterType == BaseType.Long ||
                ParameterType == BaseType.DateTime
                )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 基础类型
        /// </summary>
        public static Type String = typeof(String);
        public static Type Int = typeof(Int32);
        public static Type Long = typeof(Int64);
        public static Type Float = typeof(float);
        public static Type Double = typeof(double);
        public static Type Bool = typeof(bool);
        public static Type DateTime = typeof(DateTime);
        public static Type Decimal = typeof(decimal);

        public static object GetObject(Type ParameterType, Object obj)
        {
            bool a = false;
            return GetObject(ParameterType, obj, out a);
        }

        public static object GetObject(Type ParameterType, Object obj,out bool isget)
        {
            // isget starts as true and is cleared only at the end for unsupported types. A null
            // input returns null with isget still true.
            isget = true;
            if (obj == null)
            {
                return null;
            }
            else if (obj.GetType() == ParameterType)
            {
                // The literal text "undefined" is treated as no value, both for a string that
                // already has the target type and for conversions to String.
                if (string.Concat(obj).Equals("undefined"))
                    return null;
                return obj;
            }
            else if (ParameterType == String)
            {
                if (string.Concat(obj).Equals("undefined"))
                    return null;
                return string.Concat(obj);
            }
            else if (ParameterType == Int)
            {
                int tt = 0;
                // A failed TryParse leaves 0, so "12a" and "3.5" both become 0.
                int.TryParse("" + obj, out tt);
                return tt;
            }
            else if (ParameterType == Bool)
            {
                string b1 = obj + "";
                // Only "1", "True" and "true" give true; "TRUE" and "yes" give false.
                if ("1".Equals(b1) || "True".Equals(b1) || "true".Equals(b1))
                    return true;
                return false;
            }
            else if (ParameterType == Decimal)
            {
                decimal a = 0;
                decimal.TryParse(obj + "", out a);
                return a;
            }
            else if (ParameterType == Double)
            {
                double a = 0;
                double.TryParse(obj + "", out a);
                return a;
            }
            else if (ParameterType == Float)
            {
                float a = 0;
                float.TryParse(obj + "", out a);
                return a;
            }
            else if (ParameterType == Long)
            {
                long a = 0;
                long.TryParse(obj + "", out a);
                return a;
            }
            else if (ParameterType == DateTime)
            {
                if (obj is System.DateTime)
                    return obj;
                else if (obj is MySql.Data.Types.MySqlDateTime)
                {
                    try
                    {
                        // MySqlDateTime.Value throws when the stored date is not a valid DateTime,
                        // and that case is mapped to DateTime.MinValue.
                        return ((MySql.Data.Types.MySqlDateTime)obj).Value;
                    }
                    catch
                    {
                        return System.DateTime.MinValue;
                    }
                }
                else
                {
                    string value = string.Concat(obj);
                    if (string.IsNullOrEmpty(value))
                        return System.DateTime.MinValue;
                    try
                    {
                        // Any fraction after the first dot is dropped, so "…12:30:45.123" becomes
                        // "…12:30:45". A 10-character date-only value in yyyy-MM-dd form gets "
                        // 00:00:00" appended.
                        if (value.IndexOf('.') > 0)
                        {
                            value = value.Substring(0, value.IndexOf('.'));
                        }
                        if (value.Length == 10)
                        {
                            value += " 00:00:00";
                        }
                        // ParseExact accepts only this layout. Other layouts, such as dates with
                        // slashes, throw, and the exception is turned into MinValue.
                        return System.DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", null);
                    }
                    catch (Exception)
                    {
                        return System.DateTime.MinValue;
                    }
                }
            }
            // Types not handled above return the original object unchanged, with isget set to
            // false.
            isget = false;
            return obj;
        }
    }
}
