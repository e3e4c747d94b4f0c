/*
 * Wraps one raw value and converts it on demand to string, numeric and DateTime types; null or
 * empty text gives 0 or DateTime.MinValue. getValue maps CLR type names such as Int32 to the
 * matching conversion. Its AField overload also enforces range, required, length and regex rules,
 * throwing with the field name in the message. toObj and getType use a separate short vocabulary
 * (Int, Float, Decimal) and fall back to string.
 */
using System;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.log;
namespace SelveZa.db
{
    public class ObjItem
    {
        /// <summary>
        /// The wrapped value. A bare "-" is replaced by the string "0" at construction, so every
        /// conversion reads it as zero.
        /// </summary>
        object FObject;

        public ObjItem(object Obj)
        {
            FObject = Obj;
            if (FObject != null && "-".Equals(FObject.ToString()))
                FObject = "0";
        }
        /// <summary>
        /// 获取原始对象
        /// </summary>

        public object Get()
        {
            return FObject;
        }

        /// <summary>
        /// DateTime values get the yyyy-MM-dd HH:mm:ss pattern, other values use their own
        /// ToString, and null stays null.
        /// </summary>
        public override string ToString()
        {
            if (FObject != null)
            {
                if (FObject is DateTime)
                {
                    return ((DateTime)FObject).ToString("yyyy-MM-dd HH:mm:ss");
                }
                return FObject.ToString();
            }
            return null;
          
        }

        /// <summary>
        ///  /// 获取int
        /// </summary>

        public int ToInt()
        {
          int i = 0;
            if (FObject != null)
            {
                if (FObject.ToString() != "")
                {
                  try
                  {
                    // Convert.ToInt32 rounds numeric values: the double 3.7 gives 4 and 2.5 gives
                    // 2. A string such as "3.7" fails there, and the fallback floors it to 3.
                    i = Convert.ToInt32(FObject);
                  }
                  catch
                  {
                    
                    i = int.Parse(Math.Floor(decimal.Parse(FObject.ToString())) + "");
                  }
                }
            }
            return i;
        }

        public decimal ToDecimal()
        {
            // Parses the text form with decimal.Parse, so non-numeric text throws; null or empty
            // gives 0.
            decimal i;
            i = 0;
            if (FObject != null && FObject.ToString() != "")
            {
                if ("-".Equals(FObject.ToString()))
                    FObject = "0";
                i = decimal.Parse(FObject.ToString());
            }
            return i;
        }

        public float ToFloat()
        {
            float i;
            i = 0;
            if (FObject != null && FObject.ToString() != "")
              
                i = float.Parse(FObject.ToString());
            return i;
        }

        public double ToDouble()
        {
            double i;
            i = 0;
            if (FObject != null && FObject.ToString() != "")
                i = double.Parse(FObject.ToString());
            return i;
        }

        public long ToLong()
        {
            long i;
            i = 0;
            if (FObject != null && FObject.ToString() != "")
                i = long.Parse(FObject.ToString());
            return i;
        }
        #region ToDateTime 转换日期类型
        /// <summary>
        /// Null or empty gives DateTime.MinValue instead of throwing; other values go through
        /// Convert.ToDateTime.
        /// </summary>
        public DateTime ToDateTime()
        {
            DateTime a = DateTime.MinValue;
            if (FObject != null && FObject.ToString() != "")
                a = Convert.ToDateTime(FObject);
            return a;
        }
        #endregion

        #region getValue 按字段类型转换并返回实际值
        ///不存在验证
        public object getValue(string type)
        {
            // type uses CLR type names such as Int32 and Single. Decimal and any unlisted name
            // give null, as does a null String value.
            if (type.Equals("Int32"))
            {
                int ret = ToInt();
                return ret;
            }
            if (type.Equals("String"))
            {
                string ret = ToString();
                return ret;
            }
            if (type.Equals("Int64"))
            {
                long ret = ToLong();
                return ret;
            }
            if (type.Equals("Double"))
            {
                double ret = ToDouble();
                return ret;
            }
            if (type.Equals("Single"))
            {
                float ret = ToFloat();
                return ret;
            }
            if (type.Equals("DateTime"))
            {
                DateTime ret = ToDateTime();
                return ret;
            }
            return null;
        }
        ///验证
        public object getValue(string type, AField af, string Name)
        {
            // The range is checked only when af.Min and af.Max differ, so equal bounds mean no
            // range. Bounds are inclusive: with Min 1 and Max 10, the value 10 passes and 11
            // throws.
            if (type.Equals("Int32"))
            {
                int ret = ToInt();
                if (af.Min != af.Max)
                {
                    if (ret < af.Min)
                        throw new Exception("【" + Name + "】必须大于【" + af.Min + "】！");
                    if (ret > af.Max)
                        throw new Exception("【" + Name + "】必须小于【" + af.Max + "】！");
                }
                return ret;
            }
            if (type.Equals("String"))
            {
                string ret = ToString();
                // The required check treats whitespace-only text as empty.
                if (!af.IsNull)
                {
                    if (ret == null || ret.Trim().Length == 0)
                        throw new Exception("【" + Name + "】不能为空！");
                }
                if (ret != null)
                {
                    // Length is measured after trimming, so "  abc " against Length 3 passes. The
                    // regex still sees the untrimmed text.
                    if (ret.Trim().Length > af.Length)
                        throw new Exception("【" + Name + "】最多允许输入【" + af.Length + "】个字符！");
                    if (af.Reg.Trim().Length > 0)
                    {
                        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(af.Reg.Trim());
                        if (!reg.IsMatch(ret))
                        {
                            // A non-blank af.RegMsg replaces the default message.
                            if (af.RegMsg.Trim().Length > 0)
                                throw new Exception(af.RegMsg);
                            throw new Exception("请输入有效的【" + Name + "】！");
                        }
                    }
                }
                return ret;
            }
            if (type.Equals("Int64"))
            {
                long ret = ToLong();
                if (af.Min != af.Max)
                {
                    if (ret < af.Min)
                        throw new Exception("【" + Name + "】必须大于【" + af.Min + "】！");
                    if (ret > af.Max)
                        throw new Exception("【" + Name + "】必须小于【" + af.Max + "】！");
                }
                return ret;
            }
            if (type.Equals("Double"))
            {
                double ret = ToDouble();
                if (af.Min != af.Max)
                {
                    if (ret < af.Min)
                        throw new Exception("【" + Name + "】必须大于【" + af.Min + "】！");
                    if (ret > af.Max)
                        throw new Exception("【" + Name + "】必须小于【" + af.Max + "】！");
                }
                return ret;
            }
            if (type.Equals("Single"))
            {
                Single ret = ToFloat();
                if (af.Min != af.Max)
                {
                    if (ret < af.Min)
                        throw new Exception("【" + Name + "】必须大于【" + af.Min + "】！");
                    if (ret > af.Max)
                        throw new Exception("【" + Name + "】必须小于【" + af.Max + "】！");
                }
                return ret;
            }
            if (type.Equals("DateTime"))
            {
                // DateTime values are converted but not validated.
                DateTime ret = ToDateTime();
                return ret;
            }
            return null;
        }
        #endregion

        #region isBaseType 判斷是否基本类型
        /// <summary>
        /// Returns true for exactly the six names that getValue converts.
        /// </summary>
        public static bool isBaseType(string type)
        {
            if (type.Equals("Int32"))
            {
                return true;
            }
            if (type.Equals("String"))
            {
                return true;
            }
            if (type.Equals("Int64"))
            {
                return true;
            }
            if (type.Equals("Double"))
            {
                return true;
            }
            if (type.Equals("Single"))
            {
                return true;
            }
            if (type.Equals("DateTime"))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region isString 判断是否为字符
        /// <summary>
        /// Numeric names return false, while String, DateTime and any unlisted name return true, so
        /// unknown types are treated like text.
        /// </summary>
        public static bool isString(string type)
        {
            if (type.Equals("Int32"))
            {
                return false;
            }
            if (type.Equals("String"))
            {
                return true;
            }
            if (type.Equals("Int64"))
            {
                return false;
            }
            if (type.Equals("Double"))
            {
                return false;
            }
            if (type.Equals("Single"))
            {
                return false;
            }
            if (type.Equals("DateTime"))
            {
                return true;
            }
            return true;
        }
        #endregion

        #region IsNull  判断是否为空
        /// <summary>
        /// True for null and for whitespace-only text. DBNull.Value has empty text and so counts as
        /// null here.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return ToString() == null || ToString().Trim().Length == 0;
            }
        }
        #endregion

        #region toObj  按类型转换
        /// <summary>
        /// Uses the short names Int, Double, Decimal, Float and DateTime, unlike getValue. Anything
        /// else, including Int32, returns the string form.
        /// </summary>
        public object toObj(string type)
        {
            if ("Int".Equals(type))
                return ToInt();
            if ("Double".Equals(type))
                return ToDouble();
            if ("Decimal".Equals(type))
                return ToDecimal();
            if ("Float".Equals(type))
                return ToFloat();
            if ("DateTime".Equals(type))
                return ToDateTime();
            return ToString();
        }

        /// <summary>
        /// 得到类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Type getType(string type)
        {
            // Matches toObj name for name, so getType(t) is the type of toObj(t)'s result.
            if ("Int".Equals(type))
                return typeof(int);
            if ("Double".Equals(type))
                return typeof(double);
            if ("Decimal".Equals(type))
                return typeof(decimal);
            if ("Float".Equals(type))
                return typeof(float);
            if ("DateTime".Equals(type))
                return typeof(DateTime);
            return typeof(string); 
        }
        #endregion
    }
}
