-- Tables of the VISDB schema that a job needs and no [OTable(AutoCreate = true)] class creates.
-- Dao.SeqSys: one counter row per sequence code and organisation.
CREATE TABLE IF NOT EXISTS SYS_SEQ (CODE varchar(50) NOT NULL, ORGCODE varchar(50) NOT NULL, nextvalue bigint, getdate datetime, step int, PRIMARY KEY (CODE, ORGCODE));
-- FlowCache.Get reads flow definitions (FlowInfoBase.FContent, a whole JSON flow) on VISDB; FlowInfo maps the other
-- columns of the same table. Neither class creates them all, and the ORM would make FContent a varchar(100).
CREATE TABLE IF NOT EXISTS Sys_Valdevel_Flow (Flowid varchar(100) NOT NULL, SuperFlowid varchar(100), Title varchar(100), AddDate datetime, IsMl tinyint(1), UserId varchar(100), UserName varchar(100), Ifuse tinyint(1), OrgCode int(20), Sid int(20), StatusType varchar(100), FContent mediumtext, FView mediumtext, PRIMARY KEY (Flowid));
-- BaseOrgUserRight.getCurrUserRight joins the rights tables by SQL. Made here whole: VRight and VRole, when mapped
-- first, would make theirs with only their two columns.
CREATE TABLE IF NOT EXISTS Sys_VALDEVEL_RIGHT (RCode varchar(100) NOT NULL, RName varchar(100), Remark varchar(100), RType int(20), PRIMARY KEY (RCode));
CREATE TABLE IF NOT EXISTS Sys_VALDEVEL_Role_Right (Rid varchar(100) NOT NULL, RCode varchar(100) NOT NULL, PRIMARY KEY (Rid, RCode));
CREATE TABLE IF NOT EXISTS Sys_VALDEVEL_UO_Role (Rid varchar(100) NOT NULL, UOCode varchar(100) NOT NULL, EType int(20) NOT NULL, PRIMARY KEY (Rid, UOCode, EType));
-- Mapped at start (sensitive words, tasks, filters), by the first action call and the first login: made here with their
-- classes' columns, as the ORM's probe for a missing table ("select count(1) from T where 1<>1") logs an error.
CREATE TABLE IF NOT EXISTS SYS_MGC (cid int(20) NOT NULL, cname varchar(100), addDate datetime, userid int(20), xname varchar(100), PRIMARY KEY (cid));
CREATE TABLE IF NOT EXISTS SYS_MGC_FIT (fid int(20) NOT NULL, cname varchar(100), cclass varchar(100), fnames varchar(100), isErr tinyint(1), alertErr varchar(500), addDate datetime, userid int(20), xname varchar(100), PRIMARY KEY (fid));
CREATE TABLE IF NOT EXISTS Sys_valdevel_taskinfo (Tid varchar(100) NOT NULL, TName varchar(100), Sid int(20), RunType int(20), RunTime varchar(100), RunClassName varchar(500), RunParam varchar(2000), DbConn varchar(100), RunCout int(20), AddDate datetime, Ifuse int(20), PRIMARY KEY (Tid));
CREATE TABLE IF NOT EXISTS Sys_Inc_Filter (myInc varchar(400) NOT NULL, fInc varchar(400), ftype int(20), Remark varchar(500), ifqy tinyint(1), PRIMARY KEY (myInc));
CREATE TABLE IF NOT EXISTS SYS_Action_Cache (caction varchar(100) NOT NULL, cname varchar(100), cparam varchar(100), pcparam varchar(100), isLogin tinyint(1), gqm int(20), PRIMARY KEY (caction));
CREATE TABLE IF NOT EXISTS SYS_Valdevel_UnLoginConfig (UClassName varchar(100) NOT NULL, Remark varchar(100), UserId varchar(100), XName varchar(100), AddDate datetime, PRIMARY KEY (UClassName));
CREATE TABLE IF NOT EXISTS SYS_EP_SYSCONFIG (kid int(20) NOT NULL, sid int(20), url varchar(500), sysname varchar(500), initmodel varchar(500), adddate datetime, orgcode int(20), usesys varchar(2000), userole varchar(2000), wxurl varchar(500), notifyurl varchar(500), usercenterurl varchar(500), seokeywords varchar(500), seotitle varchar(500), seodes varchar(500), istest tinyint(1), isclose tinyint(1), closresult varchar(500), ishttps tinyint(1), isqywx tinyint(1), isqytwoclass tinyint(1), hdfktitle varchar(500), hdfkalert varchar(500), wxappid varchar(500), appwxappid varchar(500), appappsecret varchar(1500), yswxappid varchar(500), ysappsecret varchar(1500), PRIMARY KEY (kid));
CREATE TABLE IF NOT EXISTS SYS_PARAM (Id int(20) NOT NULL, OrgCode int(20) NOT NULL, PName varchar(100), PValue varchar(100), POValue varchar(100), PTValue varchar(100), PRIMARY KEY (Id,OrgCode));
CREATE TABLE IF NOT EXISTS SYS_PARAM_SET (Id int(20) NOT NULL, PName varchar(100), usesys varchar(2000), sLevel varchar(100), PValue varchar(100), POValue varchar(100), PTValue varchar(100), editLevel int(20), Remark varchar(100), PRIMARY KEY (Id));
