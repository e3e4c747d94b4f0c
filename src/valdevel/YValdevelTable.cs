/*
 * Describes a data model. YValdevelTableBase is the stored row in SYS_Valdevel_Table, keyed by
 * OrmCode, holding its connection, level, cache, status, tree and ordering settings as text or
 * numbers. ValdevelTable adds Fileds, filled through a Dao query for the YValdevelField rows whose
 * TabName equals this OrmCode, sorted by ShowNum. The table attribute's DelBz names the field
 * table with the same TabName={OrmCode} condition.
 */
using System.Collections.Generic;
using SelveZa.db;

namespace SelveZa.valdevel
{
    ///<summary>
    //数据库表
    [OTable(TableName = "SYS_Valdevel_Table", CName = "数据模型", DelBz = ":orm=$vis.SYS_Valdevel_Filed&where=TabName={OrmCode}", DbConn = "VISDB", AutoCreate = true)]
    public class YValdevelTableBase
    {
        /// <summary>
        /// OrmCode is the key and is referenced by the {OrmCode} placeholders in DelBz and in
        /// ValdevelTable.Fileds.
        /// </summary>
        [OField(IsKey = true, Name = "编码", InputType = "TextBox", IsLine = true, IsNull = false, IsSearch = true)]
        public string OrmCode { set; get; }

        /// <summary>
        /// Marked IsNull = false and searchable, like OrmCode and Name.
        /// </summary>
        [OField(Name = "连接DbConn", InputType = "TextBox", IsLine = true, IsNull = false, IsSearch = true)]
        public string OrmDbConn { set; get; }

        [OField(Name = "自动创建", IsLine = true, InputType = "ISNO")]
        public bool AutoCreate { set; get; }

        [OField(Name = "名称", InputType = "TextBox", IsNull = false, IsSearch = true)]
        public string Name { set; get; }

        /// <summary>
        /// 删除标志
        /// </summary>
        [OField(Name = "删除标志", InputType = "TextBox", IsLine = true)]
        public string DelBz { set; get; }

        /// <summary>
        /// 机构标志
        /// </summary>
        [OField(Name = "机构标志", InputType = "TextBox", IsLine = true)]
        public string OrgTag { set; get; }

        /// <summary>
        /// 用户标志
        /// </summary>
        [OField(Name = "用户标志", InputType = "TextBox", IsLine = true)]
        public string UserTag { set; get; }
        //表级别
        [OField(Name = "表级别", IsEndLine = true, IsLine = true, InputType = "SelectComBox", ItemStr = "No,无级别;Sys,系统级别;Org,机构级别;User,用户级别")]
        public string TabLevel { set; get; }
        //缓存级别
        [OField(Name = "缓存级别", IsLine = true, InputType = "SelectComBox", ItemStr = "No,不缓存;XD,相对缓存;JD,绝对缓存")]
        public string CacheLevel { set; get; }
        //缓存时间
        [OField(Name = "缓存时间", IsLine = true, IsEndLine = true, InputType = "IntInput", DefValue = "0")]
        public int CacheTime { set; get; }

        //状态标志 
        [OField(Name = "状态标志", InputType = "TextBox", IsLine = true)]
        public string StatusFiled { set; get; }
        //可改状态 
        [OField(Name = "可改状态", InputType = "TextBox", IsLine = true)]
        public string AllowEditStatus { set; get; }
        //可删状态 
        [OField(Name = "可删状态", InputType = "TextBox", IsEndLine = true, IsLine = true)]
        public string AllowDelStatus { set; get; }

        //树型配置
        [OField(Name = "树型配置", InputType = "TextBox")]
        public string TreeConfig { set; get; }


        //标题字段
        [OField(Name = "标题字段", InputType = "TextBox")]
        public string TextFiled { set; get; }

        //排序
        [OField(Name = "排序", InputType = "TextBox")]
        public string TabOrder { set; get; }
        /// <summary>
        /// 重复提示
        /// </summary>
        [OField(Name = "重复提示", InputType = "TextBox")]
        public string RepeatAlert { set; get; }
    }

    /// <summary>
    /// Adds the field list to the stored settings, and its attribute gives a DataSource query
    /// instead of a column name.
    /// </summary>
    public class ValdevelTable : YValdevelTableBase
    {
        /// <summary>
        /// {OrmCode} stands for this row's key, so changing OrmCode changes which field rows load.
        /// Rows come ordered by ShowNum ascending.
        /// </summary>
        [OField(Gdt = GetDataType.Dao, DataSource = "SelveZa.valdevel.YValdevelField where TabName={OrmCode} order by ShowNum asc")]
        public List<YValdevelField> Fileds { set; get; }
    }
}
