-- The suite's shared database, in the older layout that Log.cs reads (LogHistory.User,
-- ProductionVersionInfo.User); 007_ModifyDatabaseNS upgrades those two columns to UserID.
CREATE TABLE Productions (ProdID VARCHAR(36) PRIMARY KEY, Name VARCHAR(255), Status INTEGER);
-- Rows of a production version: ID is a child production's ProdID or a document's ID.
CREATE TABLE ProductionVersions (ProdID VARCHAR(36), ProdVersion INTEGER, ID VARCHAR(36), Version INTEGER);
CREATE TABLE ProductionVersionInfo (ProdID VARCHAR(36), ProdVersion INTEGER, Committed SMALLINT, User VARCHAR(36));
CREATE TABLE Documents (ID VARCHAR(36) PRIMARY KEY, Name VARCHAR(255));
CREATE TABLE DocumentVersions (ID VARCHAR(36), Version INTEGER, Name VARCHAR(255));
CREATE TABLE users (SID VARCHAR(36) PRIMARY KEY, FullName VARCHAR(255), Disabled CHAR(1));
CREATE TABLE groups (GID VARCHAR(36) PRIMARY KEY, GroupName VARCHAR(255));
CREATE TABLE AllowedPrivileges (ObjectID VARCHAR(36), UserOrGroupID VARCHAR(36), PrivilegeLevel SMALLINT, HashedObjectContext CHAR(48));
CREATE TABLE DeniedPrivileges (ObjectID VARCHAR(36), UserOrGroupID VARCHAR(36), PrivilegeLevel SMALLINT, HashedObjectContext CHAR(48));
-- ObjectType and ChildType: 1 production, 0 document. TimeCreated is the server's date text,
-- yyyyMMddHHmmss in UTC.
CREATE TABLE LogHistory (LogID INTEGER PRIMARY KEY, Action VARCHAR(50), ObjectType SMALLINT, ObjectID VARCHAR(36), ObjectVersion INTEGER,
  ChildType SMALLINT, ChildID VARCHAR(36), ChildVersion INTEGER, User VARCHAR(36), Computer VARCHAR(50), TimeCreated VARCHAR(14), ErrorCode INTEGER);
CREATE TABLE PromotionLadders (LadderName VARCHAR(50), Step INTEGER, StepName VARCHAR(50));
CREATE TABLE ProductionState (ProdID VARCHAR(36), LadderName VARCHAR(50), Step INTEGER);
