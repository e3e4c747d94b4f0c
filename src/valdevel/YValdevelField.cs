/*
 * Describes one field of a data model as a row keyed by FCode and TabName. The OField attributes
 * on its own properties describe how each setting is shown and checked when the field itself is
 * edited. ValdevelManager.outFiled reads these properties to write the field's C# declaration.
 * InType picks the control and default type, BaseType overrides it, and the flags, lengths and
 * texts become arguments of the generated attribute. ValdevelTable loads these rows by TabName,
 * ordered by ShowNum.
 */
using System;
using SelveZa.db;

namespace SelveZa.valdevel
{
    ///<summary>
    //数据字段
    [OTable(TableName = "SYS_Valdevel_Filed", CName = "数据字段", DbConn = "VISDB", AutoCreate = true, Order = "Shownum asc")]
    public class YValdevelField
    {
        /// <summary>
        /// Sets only these three. Other flags start false and the numbers at 0, because the
        /// constructor does not apply the DefValue texts on the attributes. As a result outFiled
        /// writes no Length or Precision for a freshly built instance until they are set.
        /// </summary>
        public YValdevelField()
        {
            // TextBox has an entry in ValdevelManager.Contrls with OType string, so a new field is
            // written as a string unless changed. Each code in InType's option list also has an
            // entry in Contrls.
            InType = "TextBox";
            // Starts true, so outFiled writes IsNull=true unless the field is marked required.
            isNull = true;
            // Null makes outFiled use the control's OType. The empty first option in BaseType's
            // list has the same effect, because outFiled checks IsNullOrEmpty.
            BaseType = null;
        }

        /// <summary>
        /// 编码
        /// </summary>
        [OField(IsKey = true, Name = "编码", InputType = "TextBox", IsLine = true, IsNull = false)]
        public string FCode { set; get; }
        /// <summary>
        /// 所属表
        /// </summary>
        [OField(IsKey = true, Name = "所属表", InputType = "TextBox", IsLine = true, IsEndLine = true, IsNull = false)]
        public string TabName { set; get; }
        /// <summary>
        /// 字段名称
        /// </summary>
        [OField(Name = "名称", InputType = "TextBox", IsNull = false, IsLineEdit = true)]
        public string Name { set; get; }
        /// <summary>
        /// 是否主键
        /// </summary>
        [OField(Name = "主键", InputType = "ISNO", IsLine = true, IsLineEdit = true)]
        public bool IsKey { set; get; }
        /// <summary>
        /// 是否允许为空
        /// </summary>
        [OField(Name = "可以为空", InputType = "ISNO", IsLine = true, IsLineEdit = true)]
        public bool isNull { set; get; }
        /// <summary>
        /// 不允许重复
        /// </summary>
        [OField(Name = "不允许重复", InputType = "ISNO", IsLine = true, IsLineEdit = true)]
        public bool IsRepeat { set; get; }
        /// <summary>
        /// 默认值
        /// </summary>
        [OField(Name = "默认值", InputType = "TextBox", IsLineEdit = true)]
        public string DefValue { set; get; }
        //长度
        [OField(Name = "长度", InputType = "IntInput", DefValue = "20", IsLine = true, IsLineEdit = true)]
        public int FLength { set; get; }
        //精度
        [OField(Name = "精度", InputType = "IntInput", DefValue = "0", IsLine = true)]
        public int FPrecision { set; get; }
        //范围
        [OField(Name = "范围", InputType = "TextBox", IsLine = true, IsEndLine = true)]
        public string ValueFw { set; get; }
        //控件类型
        [OField(Name = "输入类型", InputType = "SelectComBox", IsLine = true, ItemStr = "No,无控件;ID,主键ID;Hidden,隐藏域;TextBox,文本输入框;TextArea,多行文本输入框;IntInput,整数输入框;FloatInput,小数输入框;SelectComBox,下拉选择;Open,开关控件;ISNO,是否控件;Radio,单选控件;Checkbox,多选控件;NCheckbox,美化多选控件;UpImage,图片上传;ImageBox,相册选择;Date,日期控件;DateTime,日期时间控件;NDateTime,新日期时间控件;Time,时间;Year,年选择;YearMonth,年月选择控件;FTextBox,图文编辑器;GridSelect,选择列表;TreeSelect,选择树")]
        public string InType { set; get; }
        //字段类型
        [OField(Name = "基础类型", InputType = "SelectComBox", IsLine = true, ItemStr = ",默认;string,字符;bool,布尔型;int,整型;decimal,货币数字;double,双精度;float,浮点型;DateTime,日期时间")]
        public string BaseType { set; get; }

        //备选项
        [OField(Name = "备选项", InputType = "TextBox", Length = 2000)]
        public string ItemStr { set; get; }
        //计算表达式 
        [OField(Name = "计算", InputType = "TextBox", Length = 200)]
        public string JsBds { set; get; }
        //显示配置 
        [OField(Name = "格式化", InputType = "TextBox", Length = 1000)]
        public string FormatStr { set; get; }
        //验证类型
        [OField(Name = "验证", InputType = "SelectComBox", IsNull = false, DefValue = "No", IsLine = true, ItemStr = "No,不验证;Zm,字母;ZmNum,字母数字;Email,邮箱;Mob,手机号;Tel,电话号码;QQ,QQ号;Post,邮政编码;Sfz,身份证号码;Url,URL地址;IP,IP地址;UserName,用户名;PassWord,密码验证;Reg,自定义")]
        public string ValidType { set; get; }
        //正则验证
        [OField(Name = "自定义验证", InputType = "TextBox", IsLine = true, IsEndLine = true)]
        public string RegStr { set; get; }
        //提示信息
        [OField(Name = "提示信息", InputType = "TextBox", IsLine = true)]
        public string InAlert { set; get; }
        /// <summary>
        /// 校验提示
        /// </summary>
        [OField(Name = "外部提示", InputType = "TextBox", IsLine = true, IsEndLine = true)]
        public string OutAlert { set; get; }
        /// <summary>
        /// Style is not passed on by ValdevelManager.outFiled.
        /// </summary>
        [OField(Name = "样式", InputType = "TextBox")]
        public string Style { set; get; }
        #region 列表配置
        /// <summary>
        /// 是否与上一个同行
        /// </summary>
        [OField(Name = "同行标志", IsLine = true, InputType = "ISNO", IsLineEdit = true)]
        public bool IsLine { get; set; }
        /// <summary>
        /// 是否是结束行
        /// </summary>
        [OField(Name = "结束同行", IsLine = true, InputType = "ISNO", IsLineEdit = true)]
        public bool IsEndLine { get; set; }
        /// <summary>
        /// 是否在列表中显示
        /// </summary>
        [OField(Name = "列显示", IsLine = true, IsEndLine = true, InputType = "ISNO")]
        public bool IsShow { get; set; }

        /// <summary>
        /// 是否是关键字段
        /// </summary>
        [OField(Name = "关键字", IsLine = true, InputType = "ISNO", IsLineEdit = true)]
        public bool IsSearch { get; set; }
        /// <summary>
        /// 是否是审核信息
        /// </summary>
        [OField(Name = "审核列", IsLine = true, InputType = "ISNO", IsLineEdit = true)]
        public bool IsApply { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        [OField(Name = "排序", InputType = "IntInput", IsLine = true, IsLineEdit = true)]
        public int ShowNum { get; set; }
        /// <summary>
        /// 允许列表编辑
        /// </summary>
        [OField(Name = "允许列编辑", IType = FiledInputType.ISNO, IsLine = true)]
        public bool IsLineEdit { get; set; }
        #endregion
    }
}
