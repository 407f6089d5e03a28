-- SignIn 本地数据库 2.000 版：代码不创建的表。SignIn 表由 Database.Data.UpdateTo2_001 创建，
-- Finger 表由 UpdateTo2_003 重建。建库：sqlite3 SignIn.mdb < schema.sql
CREATE TABLE DBInfo (VersionID Text, LastFingerDate DateTime);
INSERT INTO DBInfo VALUES ('2.000', '0001-01-01 00:00:00');
CREATE TABLE Finger (ID INTEGER PRIMARY KEY, FingerID Int, FingerCode Text, DateAndTime DateTime);
