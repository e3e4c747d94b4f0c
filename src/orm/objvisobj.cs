/*
 * Maps two tables on connection ZnQueryDb. QTable describes one source table, its connection and
 * which of its columns supply ids, titles, remarks, images, URLs, dates, strings, integers and
 * numbers, plus counters and an error log. QConfig holds an id, an IP, a database name and a
 * service URL.
 */
using System;



namespace SelveZa.orm
{
    [SelveZa.db.OTable(TableName = "QTABLE", AutoCreate = true, CName = "查询表",DbConn= "ZnQueryDb")]
    public class QTable
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SelveZa.db.OField(IsKey = true, Name = "目标表", IType = SelveZa.db.FiledInputType.TextBox, Length = 200)]
        public string tabCode { get; set; }
        [SelveZa.db.OField( Name = "名称", IType = SelveZa.db.FiledInputType.TextBox, Length = 200)]
        public string tabName { get; set; }
        [SelveZa.db.OField(Name = "数据连接", IType = SelveZa.db.FiledInputType.TextBox, Length = 200)]
        public string dbConn { get; set; }


        [SelveZa.db.OField( Name = "分类值", Length = 10)]
        public int tType { get; set; }

        [SelveZa.db.OField(Name = "ID字段", Length = 200)]
        public string idf { get; set; }
        /// <summary>
        /// Following its InAlert hint, titlef holds two column names separated by a comma, such as
        /// "a,b".
        /// </summary>
        [SelveZa.db.OField(Name = "标题字段", Length = 500,InAlert="有两个标题，用,分开")]
        public string titlef { get; set; }
        [SelveZa.db.OField(Name = "备注字段", Length = 200, IsLine = true)]
        public string remarkf { get; set; }
        [SelveZa.db.OField(Name = "图片字段", Length = 200, IsLine = true)]
        public string imgf { get; set; }
        [SelveZa.db.OField(Name = "地址字段", Length = 200, IsLine = true)]
        public string urlf { get; set; }
        /// <summary>
        /// datef, strf, intf and numf hold comma-separated column names, 2, 4, 4 and 2 of them
        /// respectively per their hints; for example, intf = "c1,c2,c3,c4".
        /// </summary>
        [SelveZa.db.OField(Name = "时间字段", Length = 500,InAlert = "有2个，用,分开")]
        public string datef { get; set; }
        [SelveZa.db.OField(Name = "字符字段", Length = 500,InAlert = "有4个，用,分开")]
        public string strf { get; set; }
        [SelveZa.db.OField(Name = "整数字段", Length = 500,InAlert="有4个，用,分开")]
        public string intf { get; set; }
        [SelveZa.db.OField(Name = "数字字段", Length = 500,InAlert="有2个，用,分开")]
        public string numf { get; set; }
        /// <summary>
        /// lastupdate defaults to {Now}; allnum and lastnum are integer counters, errStr is a text
        /// log and IsCz is a boolean flag.
        /// </summary>
        [SelveZa.db.OField(Name = "最近更新时间", DefValue="{Now}")]
        public DateTime lastupdate { get; set; }
        [SelveZa.db.OField(Name = "总数")]
        public int allnum { get; set; }
        [SelveZa.db.OField(Name = "最后更数")]
        public int lastnum { get; set; }
        [SelveZa.db.OField(Name = "错误日志")]
        public string errStr { get; set; }
        [SelveZa.db.OField(Name = "是否重置")]
        public bool IsCz { get; set; }
        
    }

    /// <summary>
    /// QConfig shares QTable's CName but uses its own table, QCONFIG, keyed by the integer id.
    /// </summary>
    [SelveZa.db.OTable(TableName = "QCONFIG", AutoCreate = true, CName = "查询表", DbConn = "ZnQueryDb")]
    public class QConfig
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SelveZa.db.OField(IsKey = true, Name = "ID")]
        public int id { get; set; }
        [SelveZa.db.OField(Name = "Ip")]
        public string qip { get; set; }
        [SelveZa.db.OField( Name = "数据库")]
        public string dataname { get; set; }


        [SelveZa.db.OField( Name = "网址服务地址", Length = 500)]
        public string mainurl { get; set; }

    }
}
