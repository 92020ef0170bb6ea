-- Schema of the AS3 database, run by the SQL Server stand-in (stubs/SqlServer) on a new database file.
-- Declared types are T-SQL's; SQLite takes them as they are.

CREATE TABLE tblUser (
  idUser INTEGER PRIMARY KEY,
  Username nvarchar(50) NOT NULL,
  Password nvarchar(50),
  eMail nvarchar(100),
  ChangePassword bit NOT NULL DEFAULT 0,
  CreateKeys bit NOT NULL DEFAULT 0,
  DisplayFieldsWASRequest nvarchar(1000),
  GridRowCount int,
  DateFormat nvarchar(20),
  Language nvarchar(10),
  DefaultProject nvarchar(100)
);

CREATE TABLE tblWASActivation (
  idWASActivation INTEGER PRIMARY KEY,
  Projectname nvarchar(100),
  ModuleID nvarchar(50),
  KeyType int,
  EntryKey nvarchar(100),
  IsLocked bit,
  Tries int,
  MaxTries int,
  CheckLicenceDays int,
  ExternalGroup nvarchar(100),
  ExternalId nvarchar(100),
  Notice nvarchar(1000)
);

CREATE TABLE tblWASRequest (
  idWASRequest INTEGER PRIMARY KEY,
  Projectname nvarchar(100),
  LicenceID nvarchar(100),
  Email nvarchar(100),
  TheKey nvarchar(1000),
  LPVersion nvarchar(50),
  Customername nvarchar(200),
  OEMName nvarchar(100),
  RunNo int,
  ModuleID nvarchar(50),
  IPAddress nvarchar(50),
  DTRequest datetime,
  Requestart int,
  RequestResult int,
  FileDate datetime,
  FileVersion int,
  HistResult int
);

CREATE TABLE tblCustomerInfo (
  idCustomerInfo INTEGER PRIMARY KEY,
  Customername nvarchar(200)
);

CREATE TABLE tblCustomerInfoWASActivation (
  idxCustomerInfo int,
  idxWASActivation int
);

CREATE TABLE tblLicValueSet (
  idLicValueSet INTEGER PRIMARY KEY,
  LicenceID nvarchar(100)
);

CREATE TABLE tblLicValueGroup (
  idLicValueGroup INTEGER PRIMARY KEY,
  idxLicValueSet int,
  ModuleID nvarchar(50)
);

CREATE TABLE tblLicValuePart (
  idLicValuePart INTEGER PRIMARY KEY,
  idxLicValueGroup int,
  PartType int,
  Token int,
  Value nvarchar(4000),
  UserType nvarchar(50),
  IsVisible bit,
  IsDeactivated bit,
  LastValidation nvarchar(50),
  ConfigName nvarchar(200),
  IsSystem bit,
  Tag int
);

-- The first login: admin / admin, who must change the password at once.
INSERT INTO tblUser (Username, Password, eMail, ChangePassword, CreateKeys, DisplayFieldsWASRequest, GridRowCount, DateFormat, Language, DefaultProject)
VALUES ('admin', 'D033E22AE348AEB5660FC2140AEC35850C4DA997', '', 1, 1, '', 20, 'DD.MM.YYYY', 'en', '');
