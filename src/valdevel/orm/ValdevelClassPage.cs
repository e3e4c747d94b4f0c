/*
 * Declares two record types on connection VISDB at Level Sys. ValdevelClassPage is keyed by pcode
 * and holds a name, a configuration text pcontent of up to 5000 characters, and the owner fields
 * Sid, OrgCode, UserId and XName with default tokens. Its ifuse flag defaults to "1" and is the
 * field named in DelBz. ValdevelClassPro, keyed by pcode and dcode, describes one property through
 * its name, input type, base type, length, precision, validation and layout flags. Its Order
 * setting lists rows by ShowNum ascending.
 */
using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    /* * 动态类定义表 * 需要创建这个类才能创建一个动态类 */
    [OTable(TableName = "SYS_Valdevel_ClassPage", CName = "动态类", Level = OrmLevel.Sys, DbConn = "VISDB", AutoCreate = true, DelBz = "ifuse")]
    public class ValdevelClassPage
    {
        /// <summary>
        /// 编码
        /// </summary>
        [OField(IsKey = true, IsSearch = true, Name = "编码", IType = FiledInputType.TextBox)]
        public string pcode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [OField(Name = "名称", IsSearch = true, IType = FiledInputType.TextBox)]
        public string pname { get; set; }
        /// <summary>
        /// 属性定义 (SelveZa.db.Valdevel.ValdevelTableField/json串)
        /// </summary>
        [OField(Name = "属性配置", IType = FiledInputType.TextArea, Length = 5000)]
        public string pcontent { get; set; }
        /// <summary>
        /// 平台ID
        /// </summary>
        [OField(Name = "所属平台", DefValue = "{Sid}")]
        public int Sid { get; set; }
        /// <summary>
        /// 机构代码
        /// </summary>
        [OField(Name = "所属机构", DefValue = "{OrgCode}")]
        public int OrgCode { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        [OField(Name = "添加用户ID", DefValue = "{UserId}")]
        public string UserId { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        [OField(Name = "添加用户", DefValue = "{XName}")]
        public string XName { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        [OField(Name = "添加时间", DefValue = "{Now}")]
        public DateTime addDate { get; set; }
        /// <summary>
        /// 是否使用
        /// </summary>
        [OField(Name = "添加时间", DefValue = "1")]
        public bool ifuse { get; set; }
    }

    /// <summary>
    /// The key pairs pcode with dcode, so one pcode can repeat under different dcode values, and
    /// dcode is a Hidden field. InputType, BaseType and ValidType take their choices from ItemStr
    /// lists of "code,label" pairs separated by ';'. For example, the first ValidType entry gives
    /// the code No, which is also its default, and ValidType is marked IsNull = false. BaseType's
    /// list opens with an empty code for the default choice. FLength defaults to 20, FPrecision to
    /// 0 and ShowNum to 1. The properties IsLine, IsEndLine, IsSearch and IsLineEdit share their
    /// names with OField flags used on this class itself.
    /// </summary>
    [OTable(TableName = "SYS_Valdevel_ClassPro", CName = "属性", Level = OrmLevel.Sys, DbConn = "VISDB", AutoCreate = true, Order = "ShowNum ASC")]
    public class ValdevelClassPro
    {
        /// <summary>
        /// 编码
        /// </summary>
        [OField(Name = "编码", IsKey = true, IsLine = true, IType = FiledInputType.TextBox, IsSearch = true, IsNull = false)]
        public string pcode { get; set; }
        /// <summary>
        /// 动态类编码
        /// </summary>
        [OField(IsKey = true, Name = "Iid", IType = FiledInputType.Hidden)]
        public string dcode { get; set; }
        /// <summary>
        /// 属性名称
        /// </summary>
        [OField(Name = "名称", IType = FiledInputType.TextBox, IsLine = true, IsEndLine = true, IsNull = false,IsLineEdit = true)]
        public string LName { get; set; }
        /// <summary>
        /// 是否关键字
        /// </summary>
        [OField(Name = "主键", InputType = "ISNO", IsLine = true, IsLineEdit = true)]
        public bool IsKey { get; set; }
        /// <summary>
        /// 是否可以为空
        /// </summary>
        [OField(Name = "可以为空", InputType = "ISNO", IsLine = true, IsEndLine = true, IsLineEdit = true)]
        public bool isNull { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        [OField(Name = "长度", InputType = "IntInput",DefValue = "20", IsLine = true, IsLineEdit = true)]
        public int FLength { get; set; }
        /// <summary>
        /// 精度
        /// </summary>
        [OField(Name = "精度", InputType = "IntInput", DefValue = "0", IsLine = true, IsEndLine = true)]
        public int FPrecision { get; set; }
        /// <summary>
        /// 默认值
        /// </summary>
        [OField(Name = "默认值", InputType = "TextBox", IsLineEdit = true)]
        public string DefValue { get; set; }
        /// <summary>
        /// 输入框类型
        /// </summary>
        [OField(Name = "输入类型", InputType = "SelectComBox", IsLine = true, ItemStr = "TextBox,文本输入框;TextArea,多行文本输入框;IntInput,整数输入框;FloatInput,小数输入框;SelectComBox,下拉选择;Open,开关控件;ISNO,是否控件;Radio,单选控件;Checkbox,多选控件;NCheckbox,美化多选控件;UpImage,图片上传;ImageBox,相册选择;Date,日期控件;DateTime,日期时间控件;NDateTime,新日期时间控件;Time,时间;Year,年选择;YearMonth,年月选择控件;FTextBox,图文编辑器;GridSelect,选择列表;TreeSelect,选择树")]
        public string InputType { get; set; }
        /// <summary>
        /// 基础类型
        /// </summary>
        [OField(Name = "基础类型", InputType = "SelectComBox", IsLine = true, ItemStr = ",默认;string,字符;bool,布尔型;int,整型;decimal,货币数字;double,双精度;float,浮点型;DateTime,日期时间")]
        public string BaseType { get; set; }
        /// <summary>
        /// 数据源
        /// </summary>
        [OField(Name = "选择项", IType = FiledInputType.TextBox, Length = 500)]
        public string ItemStr { get; set; }
        /// <summary>
        /// 验证类型
        /// </summary>
        [OField(Name = "验证", InputType = "SelectComBox", IsNull = false, DefValue = "No", IsLine = true, ItemStr = "No,不验证;Zm,字母;ZmNum,字母数字;Email,邮箱;Mob,手机号;Tel,电话号码;QQ,QQ号;Post,邮政编码;Sfz,身份证号码;Url,URL地址;IP,IP地址;UserName,用户名;PassWord,密码验证;Reg,自定义")]
        public string ValidType { get; set; }
        /// <summary>
        /// 自定义验证
        /// </summary>
        [OField(Name = "自定义验证", InputType = "TextBox",IsLine = true,IsEndLine = true)]
        public string RegStr { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        [OField(Name = "提示信息", InputType = "TextBox")]
        public string InAlert { get; set; }
        /// <summary>
        /// 是否同行
        /// </summary>
        [OField(Name = "同行标志", IsLineEdit = true)]
        public bool IsLine { get; set; }
        /// <summary>
        /// 是否结束同行
        /// </summary>
        [OField(Name = "结束同行", IsLineEdit = true)]
        public bool IsEndLine { get; set; }
        /// <summary>
        /// 是否是关键字
        /// </summary>
        [OField(Name = "关键字",IsLineEdit = true)]
        public bool IsSearch { get; set; }
        /// <summary>
        /// 是否重复
        /// </summary>
        [OField(Name = "不允许重复", IsLineEdit = true)]
        public bool IsRepeat { get; set; }
        /// <summary>
        /// 是否审核列
        /// </summary>
        [OField(Name = "审核列", IsLineEdit = true)]
        public bool IsApply { get; set; }
        /// <summary>
        /// 是否可修改
        /// </summary>
        [OField(Name = "允许列编辑", IsLineEdit = true)]
        public bool IsLineEdit { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        [OField(Name = "排序", IType = FiledInputType.Hidden, DefValue = "1",IsLineEdit = true)]
        public int ShowNum { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        [OField(Name = "说明", IType = FiledInputType.TextArea, Length = 500)]
        public string CRemark { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        [OField(Name = "添加用户ID", DefValue = "{UserId}", IsShow = true)]
        public string UserId { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        [OField(Name = "添加用户", DefValue = "{XName}", IsShow = true)]
        public string XName { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        [OField(Name = "添加时间", DefValue = "{Now}", IsShow = true)]
        public DateTime AddDate { get; set; }
    }
}
