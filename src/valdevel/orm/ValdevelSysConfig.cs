/*
 * Declares the ORM mapping for per-platform configuration in SYS_EP_SYSCONFIG, ordered by SID
 * ascending. A row holds the bound domain, system name, default module, organisation, enabled
 * systems and roles, WeChat and mini-program identifiers, SEO text, cash-on-delivery text and
 * several on/off flags. The row key is kid with an {auto} default, kept separate from sid.
 */
using System;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.action;

namespace SelveZa.valdevel.orm
{
    /// <summary>
    /// 平台初始化配置
    /// </summary>
    [OTable(TableName = "SYS_EP_SYSCONFIG", CName = "系统配置", Level =OrmLevel.Sys,DbConn ="VISDB", AutoCreate =true,Order ="SID ASC")]
    public  class ValdevelSysConfig
    {
        [OField(IsKey =true,Name ="KID", DefValue ="{auto}",InputType = "Hidden")]
        public  int kid { get; set; }
        /// <summary>
        /// sid is the platform number that the table order uses; kid remains the row key.
        /// </summary>
        [OField(Name = "SID", IType = FiledInputType.IntInput)]
        public int sid { get; set; }
        [OField(Name = "绑定域名", InputType = "TextBox",Length = 500, IsNull = false, IsSearch = true, OutAlert = "输入绑定的域名", Style = "500px")]
        public  string url { get; set; }
        [OField(Name = "系统名称", IsShow =true, InputType = "TextBox", Length = 500, IsNull = false, IsSearch = true)]
        public  string sysname { get; set; }
        /// <summary>
        /// Per its OutAlert, a template module is written with a t. prefix and a short address as
        /// s: followed by its id; otherwise the plain module name is used.
        /// </summary>
        [OField(Name = "默认模块",IsShow =true, InputType = "TextBox", Length = 500, IsNull = false, IsSearch = true, OutAlert = "直接访问域名时默认的模块，如果是模板加 t.模块名称，如果是短地址则用，s:短地址ID", Style = "500px")]
        public  string initmodel { get; set; }
        [OField(Name = "创建时间", IsShow=true,DefValue = "{Now}",InputType ="Hidden", Length = 500, IsNull = false)]
        public  DateTime adddate { get; set; }
        /// <summary>
        /// Defaults to 0 and is required.
        /// </summary>
        [OField(Name = "机构ID",IsShow =true,DefValue ="0", InputType = "IntInput",IsNull =false)]
        public  int orgcode { get; set; }
        /// <summary>
        /// Required; the checkbox options come from SysMenu.Top and are kept in one string of up to
        /// 2000 characters.
        /// </summary>
        [OField(Name = "可用系统", IType = FiledInputType.Checkbox, Length = 2000, ItemStr = "SysMenu.Top",IsNull =false)]
        public  string usesys { get; set; }
        /// <summary>
        /// Required; the checkbox options come from AllRole and are kept in one string of up to
        /// 2000 characters.
        /// </summary>
        [OField(Name = "可用角色", IType = FiledInputType.Checkbox, Length = 2000, ItemStr = "AllRole", IsNull = false)]
        public string userole { get; set; }
        /// <summary>
        /// Per its OutAlert, this address guides users who arrived through the WeChat official
        /// account to follow it.
        /// </summary>
        [OField(Name = "微信地址", InputType = "TextBox", Length = 500, OutAlert = "用户通过微信公众号进入系统后引导用户关注公众号的地址，一般是公众号的历史文章地址。",Style ="500px")]
        public  string wxurl { get; set; }
        [OField( Name = "通知地址", InputType = "TextBox", Length = 500)]
        public  string notifyurl { get; set; }
        [OField(Name = "用户中心地址",InputType = "TextBox", Length = 500, OutAlert = "该平台用户中心地址", Style = "500px")]
        public  string usercenterurl { get; set; }
        [OField( Name = "SEO关键字", InputType = "TextArea", Length = 500)]
        public  string seokeywords { get; set; }
        [OField(Name = "SEO标题", InputType = "TextBox", Length = 500)]
        public  string seotitle { get; set; }
        [OField(Name = "SEO说明", InputType = "TextArea", Length = 500)]
        public  string seodes { get; set; }
        /// <summary>
        /// Each boolean flag here uses an ISNO input with Length 1.
        /// </summary>
        [OField(Name = "是否测试", IsShow =true,InputType = "ISNO", Length = 1)]
        public bool istest { get; set; }
        [OField(Name = "是否关闭", IsShow = true, InputType = "ISNO", Length = 1)]
        public bool isclose { get; set; }
        [OField(Name = "关闭原因", InputType = "TextArea", Length = 500)]
        public  string closresult { get; set; }
        [OField(Name = "是否HTTPS",IsLine =true,IsShow =true, InputType = "ISNO", Length = 1)]
        public bool ishttps { get; set; }
        [OField(Name = "微信授权", IsLine =true, IsShow = true, InputType = "ISNO", Length = 1)]
        public bool isqywx { get; set; }
        [OField(Name = "启用两级分类", IsLine = true,IsEndLine =true, InputType = "ISNO", Length = 1)]
        public bool isqytwoclass { get; set; }
        [OField(Name = "货到付款标题", InputType = "TextBox", Length = 500)]
        public  string hdfktitle { get; set; }
        [OField(Name = "货到付款提示", InputType = "TextArea", Length = 500)]
        public  string hdfkalert { get; set; }
        [OField(Name = "微信APPID", InputType = "TextBox", Length = 500)]
        public string wxappid { get; set; }
        [OField(Name = "小程序APPID", InputType = "TextBox", Length = 500)]
        public string appwxappid { get; set; }
        [OField(Name = "小程序AppSecret", InputType = "TextBox", Length = 1500)]
        public string appappsecret { get; set; }
        [OField(Name = "原生APPID", InputType = "TextBox", Length = 500)]
        public string yswxappid { get; set; }
        [OField(Name = "原生AppSecret", InputType = "TextBox", Length = 1500)]
        public string ysappsecret { get; set; }
    }
}
