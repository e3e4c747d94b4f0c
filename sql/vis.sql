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
