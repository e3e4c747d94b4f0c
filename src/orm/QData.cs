/*
 * Maps table QData on connection ZnQueryDb: a guid text key qid, a tabName, keyfileds and
 * keyvalues texts of lengths 600 and 1000, and an optstatues integer declared with length 1.
 */
namespace SelveZa.orm
{
    /// <summary>
    /// 对应数据表QData
    /// </summary>
    [SelveZa.db.OTable(TableName = "QData", AutoCreate = true, CName = "更新记录表", DbConn = "ZnQueryDb")]
    public class QData
    {
        [SelveZa.db.OField(IsKey = true, Name = "ID", DefValue="{guid}",Length=200)]
        public string qid { get; set; }

        [SelveZa.db.OField(Name = "名称", IType = SelveZa.db.FiledInputType.TextBox,Length=200)]
        public string tabName { get; set; }

        [SelveZa.db.OField(Length = 600)]
        public string keyfileds { get; set; }

        [SelveZa.db.OField(Length = 1000)]
        public string keyvalues { get; set; }
        [SelveZa.db.OField(Length = 1)]
        public int optstatues { get; set; }

    }
}
