using System;
using System.Data;

namespace SelveZa.db
{
   /// <summary>
   /// Dao数据表对象
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
   public class OTable : Attribute
   {
       /// <summary>
       /// Defaults: no permission level, "DbDefault" connection, no caching with 7200 as the cache
       /// time, and the Orgcode/Userid column names.
       /// </summary>
       public OTable()
       {
           Level = OrmLevel.No;
           DbConn = "DbDefault";
           CacheLevel = CacheLevel.No;
           CacheTime = 7200;
           PtTag="";
           OrgTag = "Orgcode";
           UserTag = "Userid";
       }
       /// <summary>
       /// 获取或设置表的中文名
       /// </summary>
       public string CName { get; set; }

       /// <summary>
       /// 获取或设置数据表的名称
       /// </summary>
       public string TableName { get; set; }

       /// <summary>
       /// 是否挂载表
       /// </summary>
       public bool AutoCreate { get; set; }

       /// <summary>
       /// 删除标志位名称
       /// </summary>
       public string DelBz { get; set; }
       /// <summary>
       /// 组织列名
       /// </summary>
       public string OrgTag { get; set; }
       /// <summary>
       /// 用户列名
       /// </summary>
       public string UserTag { get; set; }
       /// <summary>
       /// 平台列名
       /// </summary>
       public string PtTag { get; set; }
       /// <summary>
       /// 连接字符串配置名
       /// </summary>
       public string DbConn { get; set; }

       /// <summary>
       /// 对象权限控制级别
       /// </summary>
       public OrmLevel Level { get; set; }

       /// <summary>
       /// 缓存级别
       /// </summary>
       public CacheLevel CacheLevel { get; set; }

       /// <summary>
       /// 缓存时间
       /// </summary>
       public int CacheTime { get; set; }

       /// <summary>
       /// 树型配置
       /// </summary>
       public string TreeConfig { get; set; }
       /// <summary>
       /// 主表字段
       /// </summary>
       public string TextFiled { get; set; }
       /// <summary>
       /// 主表排序
       /// </summary>
       public string Order { get; set; }
       /// <summary>
       /// 状态列
       /// </summary>
       public string StatusFiled { get; set; }
       /// <summary>
       /// 允许修改的状态列
       /// </summary>
       public string AllowEditStatus { get; set; }
       /// <summary>
       /// 允许删除的状态列
       /// </summary>
       public string AllowDelStatus { get; set; }
       /// <summary>
       /// 避免重复
       /// </summary>
       public string RepeatAlert { get; set; }
       /// <summary>
       /// 密码列
       /// </summary>
       public string PwdField { get; set; }
       /// <summary>
       /// 采用存储过程操作数据库
       /// </summary>
       public bool IsUsePro { get; set; }
       /// <summary>
       /// 数据修改时修改的字段
       /// </summary>
       public string UpdateTag { get; set; }
   }
  
   /// <summary>
   /// A value/text pair, as used for list items.
   /// </summary>
   public struct ValdevelItem
   {
       public string Value { get; set; }
       public string Text { get; set; }
   }
   /// <summary>
   /// 数据上字段说明
   /// </summary>
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
   public class OField : Attribute
   {
       /// <summary>
       /// Defaults make a field nullable, repeatable, not read-only, length 100, precision 0.
       /// </summary>
       public OField()
       {
           IsNull = true;
           IsRepeat = true;
           Length = 100;
           Precision = 0;
           ReadOnlay = false;
       }
       private FiledInputType _itype;

       /// <summary>
       /// 获取或设置Dao实体对象属性
       /// </summary>
       public string Name { get; set; }
       /// <summary>
       /// 是否允许为空
       /// </summary>
       public bool IsNull { get; set; }
       /// <summary>
       /// 默认值
       /// </summary>
       public string DefValue { get; set; }
       /// <summary>
       /// 是否主键
       /// </summary>
       public bool IsKey { get; set; }
       /// <summary>
       /// 默认值SQL
       /// </summary>
       public string Sql { get; set; }
       /// <summary>
       /// 属性名称
       /// </summary>
       public string PropertyName { get; set; }
              /// <summary>
       /// 数据源SQL或数组
       /// </summary>
       public string DataSource { get; set; }
       /// <summary>
       /// 数据来源类型
       /// </summary>
       public GetDataType Gdt { get; set; }
       /// <summary>
       /// 验证数据类型
       /// </summary>
       public ValidType ValidType { get; set; }
       /// <summary>
       /// 正则表达式
       /// </summary>
       public string RegStr { get; set; }
       /// <summary>
       /// 数据长度
       /// </summary>
       public int Length { get; set; }
       /// <summary>
       /// 数据范围 如100-2000
       /// </summary>
       public string ValueFw { get; set; }
       /// <summary>
       /// 精度
       /// </summary>
       public int Precision { get; set; }       
       /// <summary>
       /// 输入类型
       /// </summary>
       public FiledInputType IType { get {               
               return _itype; 
       }
           // Setting IType also overwrites InputType with the enum's name, so set InputType after
           // IType to keep a custom value.
           set {
               InputType = value.ToString();
               _itype = value;
           }
       }      
       /// <summary>
       /// 输入类型，可扩展
       /// </summary>
       public string InputType { get; set; }
       /// <summary>
       /// 列表项
       /// </summary>
       public string ItemStr { get; set; }       
       /// <summary>
       /// 出控件焦点事件
       /// </summary>
       public string OutAlert { get; set; }
       /// <summary>
       /// 进控件焦点事件
       /// </summary>
       public string InAlert { get; set; }       
       /// <summary>
       /// 是否换行
       /// </summary>
       public bool IsLine { get; set; }
       /// <summary>
       /// 是否结束换行
       /// </summary>
       public bool IsEndLine { get; set; }
       /// <summary>
       /// 是否支持查询
       /// </summary>
       public bool IsSearch { get; set; }
       /// <summary>
       /// 样式
       /// </summary>
       public string Style { get; set; }
       /// <summary>
       /// 权限配置
       /// </summary>
       public bool IsApply { get; set; }
       /// <summary>
       /// 是否显示
       /// </summary>
       public bool IsShow { get; set; }
       /// <summary>
       /// 是否允许修改
       /// </summary>
       public bool IsLineEdit { get; set; }
       /// <summary>
       /// JS变动事件
       /// </summary>
       public string JsBds { get; set; }
       /// <summary>
       /// 数据格式化字符串(表格显示数据转换)
       /// </summary>
       public string FormatStr { get; set; }
       /// <summary>
       /// 是否可以重复
       /// </summary>
       public bool IsRepeat { get; set; }
       /// <summary>
       /// 控件相关事件
       /// </summary>
       public string OnEvent { get; set; }
       /// <summary>
       /// 只读属性
       /// </summary>
       public bool ReadOnlay { get; set; }
       /// <summary>
       /// 字段显示授权类型
       /// </summary>
       public string ShowRight { get; set; }
       /// <summary>
       /// 表格编辑时候的类控件名称
       /// </summary>
       public string EditClassName { get; set; }
       /// <summary>
       /// 表格编辑需要获取的数据
       /// </summary>
       public string EditColumn { get; set; }
       /// <summary>
       /// 表格显示时的Html
       /// </summary>
       public string HtmlClass { get; set; }

       /// <summary>
       /// 表单控件名称
       /// </summary>
       public string HdmName { get; set; }
       /// <summary>
       /// 换行结束
       /// </summary>
       public bool HdmEnd { get; set; }
   }
}
