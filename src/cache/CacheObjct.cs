/*
 * Defines the row shape for cached entries: a key, type and category strings, a payload in vData,
 * two tag fields, and an expiry time and an insert time whose DefValue is "{Now}". The three
 * subclasses add nothing. Each differs from the base only in the TableName of its attribute, so
 * the same columns go to CachData_SESSION, CachData_Html and CachData_Right, all on the CacheDB
 * connection.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace SelveZa.cache
{
    [db.OTable(TableName = "CachData_Default", CName = "系统缓存表", DbConn = "CacheDB", AutoCreate = true)]
    public class CacheObjct
    {
        /// <summary>
        /// vKey is the only field flagged IsKey and is limited to 200 characters.
        /// </summary>
        [db.OField(IsKey = true, Name = "主键", InputType = "Hidden", Length = 200,IsSearch=true)]
        public string vKey { get; set; }
        [db.OField(InputType = "Hidden", Name = "类型", Length = 1000)]
        public string vType { get; set; }
        [db.OField(InputType = "Hidden", Name = "分类", Length = 200)]
        public string cType { get; set; }
        /// <summary>
        /// vData carries the largest length, 6000, and no Name.
        /// </summary>
        [db.OField(InputType = "Hidden", Length = 6000)]
        public string vData
        {
            get;
            set;
        }
        [db.OField(InputType = "Hidden", Name = "附加属性", Length = 500)]
        public string vTag { get; set; }
        [db.OField(InputType = "Hidden", Name = "附加属性", Length = 500,IsSearch=true)]
        public string vTag2 { get; set; }

        /// <summary>
        /// gqm is the only property without an OField attribute.
        /// </summary>
        public int gqm { get; set; }
        [db.OField(InputType = "Hidden", Name = "过期时间", DefValue = "{Now}")]
        public DateTime gqDate { get; set; }
        [db.OField(InputType = "Hidden", Name = "添加时间", DefValue = "{Now}")]
        public DateTime addDate { get; set; }
    }
    [db.OTable(TableName = "CachData_SESSION", CName = "系统缓存表", DbConn = "CacheDB", AutoCreate = true)]
    public class SessionCacheObjct : CacheObjct
    {
       
    }
    [db.OTable(TableName = "CachData_Html", CName = "系统缓存表", DbConn = "CacheDB", AutoCreate = true)]
    public class HtmlCacheObjct : CacheObjct
    {
    }
    [db.OTable(TableName = "CachData_Right", CName = "系统缓存表", DbConn = "CacheDB", AutoCreate = true)]
    public class RightCacheObjct : CacheObjct
    {  
    }
}
