/*
 * Declares two ORM mappings for dynamic property inputs. ValdevelProInput describes one input of a
 * category: its label, target field, input type, choice items and display order, with rows ordered
 * by ShowNum ascending. ValdevelProInputMx holds option detail rows keyed jointly by a class name
 * and a value.
 */
using System;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.action;

namespace SelveZa.valdevel.orm
{
    /// <summary>
    /// 动态属性类输入内容
    /// </summary>
    [OTable(TableName = "SYS_Valdevel_ProInput", CName = "动态属性输入", Level = OrmLevel.Sys, DbConn = "VISDB", AutoCreate = true,Order ="ShowNum ASC")]
    public class ValdevelProInput
    {
        [OField(IsKey = true, Name = "Iid", IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string Iid { get; set; }

        /// <summary>
        /// Required and searchable, and it shares its name with the key of ValdevelProClass.
        /// </summary>
        [OField(Name = "编码", IType = FiledInputType.Hidden, IsSearch = true,IsNull =false)]
        public string Cid { get; set; }

        [OField(Name = "显示名称", IType = FiledInputType.TextBox,IsNull =false)]
        public string LableName { get; set; }

        [OField(Name = "对应字段", IType = FiledInputType.TextBox, IsNull = false, IsSearch = true, IsShow = true)]
        public string InputFiled { get; set; }

        [OField(Name = "是否必填", IType = FiledInputType.ISNO,IsLineEdit =true,DefValue ="0")]
        public bool IsNotNull { get; set; }

        /// <summary>
        /// ItemStr lists entries separated by semicolons, and each entry is a type code and a label
        /// split by a comma, for example TextBox followed by its label.
        /// </summary>
        [OField(Name = "输入类型", InputType = "SelectComBox", ItemStr = "TextBox,文本输入框;TextArea,多行文本输入框;IntInput,整数输入框;FloatInput,小数输入框;SelectComBox,下拉选择;Open,开关控件;ISNO,是否控件;Radio,单选控件;Checkbox,多选控件;NCheckbox,美化多选控件;UpImage,图片上传;ImageBox,相册选择;Date,日期控件;DateTime,日期时间控件;NDateTime,新日期时间控件;Time,时间;Year,年选择;YearMonth,年月选择控件;FTextBox,图文编辑器;GridSelect,选择列表;TreeSelect,选择树")]
        public string InputType { get; set; }

        [OField(Name = "选择项", IType = FiledInputType.TextBox, Length = 500)]
        public string ItemStr { get; set; }

        /// <summary>
        /// Drives the table's ShowNum ASC order and defaults to 1; it can be edited in the row.
        /// </summary>
        [OField(Name = "排序", IType = FiledInputType.IntInput, DefValue = "1", IsNull = false, IsLineEdit = true)]
        public int ShowNum { get; set; }

        [OField(Name = "说明", IType = FiledInputType.TextArea, Length = 500)]
        public string CRemark { get; set; }

        [OField(Name = "添加用户ID", DefValue = "{UserId}", IsShow = true)]
        public string UserId { get; set; }

        [OField(Name = "添加用户", DefValue = "{XName}", IsShow = true)]
        public string XName { get; set; }

        [OField(Name = "添加时间", DefValue = "{Now}", IsShow = true)]
        public DateTime AddDate { get; set; }
    }


    /// <summary>
    /// 动态下拉选择值明细
    /// </summary>
    [OTable(TableName = "Valdevel_ProInput_MX",CName ="动态属性",AutoCreate =true)]
    public class ValdevelProInputMx
    {
        /// <summary>
        /// TCLassName and TValue both carry IsKey, so a row is identified by the pair, not by
        /// either field alone.
        /// </summary>
        [OField(IsKey = true, Name = "对应类", IType = FiledInputType.TextBox, IsNull = false)]
        public string TCLassName { get; set; }
        [OField(IsKey = true, Name = "对应值", IType = FiledInputType.TextBox, Length = 800)]
        public string TValue { get; set; }
        /// <summary>
        /// Holds up to 1000 characters, more than the 800 allowed for TValue.
        /// </summary>
        [OField(Name = "对应值", IType = FiledInputType.TextBox, Length = 1000)]
        public string InputLable { get; set; }
    }
}
