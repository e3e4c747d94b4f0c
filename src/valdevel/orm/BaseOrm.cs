/*
 * Declares the entity classes for a form-and-table layer. Each class marked with OTable maps to
 * one database table, naming the table, a connection key (VISDB or DbDefault), a display name, and
 * often a sort order or a column used as the deletion flag. Each OField on a property sets the
 * column's label, input kind, length, declared default, and search or uniqueness flags. Several
 * attribute strings refer to other properties by name, in ItemStr, OnEvent, PwdField, PtTag, Order
 * and DefValue tokens, so renaming a property means updating those strings too. ApiData and
 * DTextValue have no OTable and are plain holders.
 */
namespace SelveZa.valdevel.orm
{
    using SelveZa.db;
    /// <summary>
    /// Holds one row per external API method. DelBz names the ifuse property declared at the end of
    /// this class, which defaults to "1". The fields describe how to call the method and how to
    /// read its reply.
    /// </summary>
    [OTable(TableName = "SYS_API_METHOD", CName = "接口方法表", DbConn = "VISDB", DelBz = "ifuse", AutoCreate = true)]
    public class ApiMethod
    {
        /// <summary>
        /// The key is a string with the "{guid}" default token. ApiCache.cid and BaseDictValue.Id
        /// use the same pattern.
        /// </summary>
        [OField(IsKey = true, Name = "编码", IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string mid { get; set; }

        [OField(Name = "方法名", IsLine = true,IsSearch = true, IType = FiledInputType.TextBox, Length = 500)]
        public string medthName { get; set; }

        [OField(Name = "是否登录", IsLine = true, IType = FiledInputType.ISNO)]
        public bool isLogin { get; set; }

        [OField(Name = "授权认证", IsLine = true, IType = FiledInputType.ISNO)]
        public bool isAuth { get; set; }

        [OField(Name = "所属API", IType = FiledInputType.TextBox, Length = 500)]
        public string apiclass { get; set; }

        [OField(Name = "说明", IType = FiledInputType.TextBox, Length = 500)]
        public string remark { get; set; }

        /// <summary>
        /// The InAlert hint marks this as the third party's method name. It is kept separate from
        /// medthName and allows 1000 characters.
        /// </summary>
        [OField(Name = "提交方法", IsSearch = true, IType = FiledInputType.TextBox, Length = 1000, InAlert = "第三方方法名")]
        public string submitMethod { get; set; }

        [OField(Name = "apiCode", IsSearch = true, IType = FiledInputType.TextBox)]
        public string apiCode { get; set; }

        [OField(Name = "apiKey", IsSearch = true, IType = FiledInputType.TextBox)]
        public string apiKey { get; set; }

        [OField(Name = "请求头参数", IType = FiledInputType.TextArea, Length = 5000)]
        public string headParam { get; set; }

        [OField(Name = "提交格式", IType = FiledInputType.TextArea, Length = 5000)]
        public string submitParam { get; set; }

        /// <summary>
        /// ItemStr holds semicolon-separated "value,label" pairs, so this int column stores 1, 2 or
        /// 3. For example, picking Httpget stores 2.
        /// </summary>
        [OField(Name = "接口类型", IType = FiledInputType.Radio, ItemStr = "1,HttpPost;2,Httpget;3,Webservice")]
        public int postType { get; set; }

        /// <summary>
        /// Unlike postType, this column is a string and each pair repeats its text as the value.
        /// The stored value is therefore "Body" or "Param".
        /// </summary>
        [OField(Name = "提交方式", IType = FiledInputType.Radio, ItemStr = "Body,Body;Param,Param")]
        public string submitType { get; set; }

        /// <summary>
        /// The return type is stored as an int taken from the leading number of each pair, such as
        /// 2 for xml.
        /// </summary>
        [OField(Name = "返回类型", IType = FiledInputType.Radio, ItemStr = "1,json;2,xml;3,jsonandxml")]
        public int retType { get; set; }

        [OField(Name = "转换XML", IType = FiledInputType.ISNO)]
        public bool retChange { get; set; }

        [OField(Name = "类型名", IType = FiledInputType.TextBox, Length = 500)]
        public string bodytype { get; set; }

        /// <summary>
        /// codetag and sucCode carry IsLine, and sucCode also carries IsEndLine. msgtag and bodytag
        /// below repeat the same pairing. Per their InAlert hints, these four name the code,
        /// success value, message and body in the returned data.
        /// </summary>
        [OField(Name = "代码标志", IsLine = true, IType = FiledInputType.TextBox, Length = 500, InAlert = "数据返回代码标志")]
        public string codetag { get; set; }

        [OField(Name = "成功编码", IsLine = true, IsEndLine = true, IType = FiledInputType.TextBox, Length = 500, InAlert = "数据返回成功标志")]
        public string sucCode { get; set; }
        

        [OField(Name = "信息标志", IsLine = true, IType = FiledInputType.TextBox, Length = 500, InAlert = "数据返回提示信息标志")]
        public string msgtag { get; set; }

        [OField(Name = "内容体标志", IsLine = true, IsEndLine = true, IType = FiledInputType.TextBox, Length = 500, InAlert = "数据返回信息体标志")]
        public string bodytag { get; set; }


        /// <summary>
        /// The InAlert hint says this string holds two comma-separated parts, timetag and
        /// cacheparam.
        /// </summary>
        [OField(Name = "缓存配置", IType = FiledInputType.TextBox, Length = 2000, InAlert = "接口数据缓存配置，timetag,cacheparam")]
        public string cacheconfig { get; set; }

        /// <summary>
        /// The "0" default matches the first pair, which means no decryption. The only other stored
        /// value is "DESECB".
        /// </summary>
        [OField(Name = "解密类型", IType = FiledInputType.Radio, DefValue = "0", ItemStr = "0,不解密;DESECB,DESECB")]
        public string encType { get; set; }


        [OField(Name = "超时时间", IType = FiledInputType.IntInput)]
        public int rtimeout { get; set; }


        /// <summary>
        /// Per its InAlert hint, this holds the JSON field name used for a second parse of the
        /// reply.
        /// </summary>
        [OField(Name = "二次解析", IType = FiledInputType.TextBox, Length = 100, InAlert = "json二次解析字段名")]
        public string jxKeyName { get; set; }


        [OField(Name = "创建时间", DefValue = "{Now}")]
        public System.DateTime addDate { get; set; }

        /// <summary>
        /// This is the column that the table's DelBz setting names. It is declared with a default
        /// of "1".
        /// </summary>
        [OField(Name = "是否使用", DefValue = "1")]
        public bool ifuse { get; set; }
    }


    /// <summary>
    /// Stores cached API results. medthName and apiclass reuse the column names and lengths of
    /// ApiMethod, and gqDate and cacheParam hold the expiry time and the parameters of each cached
    /// entry.
    /// </summary>
    [OTable(TableName = "SYS_API_CACHE", CName = "接口数据缓存表", DbConn = "VISDB", DelBz = "ifuse", AutoCreate = true)]
    public class ApiCache
    {
        [OField(IsKey = true, Name = "编码", IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string cid { get; set; }

        [OField(Name = "方法名", IType = FiledInputType.TextBox, Length = 500)]
        public string medthName { get; set; }

        [OField(Name = "所属API", IType = FiledInputType.TextBox, Length = 500)]
        public string apiclass { get; set; }

        /// <summary>
        /// resultStr is a 5000-character TextArea, the same size ApiMethod gives its header and
        /// body templates.
        /// </summary>
        [OField(Name = "所属API", IType = FiledInputType.TextArea, Length = 5000)]
        public string resultStr { get; set; }

        [OField(Name = "过期时间")]
        public System.DateTime gqDate { get; set; }

        [OField(Name = "缓存参数")]
        public string cacheParam { get; set; }
        
    }


    /// <summary>
    /// Pairs an ApiInfo with its ApiMethod in one object. It has no OTable, so it declares no
    /// table.
    /// </summary>
    public class ApiData
    {
        public ApiInfo Api { get; set; }
        public ApiMethod Med { get; set; }
    }


    /// <summary>
    /// Departments are org-level rows (Level = OrmLevel.Org). The table sorts by Shownum through
    /// the Order string and flags deletion through the Ifuse property.
    /// </summary>
    [OTable(TableName = "DEPARTMENT_DEP", OrgTag = "OrgCode", CName = "部门", Level = OrmLevel.Org, DbConn = "DbDefault", DelBz = "Ifuse", AutoCreate = true, Order = "shownum  asc")]
    public class BaseDepart
    {
        /// <summary>
        /// The int key uses a "{Seq:...}" token naming seqDEPARTMENT_DEP. BaseDepartMent and
        /// BaseDictUser follow the same "seq" plus table name pattern.
        /// </summary>
        [OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{Seq:seqDEPARTMENT_DEP}")]
        public int Depid { get; set; }

        [OField(Name = "名称", InputType = "TextBox", IsSearch = true, IsNull = false)]
        public string Depname { get; set; }
        /// <summary>
        /// Suppid holds the parent department's Depid and defaults to "0". BaseDictUser.Depid
        /// builds its tree from Depid, Suppid and Depname.
        /// </summary>
        [OField(Name = "上级部门", InputType = "TextBox", DefValue = "0")]
        public int Suppid { get; set; }

        /// <summary>
        /// The "{PY.Depname}" and "{WB.Depname}" tokens refer to the Depname property by name.
        /// Renaming Depname means changing both tokens.
        /// </summary>
        [OField(Name = "拼音码", InputType = "Hidden", DefValue = "{PY.Depname}")]
        public string Pycode { get; set; }

        [OField(Name = "五笔码", InputType = "Hidden", DefValue = "{WB.Depname}")]
        public string Wbcode { get; set; }

        /// <summary>
        /// DepType points at a dictionary through ItemStr. BaseDictUser's department tree reads
        /// this column under the alias f1.
        /// </summary>
        [OField(Name = "部门类型", IType = FiledInputType.SelectComBox, ItemStr = "SDict.0001")]
        public string DepType { get; set; }

        [OField(Name = "负责人", InputType = "TextBox")]
        public string Depfzr { get; set; }

        [OField(Name = "联系电话", InputType = "TextBox")]

        public string Deptel { get; set; }

        [OField(Name = "所在楼", InputType = "TextBox")]
        public string Adrlou { get; set; }

        [OField(Name = "所在区", InputType = "TextBox")]
        public string Adrarea { get; set; }

        [OField(Name = "所在地址", InputType = "TextBox")]
        public string Depaddress { get; set; }

        [OField(Name = "部门简介", IType = FiledInputType.TextArea, Length = 1000)]
        public string Remark { get; set; }

        [OField(Name = "排序", IType = FiledInputType.IntInput, DefValue = "1")]
        public int Shownum { get; set; }

        [OField(Name = "邮政编码", InputType = "TextBox")]
        public string Deppostcode { get; set; }

        [OField(Name = "负责人邮箱", InputType = "TextBox")]
        public string Depemail { get; set; }


        [OField(Name = "创建时间", InputType = "Hidden", DefValue = "{Now}")]
        public System.DateTime Regdate { get; set; }

        /// <summary>
        /// Orgcode is hidden and takes its default from the "{OrgCode}" token instead of user
        /// input.
        /// </summary>
        [OField(Name = "所属机构", InputType = "Hidden", DefValue = "{OrgCode}")]
        public int Orgcode { get; set; }

        [OField(Name = "Ifuse", InputType = "Hidden", DefValue = "1")]
        public int Ifuse { get; set; }


        [OField(Name = "第三方部门ID", InputType = "TextBox", Length = 500)]
        public string ODepId { get; set; }
    }

    /// <summary>
    /// Holds organizations, newest key first through the Order string "Orgcode DESC". Ifuse is the
    /// deletion flag column.
    /// </summary>
    [OTable(TableName = "DEPARTMENT", CName = "机构信息", DbConn = "DbDefault", DelBz = "Ifuse", AutoCreate = true, Order = "Orgcode DESC")]
    public class BaseDepartMent
    {
        [OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{Seq:seqDEPARTMENT}")]
        public int Orgcode { get; set; }

        [OField(Name = "机构名称", InputType = "TextBox", IsSearch = true, IsNull = false)]
        public string Orgname { get; set; }

        [OField(Name = "简称", InputType = "TextBox", IsSearch = true)]
        public string jname { get; set; }


        [OField(Name = "拼音码", InputType = "Hidden", DefValue = "{PY.Orgname}")]
        public string Pycode { get; set; }

        [OField(Name = "五笔码", InputType = "Hidden", DefValue = "{WB.Orgname}")]
        public string Wbcode { get; set; }

        /// <summary>
        /// Deptype draws its options from the bare ItemStr "OrgType", with no SDict or ODict
        /// prefix.
        /// </summary>
        [OField(Name = "机构类型", InputType = "SelectComBox", ItemStr = "OrgType")]
        public int Deptype { get; set; }

        [OField(Name = "机构分类", IType = FiledInputType.Radio, ItemStr = "SDict.0003")]
        public string DepClass { get; set; }

        /// <summary>
        /// DepGroup is a Radio fed from an ODict list and declares "99" as its default value.
        /// </summary>
        [OField(Name = "机构分组", IType = FiledInputType.Radio, ItemStr = "ODict.0008", DefValue = "99")]
        public string DepGroup { get; set; }
        

        /// <summary>
        /// ItemStr ties this tree picker to the hidden AreaName property through TextName=AreaName.
        /// Its treeconfig names BaseDictArea's CODE, SUPERCODE and NAME columns, matching that
        /// class's own TreeConfig.
        /// </summary>
        [OField(Name = "所属区域", IType = FiledInputType.TreeSelect, IsLine = true, ItemStr = "TextName=AreaName&orm=EPro.manage.DictArea&treeconfig=CODE,SUPERCODE,NAME&TreeParam=sysorgcode")]
        public string AreaCode { get; set; }


        /// <summary>
        /// AreaName is hidden but searchable, so lists can be searched by area name while AreaCode
        /// holds the selected code.
        /// </summary>
        [OField(Name = "所属区域", IType = FiledInputType.Hidden, IsSearch = true)]
        public string AreaName { get; set; }

      

        [OField(Name = "封面图", IType = FiledInputType.UpImage, Length = 500)]
        public string Ico { get; set; }

        [OField(Name = "环境照", IType = FiledInputType.UpImage, Length = 500)]
        public string HjPht { get; set; }

        [OField(Name = "介绍", IType = FiledInputType.TextArea, Length = 1000)]
        public string Remark { get; set; }

        [OField(Name = "负责人", IsSearch = true, InputType = "TextBox")]
        public string Fzusername { get; set; }

        [OField(Name = "负责人电话", IsSearch = true, InputType = "TextBox")]
        public string Fztel { get; set; }

        [OField(Name = "负责人邮箱", InputType = "TextBox")]
        public string Email { get; set; }

        [OField(Name = "所在地址", InputType = "TextBox")]
        public string Address { get; set; }

        [OField(Name = "公司邮编", InputType = "TextBox")]
        public string Postcode { get; set; }

        [OField(Name = "公司电话", InputType = "TextBox")]
        public string Tel { get; set; }

        [OField(Name = "排序", IType = FiledInputType.IntInput, DefValue = "1")]
        public string OrderNum { get; set; }

        [OField(Name = "机构编码", InputType = "TextBox")]
        public string Departcode { get; set; }

        /// <summary>
        /// The parent organization ID uses the "{OrgCode}" token, the same token other classes use
        /// for the current organization.
        /// </summary>
        [OField(Name = "上级机构ID", IType = FiledInputType.Hidden, DefValue = "{OrgCode}")]
        public int POrgCode { get; set; }
        public string PCode { get; set; }

        /// <summary>
        /// Status codes are 1, 2, 3, 6 and 9, not a contiguous run. For example, approval stores 6
        /// and void stores 9.
        /// </summary>
        [OField(Name = "状态", InputType = "SelectComBox", ItemStr = "1,注册中;2,已上传证件等待审核;3,审核不通过;6,审核通过;9,作废")]
        public int Status { get; set; }

        [OField(Name = "Ifuse", InputType = "Hidden", DefValue = "1")]
        public int Ifuse { get; set; }

        [OField(Name = "Sid", DefValue = "{Sid}")]
        public int Sid { get; set; }


        [OField(Name = "所属角色组", IType = FiledInputType.Checkbox, Length = 500, ItemStr = "RoleGroups")]
        public string rolegroups { get; set; }

        /// <summary>
        /// OOrgCode uses ShowRight "{sysparam.S2014}". Bankname through Fanbfb all share
        /// "{sysparam.S2013}", so the bank fields show or hide as one group.
        /// </summary>
        [OField(Name = "第三方ID", IType = FiledInputType.TextBox, Length = 500, ShowRight = "{sysparam.S2014}")]
        public string OOrgCode { get; set; }

        [OField(Name = "银行类型", IType = FiledInputType.SelectComBox, ItemStr = "SDict.1002", Length = 200, ShowRight = "{sysparam.S2013}")]
        public string Bankname { get; set; }

        [OField(Name = "开户行地址", IType = FiledInputType.TextBox, Length = 500, ShowRight = "{sysparam.S2013}")]
        public string Bankzhname { get; set; }

        [OField(Name = "银行账号", IType = FiledInputType.TextBox, Length = 500, ShowRight = "{sysparam.S2013}")]
        public string Banknum { get; set; }

        [OField(Name = "开户姓名", IType = FiledInputType.TextBox, Length = 500, ShowRight = "{sysparam.S2013}")]
        public string Bankaccname { get; set; }

        [OField(Name = "提成比率", IType = FiledInputType.TextBox, Length = 500, ShowRight = "{sysparam.S2013}")]
        public string Fanbfb { get; set; }


        /// <summary>
        /// ItemStr "lyid=Ly" names the Ly property as the latitude target of this map picker. Lx
        /// and Ly share one ShowRight expression.
        /// </summary>
        [OField(Name = "经度", IType = FiledInputType.MapSelect, ItemStr = "lyid=Ly", IsLine = true, ShowRight = "{sysparam.S2015}")]
        public float Lx { get; set; }

        [OField(Name = "纬度", IType = FiledInputType.TextBox, IsLine = true, ShowRight = "{sysparam.S2015}")]
        public float Ly { get; set; }
    }

    /// <summary>
    /// Holds users. PwdField names Userpwd, PtTag names Sid, and Level = OrmLevel.PtAndOrg marks
    /// the rows at both platform and organization level.
    /// </summary>
    [OTable(TableName = "DICTUSER", PwdField = "Userpwd", PtTag = "Sid", Level = OrmLevel.PtAndOrg, CName = "用户", DbConn = "DbDefault", DelBz = "Ifuse", AutoCreate = true)]
    public class BaseDictUser
    {
        [OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{Seq:seqDICTUSER}")]
        public int Userid { get; set; }

        [OField(Name = "姓名", InputType = "TextBox", IsNull = false, IsLine=true)]
        public string Xname { get; set; }

        [OField(Name = "性别", InputType = "SelectComBox", ItemStr = "男,男;女,女;无,无",IsLine=true,IsEndLine=true)]
        public string Sex { get; set; }

        /// <summary>
        /// UserName and Tel both set IsRepeat = false and IsSearch = true.
        /// </summary>
        [OField(Name = "用户名", InputType = "TextBox", IsSearch = true, IsRepeat = false,IsLine=true)]
        public string UserName { get; set; }

        /// <summary>
        /// Userpwd is required and declares the "{MD5}" default token.
        /// </summary>
        [OField(Name = "用户密码", InputType = "TextBox", DefValue = "{MD5}", IsNull = false, IsLine=true,IsEndLine=true)]
        public string Userpwd { get; set; }

        /// <summary>
        /// OnEvent holds three semicolon-separated entries, each a handler name, a dot, then target
        /// properties. They name Workname and Depid, so renaming either property means editing this
        /// string.
        /// </summary>
        [OField(Name = "用户类型", InputType = "SelectComBox", InAlert = "请选择类型", ItemStr = "SDict.0005", IsLine = true, OnEvent = "filterByPValue.Workname;filterTreeByF1AndPValue.Depid;add_clearValue.Workname,Depid")]
        public int Usertype { get; set; }

        [OField(Name = "用户分组", InputType = "SelectComBox", InAlert = "请选择分组", ItemStr = "SDict.0006",IsLine=true,IsEndLine=true)]
        public string UserGroup { get; set; }

        /// <summary>
        /// The treeconfig lists the key, parent and label columns of the department table, then
        /// "DepType as f1". That alias is the F1 in the filterTreeByF1AndPValue entry on Usertype.
        /// TreeParam=Orgcode is also passed.
        /// </summary>
        [OField(Name = "所属部门", InputType = "TreeSelect", InAlert = "请选择部门", ItemStr = "orm=EPro.manage.Depart&treeconfig=Depid,Suppid,Depname,DepType as f1&TreeParam=Orgcode", IsLine = true)]
        public int Depid { get; set; }

        [OField(Name = "职务", InputType = "SelectComBox", ItemStr = "SDict.0002", IsLine = true, InAlert = "请选择职务",IsEndLine=true)]
        public string Workname { get; set; }

        [OField(Name = "手机号", InputType = "TextBox", IsSearch = true, IsRepeat = false, IsLine = true)]
        public string Tel { get; set; }

        [OField(Name = "工号", InputType = "TextBox", IsLine = true,IsEndLine=true)]
        public string WorkNum { get; set; }

        [OField(Name = "固话", InputType = "TextBox", IsLine = true)]
        public string ZTel { get; set; }

        [OField(Name = "邮箱", InputType = "TextBox", IsLine = true,IsEndLine=true)]
        public string Email { get; set; }

        [OField(Name = "工作单位", InputType = "TextBox", Style = "512px")]
        public string Address { get; set; }

        [OField(Name = "头像", IType = FiledInputType.UpImage)]
        public string HeadImg { get; set; }

        [OField(Name = "备注", IType = FiledInputType.TextArea, Length = 2000)]
        public string URemark { get; set; }

        [OField(Name = "排序", IType = FiledInputType.IntInput, DefValue = "1", IsLine = true)]
        public int Shownum { get; set; }

        [OField(Name = "是否参加考核", IType = FiledInputType.ISNO, DefValue = "1", IsLine = true)]
        public bool IfKh { get; set; }

        [OField(Name = "是否使用", InputType = "Hidden", DefValue = "1")]
        public int Ifuse { get; set; }

        [OField(Name = "创建时间", InputType = "Hidden", DefValue = "{Now}")]
        public System.DateTime Createdate { get; set; }

        [OField(Name = "所属机构", InputType = "Hidden")]
        public int Orgcode { get; set; }

        /// <summary>
        /// Unionid, wxopenid and wxappopenid carry no OField attribute.
        /// </summary>
        public string Unionid { get; set; }


        public string wxopenid { get; set; }

        public string wxappopenid { get; set; }

        [OField(Name = "所属机构", DefValue = "{sid}")]
        public int Sid { get; set; }



        /// <summary>
        /// The options come from another entity filtered by a where clause with the {sysorgcode}
        /// token. The field shows only when both ShowRight expressions joined by &amp;&amp; hold.
        /// </summary>
        [OField(Name = "会员等级", IType = FiledInputType.Radio, DefValue = "1", ItemStr = "orm=EPro.manage.DictUserGrade&where=OrgCode={sysorgcode}", ShowRight = "{sysparam.S2005} && {IsPt}")]
        public int Grid { get; set; }

        [OField(Name = "第三方用户ID", InputType = "TextBox", Length = 500)]
        public string OUserId { get; set; }

        [OField(Name = "第三方用户科室ID", InputType = "TextBox", Length = 500)]
        public string ODepId { get; set; }


        [OField(Name = "身份证号码", InputType = "TextBox", Length = 500)]
        public string Idc { get; set; }


        [OField(Name = "所属区域", IType = FiledInputType.TreeSelect, ItemStr = "TextName=AreaName&orm=EPro.manage.DictArea&treeconfig=CODE,SUPERCODE,NAME&TreeParam=sysorgcode")]
        public string AreaCode { get; set; }


        [OField(Name = "所属区域", IType = FiledInputType.Hidden)]
        public string AreaName { get; set; }

        /// <summary>
        /// TjUserId and TjUserNum are ints declared with default "0".
        /// </summary>
        [OField(Name = "所属区域", DefValue = "0")]
        public int TjUserId { get; set; }

        [OField(Name = "所属区域", DefValue = "0")]
        public int TjUserNum { get; set; }

        [OField(Name = "是否可推荐", IType = FiledInputType.ISNO)]
        public bool IsTjy { get; set; }


        /// <summary>
        /// Lx and Ly repeat the department's map pattern: "lyid=Ly" links the picker to Ly, and
        /// both use ShowRight "{sysparam.S2015}".
        /// </summary>
        [OField(Name = "位置标注", IType = FiledInputType.MapSelect, ItemStr = "lyid=Ly", ShowRight = "{sysparam.S2015}")]
        public float Lx { get; set; }

        [OField(Name = "位置标注", IType = FiledInputType.Hidden, ShowRight = "{sysparam.S2015}")]
        public float Ly { get; set; }
    }
    /// <summary>
    /// Dictionary values sort by ShowNum. This table has no DelBz setting.
    /// </summary>
    [OTable(TableName = "SYS_DICTVALUE", CName = "字典数据", DbConn = "VISDB", AutoCreate = true, Order = "ShowNum asc")]
    public class BaseDictValue
    {
        [OField(IsKey = true, Name = "Id", InputType = "Hidden", DefValue = "{guid}")]
        public string Id { get; set; }

        /// <summary>
        /// Gid is hidden and holds the group each value belongs to.
        /// </summary>
        [OField(Name = "Gid", InputType = "Hidden")]
        public string Gid { get; set; }
        
        [OField(Name = "Sid", DefValue = "{Sid}")]
        public int Sid { get; set; }

        [OField(Name = "名称", InputType = "TextBox", IsNull = false)]
        public string DName { get; set; }

        [OField(Name = "值", InputType = "TextBox", IsNull = false)]
        public string DValue { get; set; }

        [OField(Name = "值2", InputType = "TextBox")]
        public string TDValue { get; set; }

        [OField(Name = "是否默认", InputType = "ISNO")]
        public bool IfDefvalue { get; set; }

        [OField(Name = "备注", InputType = "TextBox")]
        public string DRemark { get; set; }

        /// <summary>
        /// ShowNum is the sort column named in the table's Order, and IsLineEdit is set on it.
        /// </summary>
        [OField(Name = "排序", IType = FiledInputType.IntInput, IsLineEdit = true)]
        public int ShowNum { get; set; }

        [OField(Name = "所属机构", InputType = "Hidden", DefValue = "{OrgCode}")]
        public int Orgcode { get; set; }
    }


    /// <summary>
    /// Id, Sid and MenuType are all flagged IsKey, so they form a three-part key. Menus sort by
    /// ShowOrder.
    /// </summary>
    [OTable(TableName = "SYS_MENUINFO", CName = "菜单", DbConn = "VISDB", AutoCreate = true, Order = "ShowOrder asc")]
    public class BaseMenuInfo
    {
        [OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{auto}")]
        public int Id { get; set; }

        [OField(IsKey = true, Name = "所属平台", IType = FiledInputType.Hidden, DefValue = "{sid}")]
        public int Sid { get; set; }

        /// <summary>
        /// MenuType defaults to "Admin". MRight, BdsRight and UseSid show only when the ShowRight
        /// expression "{param.MenuType}=='Admin'" holds.
        /// </summary>
        [OField(IsKey = true, Name = "菜单类型", IType = FiledInputType.Hidden, DefValue = "Admin")]
        public string MenuType { get; set; }


        /// <summary>
        /// Pid holds the parent menu's ID as an int.
        /// </summary>
        [OField(Name = "上级菜单", InputType = "TextBox")]
        public int Pid { get; set; }

        [OField(Name = "名称", InputType = "TextBox", IsNull = false)]
        public string Name { get; set; }

        [OField(Name = "ICO", IType = FiledInputType.UpImage)]
        public string Ico { get; set; }

        [OField(Name = "地址", InputType = "TextBox")]
        public string Url { get; set; }

        [OField(Name = "更多地址", InputType = "TextBox")]
        public string MoreUrl { get; set; }

        [OField(Name = "更多名称", InputType = "TextBox")]
        public string MoreName { get; set; }

        /// <summary>
        /// The rights checkboxes take their options from another entity filtered by RType=1.
        /// </summary>
        [OField(Name = "权限", IType = FiledInputType.Checkbox, ItemStr = "orm=EPro.manage.ValdevelRightBase&where=RType=1", ShowRight = "{param.MenuType}=='Admin'")]
        public string MRight { get; set; }

        [OField(Name = "表达式权限", IType = FiledInputType.TextBox, ShowRight = "{param.MenuType}=='Admin'")]
        public string BdsRight { get; set; }

        [OField(Name = "备注", IType = FiledInputType.TextArea)]
        public string Remark { get; set; }


        [OField(Name = "排序", InputType = "IntInput", DefValue = "0")]
        public int ShowOrder { get; set; }


        /// <summary>
        /// Per its InAlert hint, this holds the ID of a parent menu to follow. It defaults to 0.
        /// </summary>
        [OField(Name = "跟随菜单ID", IType = FiledInputType.IntInput, DefValue = "0", InAlert = "跟随的上级菜单ID", ShowRight = "{param.MenuType}=='Admin'")]
        public int UseSid { get; set; }
    }
    /// <summary>
    /// Deleting a status group does not flag the row; the DelBz value points at the
    /// SYS_VALDEVEL_STVALUE table and filters it by the group's Gid and Sid, so the values of that
    /// group are tied to the group's own key pair. Renaming Gid or Sid here also changes that
    /// filter.
    /// </summary>
    [OTable(TableName = "SYS_VALDEVEL_STGROUP", CName = "状态组", DelBz = ":orm=$vis.SYS_VALDEVEL_STVALUE&where=Gid={Gid} and Sid={Sid}", DbConn = "VISDB", AutoCreate = true, Order = "Gid asc")]
    public class BaseStatusGroup
    {
        /// <summary>
        /// Gid is an editable TextBox key with no generated default, unlike the guid and sequence
        /// keys in the other classes. Together with Sid it forms the key pair.
        /// </summary>
        [OField(IsKey = true, Name = "Gid", InputType = "TextBox")]
        public string Gid { get; set; }
        [OField(IsKey = true, Name = "Sid", IType = FiledInputType.Hidden, DefValue = "{Sid}")]
        public int Sid { get; set; }

        [OField(Name = "名称", InputType = "TextBox", IsNull = false)]
        public string Name { get; set; }

        [OField(Name = "备注", InputType = "TextBox")]
        public string Remark { get; set; }
    }

    /// <summary>
    /// AutoCreate is false, and no DbConn or CName is set. impid is a hidden key with no default,
    /// and excelfilepath is required.
    /// </summary>
    [OTable(TableName = "DataImpOrm", AutoCreate = false)]
    public class DataImpOrm
    {
        [OField(IsKey = true, Name = "导入文件", IType = FiledInputType.Hidden)]
        public string impid { get; set; }

        [OField(Name = "导入文件", IType = FiledInputType.UpImage, IsNull = false)]
        public string excelfilepath { get; set; }

    }



    /// <summary>
    /// Each row links an interface name (the key, myInc) to a filter interface (fInc). ifqy flags
    /// whether the link is enabled.
    /// </summary>
    [OTable(TableName = "Sys_Inc_Filter", CName = "接口过滤器设置", DbConn = "VISDB", AutoCreate = true)]
    public class SysIncFilter
    {
        [OField(IsKey = true, Name = "接口名称", InputType = "TextBox", Length = 400)]
        public string myInc { get; set; }

        [OField(Name = "过滤器接口", InputType = "TextBox", Length = 400)]
        public string fInc { get; set; }

        /// <summary>
        /// ftype is hidden, so the form keeps the "1" default unless code sets it. By its pairs, 0
        /// means before the run and 1 means after.
        /// </summary>
        [OField(Name = "类型", IType = FiledInputType.Hidden, DefValue = "1", ItemStr = "0,运行前;1,运行后")]
        public int ftype { get; set; }

        [OField(Name = "备注", InputType = "TextArea", Length = 500)]
        public string Remark { get; set; }

        [OField(Name = "是否启用", IType = FiledInputType.ISNO)]
        public bool ifqy { get; set; }

    }


    /// <summary>
    /// Areas form a tree through TreeConfig "CODE,SUPERCODE,NAME". Both CODE and OrgCode are
    /// flagged IsKey, so an area code pairs with an organization.
    /// </summary>
    [OTable(TableName = "DictArea", CName = "区域", TreeConfig = "CODE,SUPERCODE,NAME", OrgTag = "Orgcode", Level = OrmLevel.Org, Order = "code asc", DbConn = "DbDefault", AutoCreate = true)]
    public class BaseDictArea
    {
        /// <summary>
        /// CODE declares the "{Code.001}" default token.
        /// </summary>
        [OField(IsKey = true, Name = "编码", InputType = "Hidden", DefValue = "{Code.001}")]
        public string CODE { get; set; }

        [OField(Name = "区域名称", InputType = "TextBox", Length = 300)]
        public string NAME { get; set; }

        /// <summary>
        /// SUPERCODE holds the parent area's CODE and defaults to "0".
        /// </summary>
        [OField(Name = "上级编码", IType = FiledInputType.Hidden, DefValue = "0", IsNull = true)]
        public string SUPERCODE { get; set; }

        [OField(Name = "备注", InputType = "TextArea", Length = 500)]
        public string Remark { get; set; }

        [OField(IsKey = true, Name = "所属机构", InputType = "Hidden", DefValue = "{OrgCode}")]
        public int OrgCode { get; set; }

        /// <summary>
        /// The "{PY.NAME}" token refers to the NAME property, so renaming NAME means changing this
        /// token.
        /// </summary>
        [OField(Name = "拼音码", InputType = "Hidden", Length = 300, DefValue = "{PY.NAME}")]
        public string PYCODE { get; set; }

        /// <summary>
        /// IFDEFAULT has no Name or input type and declares a default of "1".
        /// </summary>
        [OField(DefValue = "1")]
        public int IFDEFAULT { get; set; }
    }

    /// <summary>
    /// 下拉数据值
    /// </summary>
    public class DTextValue
    {
        /// <summary>
        /// 字典值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 上级值
        /// </summary>
        public string PValue { get; set; }

        /// <summary>
        /// 是否默认
        /// </summary>
        public bool IfDef { get; set; }

        /// <summary>
        /// Id and DRemark use the same names as BaseDictValue's Id and DRemark properties.
        /// </summary>
        public string Id { get; set; }

        public string DRemark { get; set; }

        /// <summary>
        /// Returning Text lets list controls and string concatenation show the label instead of the
        /// type name. When Text is null, this returns null.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }
    }
}
