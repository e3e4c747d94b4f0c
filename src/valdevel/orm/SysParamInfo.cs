/*
 * Declares two record types on connection VISDB: SysParam, keyed by Id and OrgCode, and
 * SysParamSet, keyed by Id alone. SysParam adds typed readers over its text values. The plain
 * group reads PValue and the O-prefixed group reads POValue. Each reader returns false or zero for
 * null or empty text instead of throwing. The numeric readers call TryParse with no culture
 * argument, so parsing follows the current culture.
 */
using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    [OTable(TableName = "SYS_PARAM", CName = "系统参数", DbConn = "VISDB", AutoCreate = true)]
    public class SysParam
    {
        [OField(IsKey = true, Name = "ID", IType = FiledInputType.IntInput)]
        public int Id { get; set; }

        /// <summary>
        /// Together with Id this forms the key pair, so the same Id can hold a separate value for
        /// each OrgCode.
        /// </summary>
        [OField(IsKey = true, Name = "机构编码", IType = FiledInputType.IntInput)]
        public int OrgCode { get; set; }

        /// <summary>
        /// 参数名称
        /// <para>isSearch=1</para>
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "参数名称", IsSearch = true, IType = FiledInputType.TextBox)]
        public string PName { get; set; }
        /// <summary>
        /// 参数值
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "参数值", IType = FiledInputType.TextBox)]
        public string PValue { get; set; }
        /// <summary>
        /// 附加值
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "附加值", IType = FiledInputType.TextArea)]
        public string POValue { get; set; }
        /// <summary>
        /// 附加值文本
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "T附加值", IType = FiledInputType.TextArea)]
        public string PTValue { get; set; }
        /// <summary>
        /// 备注
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "备注", Gdt = GetDataType.NoDB, IType = FiledInputType.TextArea)]
        public string Remark { get; set; }

        /// <summary>
        /// Only the exact text "1" counts as true, so "true" or " 1" with a space gives false.
        /// </summary>
        public bool toBool()
        {
            if (string.IsNullOrEmpty(PValue)) return false;
            else return "1".Equals(PValue);
        }

        /// <summary>
        /// The TryParse result is not checked and a failed parse leaves va at 0. So "abc", "3.5" or
        /// "3000000000" (beyond int range) all return 0 instead of throwing. Surrounding spaces are
        /// accepted, so " 12 " gives 12, while toBool(" 1") stays false.
        /// </summary>
        public int toInt()
        {
            if (string.IsNullOrEmpty(PValue)) return 0;
            else
            {
                int va = 0;
                int.TryParse(PValue, out va);
                return va;
            }
        }

        /// <summary>
        /// Works like toInt but over the long range, so "3000000000" returns 3000000000 here while
        /// toInt returns 0 for it.
        /// </summary>
        public long toLong()
        {
            if (string.IsNullOrEmpty(PValue)) return 0L;
            else
            {
                long va = 0L;
                long.TryParse(PValue, out va);
                return va;
            }
        }

        /// <summary>
        /// The decimal separator follows the current culture, so "1.5" reads as 1.5 only where '.'
        /// is that separator. Text that fails to parse gives 0.
        /// </summary>
        public double toDouble()
        {
            if (string.IsNullOrEmpty(PValue)) return 0;
            else
            {
                double va = 0;
                double.TryParse(PValue, out va);
                return va;
            }
        }

        /// <summary>
        /// float keeps about seven significant digits, so "123456789" comes back as 123456792.
        /// </summary>
        public float toFloat()
        {
            if (string.IsNullOrEmpty(PValue)) return 0;
            else
            {
                float va = 0;
                float.TryParse(PValue, out va);
                return va;
            }
        }

        public decimal toDecimal()
        {
            if (string.IsNullOrEmpty(PValue)) return decimal.Zero;
            else
            {
                decimal va = 0;
                decimal.TryParse(PValue, out va);
                return va;
            }
        }

        public bool toOBool()
        {
            if (string.IsNullOrEmpty(POValue)) return false;
            else return "1".Equals(POValue);
        }

        /// <summary>
        /// The O-prefixed readers repeat the plain ones step for step but read POValue. That lets
        /// PValue and POValue on one row be read as different types.
        /// </summary>
        public int toOInt()
        {
            if (string.IsNullOrEmpty(POValue)) return 0;
            else
            {
                int va = 0;
                int.TryParse(POValue, out va);
                return va;
            }
        }

        public long toOLong()
        {
            if (string.IsNullOrEmpty(POValue)) return 0L;
            else
            {
                long va = 0L;
                long.TryParse(POValue, out va);
                return va;
            }
        }

        public double toODouble()
        {
            if (string.IsNullOrEmpty(POValue)) return 0;
            else
            {
                double va = 0;
                double.TryParse(POValue, out va);
                return va;
            }
        }

        public float toOFloat()
        {
            if (string.IsNullOrEmpty(POValue)) return 0;
            else
            {
                float va = 0;
                float.TryParse(POValue, out va);
                return va;
            }
        }

        public decimal toODecimal()
        {
            if (string.IsNullOrEmpty(POValue)) return decimal.Zero;
            else
            {
                decimal va = 0;
                decimal.TryParse(POValue, out va);
                return va;
            }
        }
    }

    /// <summary>
    /// SysParamSet lists the systems (usesys) and levels (sLevel) for a parameter, and both are
    /// marked IsNull = false. Unlike the inline "code,label;..." lists used elsewhere, their
    /// ItemStr values hold a single name.
    /// </summary>
    [OTable(TableName = "SYS_PARAM_SET", CName = "可管参数表", DbConn = "VISDB", AutoCreate = true)]
    public class SysParamSet
    {
        [OField(IsKey = true, Name = "ID", IType = FiledInputType.IntInput)]
        public int Id { get; set; }

        /// <summary>
        /// 参数名称
        /// <para>isSearch=1</para>
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "参数名称", IsSearch = true, IType = FiledInputType.TextBox)]
        public string PName { get; set; }
        /// <summary>
        /// 可用系统
        /// </summary>
        [OField(Name = "可用系统", IType = FiledInputType.Checkbox, Length = 2000, ItemStr = "SysMenu.qxtop", IsNull = false)]
        public string usesys { get; set; }
        /// <summary>
        /// 可用级别
        /// </summary>
        [OField(Name = "可用级别", IType = FiledInputType.Checkbox, ItemStr = "OrgType", IsNull = false)]
        public string sLevel { get; set; }

        /// <summary>
        /// 参数值
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "参数值", IType = FiledInputType.TextBox)]
        public string PValue { get; set; }
        /// <summary>
        /// 附加值
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "附加值", IType = FiledInputType.TextArea)]
        public string POValue { get; set; }
        /// <summary>
        /// 附加值文本
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "T附加值", IType = FiledInputType.TextArea)]
        public string PTValue { get; set; }

        /// <summary>
        /// The Radio choices in ItemStr are the codes 1, 2 and 3, written as "code,label" pairs
        /// separated by ';'.
        /// </summary>
        [OField(Name = "可改级别", IType = FiledInputType.Radio, ItemStr = "1,机构;2,平台;3,超级管理员")]
        public int editLevel { get; set; }

        /// <summary>
        /// 备注
        /// <para>type=1</para>
        /// </summary>
        [OField(Name = "备注", IType = FiledInputType.TextArea)]
        public string Remark { get; set; }
    }
}
