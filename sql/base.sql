-- Tables of the DbDefault schema that a job reads by SQL before any class creates them.
-- AreaDataAction.findTree reads DictArea (BaseDictArea's table, its columns).
CREATE TABLE IF NOT EXISTS DictArea (CODE varchar(100) NOT NULL, NAME varchar(300), SUPERCODE varchar(100), Remark varchar(500), OrgCode int(20) NOT NULL, PYCODE varchar(300), IFDEFAULT int(20), PRIMARY KEY (CODE, OrgCode));
-- The Operate engine (OpterateFactory) looks operations up by Name; YtSysOperate's [ATable] creates nothing.
CREATE TABLE IF NOT EXISTS YtSysOperate (Id int auto_increment primary key, Name varchar(100), Url varchar(500));
