/*
 * Maps the page rewrite rules in SYS_PAGE_REWRITE on connection VISDB. Each row has an auto key, a
 * searchable KeyStr flagged IsRepeat = false, a target GoPage, CacheParam text, an IfUse flag and
 * expiry settings.
 */
using System;


using SelveZa.db;


namespace SelveZa.orm
{
    [SelveZa.db.OTable(TableName = "SYS_PAGE_REWRITE", DelBz = "ifuse", AutoCreate = true, CName = "页面从写", DbConn = "VISDB")]
    public class PageReWrite
    {
        /// <summary>
        /// 主键
        /// </summary>

        [SelveZa.db.OField(IsKey = true, Name = "关键页面", IType = SelveZa.db.FiledInputType.Hidden, DefValue = "{auto}")]
        public Int32 Pid { get; set; }

        [SelveZa.db.OField(Name = "关键页面", Length = 200, IType = SelveZa.db.FiledInputType.TextBox, IsRepeat = false, IsSearch = true)]
        public String KeyStr { get; set; }

        [SelveZa.db.OField(Name = "名称", Length = 500, IType = SelveZa.db.FiledInputType.TextBox, IsSearch = true)]
        public String Name { get; set; }

        [SelveZa.db.OField(Name = "转向页面", Length = 500, IType = SelveZa.db.FiledInputType.TextBox)]
        public String GoPage { get; set; }

        [SelveZa.db.OField(Name = "静态页参数", Length = 1000, IType = SelveZa.db.FiledInputType.TextArea)]
        public String CacheParam { get; set; }
        /// <summary>
        /// 是否使用
        /// </summary>

        [SelveZa.db.OField(Name = "是否使用", DefValue = "1")]
        public Boolean IfUse { get; set; }

        /// <summary>
        /// The OutAlert text gives CUpTime in minutes until the page expires, so 30 means half an
        /// hour; pages that change often should get smaller values.
        /// </summary>
        [SelveZa.db.OField(Name = "更新时间", IType = SelveZa.db.FiledInputType.IntInput, OutAlert = "单位分钟，表示多少分钟后过期，频繁更改的时间设置短，不频繁更改的时间可设置长一点！")]
        public Int32 CUpTime { get; set; }
        /// <summary>
        /// CUpId is hidden on input forms and has no length set.
        /// </summary>
        [SelveZa.db.OField(Name = "更新规则", IType = SelveZa.db.FiledInputType.Hidden)]
        public String CUpId { get; set; }
        


    }
}
