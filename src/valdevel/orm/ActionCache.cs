/*
 * Maps the SYS_Action_Cache table, with one row per handler class keyed by caction. Each row holds
 * cache settings: a display name, sub-parameter text, excluded-parameter text, whether caching is
 * per session, and an expiry value that defaults to 5. The table is created automatically on the
 * VISDB connection.
 */
using SelveZa.util;
using SelveZa.db;
using SelveZa.valdevel.right;

namespace SelveZa.valdevel.orm
{
    [SelveZa.db.OTable(TableName = "SYS_Action_Cache", CName = "接口缓存配置", DbConn = "VISDB", AutoCreate = true)]
    public class ActionCache
    {
        /// <summary>
        /// 主键，方法名
        /// </summary>
        [SelveZa.db.OField(IsKey = true, Name = "处理类", IType = FiledInputType.TextBox, IsSearch = true)]
        public string caction { get; set; }

        /// <summary>
        /// 方法名称
        /// </summary>
        [SelveZa.db.OField(Name = "名称", IType = FiledInputType.TextBox, IsSearch = true)]
        public string cname { get; set; }

        [SelveZa.db.OField(Name = "子参数", IType = FiledInputType.TextBox, IsSearch = true)]
        public string cparam { get; set; }

        [SelveZa.db.OField(Name = "排除参数", IType = FiledInputType.TextBox, IsSearch = true)]
        public string pcparam { get; set; }

        [SelveZa.db.OField(Name = "是否按会话", IType = FiledInputType.ISNO)]
        public bool isLogin { get; set; }

        [SelveZa.db.OField(Name = "过期时间", IType = FiledInputType.IntInput, DefValue = "5")]
        public int gqm { get; set; }
    }
}
