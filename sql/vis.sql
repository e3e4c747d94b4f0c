-- Tables of the VISDB schema that a job needs and no [OTable(AutoCreate = true)] class creates.
-- Dao.SeqSys: one counter row per sequence code and organisation.
CREATE TABLE IF NOT EXISTS SYS_SEQ (CODE varchar(50) NOT NULL, ORGCODE varchar(50) NOT NULL, nextvalue bigint, getdate datetime, step int, PRIMARY KEY (CODE, ORGCODE));
