-- Tables and stored procedures that LangResource, PageControls and SystemFunction.SaveCacheTable read.
-- Batches are separated by GO lines.
CREATE TABLE lnlang (lnflag int NOT NULL PRIMARY KEY, lndesc nvarchar(50) NOT NULL)
GO
CREATE TABLE lnresource (lriden int NOT NULL, lrlang int NOT NULL, lrmsge nvarchar(2000) NULL,
    PRIMARY KEY (lriden, lrlang))
GO
CREATE TABLE pagecontrol (url nvarchar(200) NOT NULL, controlId nvarchar(100) NOT NULL,
    property nvarchar(100) NOT NULL, Keys int NOT NULL)
GO
CREATE TABLE sycchd (cdiden int NOT NULL,
    cdfil0 nvarchar(2000) NULL, cdfil1 nvarchar(2000) NULL, cdfil2 nvarchar(2000) NULL,
    cdfil3 nvarchar(2000) NULL, cdfil4 nvarchar(2000) NULL, cdfil5 nvarchar(2000) NULL,
    cdfil6 nvarchar(2000) NULL, cdfil7 nvarchar(2000) NULL, cdfil8 nvarchar(2000) NULL,
    cdfil9 nvarchar(2000) NULL)
GO
CREATE TABLE sycchdid (lastid int NOT NULL)
GO
INSERT INTO sycchdid (lastid) VALUES (0)
GO
CREATE PROCEDURE aspx_LangType AS
SELECT lnflag, lndesc FROM lnlang ORDER BY lnflag
GO
CREATE PROCEDURE aspx_LangCount AS
SELECT COUNT(*) FROM lnlang
GO
CREATE PROCEDURE aspx_LangResource @id int = NULL AS
SELECT lriden, lrlang, lrmsge FROM lnresource WHERE @id IS NULL OR lriden = @id ORDER BY lriden, lrlang
GO
CREATE PROCEDURE aspx_GetPageControl @url nvarchar(200) AS
SELECT controlId, property, Keys FROM pagecontrol WHERE url = @url ORDER BY controlId
GO
CREATE PROCEDURE ASP_getcacheId AS
UPDATE sycchdid SET lastid = lastid + 1
SELECT lastid FROM sycchdid
GO
