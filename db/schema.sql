-- The report's database: menus with their modes and rights, travel-kind codes and the travel plans.
CREATE DATABASE IF NOT EXISTS trlplan CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'trlplan'@'localhost' IDENTIFIED BY 'trlplan';
GRANT ALL ON trlplan.* TO 'trlplan'@'localhost';
USE trlplan;
DROP TABLE IF EXISTS sysMenu, sysMenuMode, sysMenuRight, codTrlKind, trlPlan, trlMember, trlBudgetSet;

CREATE TABLE sysMenu (menuID VARCHAR(20) PRIMARY KEY, menuName VARCHAR(50) NOT NULL);
-- trlKind: 1 abroad, 2 mainland China; rptflag: the export's file name without .xls
CREATE TABLE sysMenuMode (menuID VARCHAR(20) NOT NULL, modeName VARCHAR(20) NOT NULL, modeValue VARCHAR(50) NOT NULL, PRIMARY KEY (menuID, modeName));
CREATE TABLE sysMenuRight (menuID VARCHAR(20) NOT NULL, userNo SMALLINT NOT NULL, mode VARCHAR(10) NOT NULL, PRIMARY KEY (menuID, userNo));
CREATE TABLE codTrlKind (codTrlKindCode VARCHAR(5) PRIMARY KEY, codTrlKindName VARCHAR(50) NOT NULL);

-- A plan: its year (Minguo), kind, work plan, expense item, project and budget; codTrlKindCode
-- holds comma-separated travel-kind codes.
CREATE TABLE trlPlan (plnTrlAppCode INT PRIMARY KEY, acmYear INT NOT NULL, trlKind CHAR(1) NOT NULL,
  plnAliasNo VARCHAR(20), plnPlanName VARCHAR(100), oulOutlayCode VARCHAR(20), oulOutlayName VARCHAR(100),
  codPrjNo VARCHAR(30), bgtMoney INT, codTrlKindCode VARCHAR(50), plnTrlAppName VARCHAR(200),
  appTrlSDate DATE, appTrlEDate DATE, appTrlCountry VARCHAR(100), appTrlCity VARCHAR(100), plnModifyPrjNo VARCHAR(50));
-- A traveller of a plan, with the expense and the report; ctmDelegateFlag 1 marks who reports.
CREATE TABLE trlMember (plnTrlAppCode INT NOT NULL, ctmUnitName VARCHAR(100), ctmUserTitle VARCHAR(50),
  ctmUserName VARCHAR(50), ctmDelegateFlag CHAR(1), acpMoney INT, ptdTrlCause VARCHAR(200), ptdTrlRPTDate DATE,
  ptdTrlRecomItem INT, ptdTrlAdoptionItem INT, ptdTrlNoAdoptionItem INT, ptdTrlDiscussItem INT,
  ptdTrlMemo VARCHAR(500), ptdOverdueCause VARCHAR(200));
-- The further projects that cover what a plan's own budget lacks.
CREATE TABLE trlBudgetSet (plnTrlAppCode INT NOT NULL, codPrjNo VARCHAR(30) NOT NULL);

INSERT INTO sysMenu VALUES ('TRL0101', '出國計畫執行情形報告表'), ('TRL0102', '赴大陸計畫執行情形報告表');
INSERT INTO sysMenuMode VALUES ('TRL0101', 'trlKind', '1'), ('TRL0101', 'rptflag', '出國計畫執行情形報告表'),
  ('TRL0102', 'trlKind', '2'), ('TRL0102', 'rptflag', '赴大陸計畫執行情形報告表');
INSERT INTO sysMenuRight VALUES ('TRL0101', 1, 'R'), ('TRL0102', 1, 'R');
INSERT INTO codTrlKind VALUES ('1', '考察'), ('2', '開會'), ('3', '訓練'), ('4', '研究'), ('5', '其他');
