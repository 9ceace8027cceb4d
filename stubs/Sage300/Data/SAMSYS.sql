-- Stand-in for a Sage 300 system database, SAMSYS (written from this project's callers): the companies (view AS0020).
-- DATABASE is "server.database" as the callers split it; the server is the SQL Server stand-in. DRIVERID 2 = SQL Server.
CREATE TABLE ASORG (ORGID CHAR(6) NOT NULL PRIMARY KEY, ORGNAME VARCHAR(60), ORGKIND SMALLINT, SYSORGID CHAR(6), DATABASE VARCHAR(64), DRIVERID SMALLINT);
INSERT INTO ASORG VALUES ('SAMSYS', 'Sample system database', 2, 'SAMSYS', 'localhost,14330.SAMSYS', 2);
INSERT INTO ASORG VALUES ('SAMLTD', 'Sample company', 1, 'SAMSYS', 'localhost,14330.SAMLTD', 2);
