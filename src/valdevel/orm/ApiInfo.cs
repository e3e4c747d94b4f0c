/*
 * Maps the SYS_API_INFO table of outbound API settings keyed by apiclass: the address, the signing
 * method and format, the time format, app credentials, the request number and the text encoding.
 * Its DelBz setting names the ifuse column, which defaults to 1 for new rows.
 */
using System;
using SelveZa.util;
using SelveZa.db;
using SelveZa.valdevel.right;

namespace SelveZa.valdevel.orm
{
    [SelveZa.db.OTable(TableName = "SYS_API_INFO", CName = "接口配置表", DbConn = "VISDB",  DelBz = "ifuse", AutoCreate = true)]
    public class ApiInfo
    {
        /// <summary>
        /// 主键，方法名
        /// </summary>
        [SelveZa.db.OField(IsKey = true, IsSearch = true, Name = "编码", IType = FiledInputType.TextBox, Length = 200)]
        public string apiclass { get; set; }

        /// <summary>
        /// 方法名称
        /// </summary>
        [SelveZa.db.OField(Name = "Api名称", IsSearch = true, IType = FiledInputType.TextBox, Length = 500)]
        public string apiname { get; set; }

        [SelveZa.db.OField(Name = "请求地址", IType = FiledInputType.TextBox,Length=1000)]
        public string apiAddress { get; set; }

        /// <summary>
        /// Stores one of the ItemStr codes 0, MD5, DES or FDESECB; 0 is the choice labelled as no
        /// signing.
        /// </summary>
        [SelveZa.db.OField(Name = "签名方式", IType = FiledInputType.Radio, ItemStr = "0,不签名;MD5,MD5;DES,DES;FDESECB,FDESECB")]
        public string signType { get; set; }

        [SelveZa.db.OField(Name = "签名格式", IType = FiledInputType.TextBox, Length = 500)]
        public string signFormat { get; set; }
        /// <summary>
        /// The default is a .NET date pattern that produces 14 digits, from year through second.
        /// </summary>
        [SelveZa.db.OField(Name = "时间格式", IType = FiledInputType.TextBox, DefValue = "yyyyMMddHHmmss")]
        public string timeFormat { get; set; }

        [SelveZa.db.OField(Name = "appCode", IType = FiledInputType.TextBox, Length = 500)]
        public string appCode { get; set; }

        [SelveZa.db.OField(Name = "requestNo", IType = FiledInputType.TextBox, Length = 500)]
        public string requestNo { get; set; }

        [SelveZa.db.OField(Name = "appSecret", IType = FiledInputType.TextBox, Length = 500)]
        public string appSecret { get; set; }

        /// <summary>
        /// Stored as the encoding name itself, UTF-8 or GBK.
        /// </summary>
        [SelveZa.db.OField(Name = "编码方式", IType = FiledInputType.Radio, ItemStr = "UTF-8,UTF-8;GBK,GBK")]
        public string encodingType { get; set; }
        [SelveZa.db.OField(Name = "创建时间", DefValue = "{Now}")]
        public DateTime addDate { get; set; }

        [SelveZa.db.OField(Name = "是否使用", DefValue = "1")]
        public bool ifuse { get; set; }
    }
}
