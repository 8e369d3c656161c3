-- The plant database DORVATOR: its tables and the procedures the program calls. Re-runnable: it
-- drops and creates everything. Times are stored in UTC.
DROP DATABASE IF EXISTS DORVATOR;
CREATE DATABASE DORVATOR;
USE DORVATOR;

CREATE TABLE Shifts (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ProductionDate DATE NOT NULL,
    ProductionShift INT NOT NULL,
    Shift VARCHAR(20),
    Crew VARCHAR(20),
    `Start` DATETIME NOT NULL,
    `End` DATETIME NOT NULL,
    ShiftEmail BOOL NOT NULL DEFAULT FALSE
);

CREATE TABLE Heats (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ShiftId INT,
    IsExternal BOOL NOT NULL DEFAULT FALSE,
    HeatName VARCHAR(20),
    GradeName VARCHAR(40),
    ProgrammedGrade VARCHAR(40),
    MoldSizeName VARCHAR(40),
    CastDate DATETIME,
    TapTime DATETIME,
    CasterForeman VARCHAR(60),
    Melter VARCHAR(60),
    LabTech VARCHAR(60),
    Sequence VARCHAR(20),
    Ladle VARCHAR(20),
    TTT INT,
    PowerOn INT,
    TapTemp INT,
    TrimTemp INT,
    LadleOpen DATETIME,
    LadleClose DATETIME,
    Duration INT,
    Section VARCHAR(40),
    Length DECIMAL(8,2),
    LastSuperheat INT,
    Billets INT,
    Tons DECIMAL(8,2),
    Scrap DECIMAL(8,2)
);

-- A heat's run on one asset (11 EAF 1, 12 EAF 2, 13 Caster); HeatId is null for an unlinked run.
CREATE TABLE Processes (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    HeatId INT,
    AssetId INT NOT NULL,
    LadleName VARCHAR(20),
    `Start` DATETIME NOT NULL,
    `End` DATETIME NOT NULL
);

CREATE TABLE ProductBatches (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ProcessId INT NOT NULL,
    Length DECIMAL(8,2),
    SectionName VARCHAR(40),
    SectionId INT,
    Pieces INT,
    Weight DECIMAL(10,2),
    `Timestamp` DATETIME,
    ReportedBy VARCHAR(60)
);

CREATE TABLE SubEvents (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    AssetId INT NOT NULL,
    DelayId INT,
    EventCode VARCHAR(10),
    `Start` DATETIME NOT NULL,
    `End` DATETIME NOT NULL,
    Color VARCHAR(20),
    Comments VARCHAR(400),
    DelayCodeName VARCHAR(60)
);

CREATE TABLE Delays (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    AssetId INT NOT NULL,
    `Start` DATETIME NOT NULL,
    `End` DATETIME NOT NULL,
    Category VARCHAR(60),
    Code VARCHAR(60),
    Comments VARCHAR(400)
);

CREATE TABLE MissedChemistries (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    HeatId INT NOT NULL,
    CompatibleGrades VARCHAR(200),
    Sample VARCHAR(20),
    Elements VARCHAR(200)
);

CREATE TABLE Logbook (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ShiftId INT NOT NULL,
    Asset VARCHAR(20),
    Title VARCHAR(200),
    Content TEXT,
    Author VARCHAR(60)
);

CREATE TABLE Settings (
    SettingName VARCHAR(60) PRIMARY KEY,
    Value VARCHAR(200)
);

CREATE TABLE EafSummaries (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ShiftId INT NOT NULL,
    PropertyName VARCHAR(60),
    Eaf1 VARCHAR(20),
    Eaf2 VARCHAR(20),
    Total VARCHAR(20)
);

CREATE TABLE CasSummaries (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ShiftId INT NOT NULL,
    PropertyName VARCHAR(60),
    S1 VARCHAR(20),
    S2 VARCHAR(20),
    S3 VARCHAR(20),
    Total VARCHAR(20)
);

CREATE TABLE QualitySummaries (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ShiftId INT NOT NULL,
    PropertyName VARCHAR(60),
    Value VARCHAR(20)
);

DELIMITER //

-- Parameters share names with columns, so every column below is qualified by its table.
CREATE PROCEDURE GetDeliveryTicket(IN ProcessId INT)
BEGIN
    SELECT h.HeatName, h.GradeName, h.MoldSizeName, h.CastDate, h.TapTime, h.CasterForeman, h.Melter,
           h.LabTech, h.Sequence
    FROM Processes p JOIN Heats h ON h.Id = p.HeatId
    WHERE p.Id = ProcessId;

    SELECT b.Id AS ProductBatchId, b.Length, b.SectionName, b.SectionId, b.Pieces, b.Weight, b.`Timestamp`,
           b.ReportedBy
    FROM ProductBatches b
    WHERE b.ProcessId = ProcessId
    ORDER BY b.Id;
END //

-- Previous and Next are the shifts just before and after the current one by start time, Last the
-- latest shift that has started; with ShiftId null the current shift is that latest one.
CREATE PROCEDURE GetShiftInfo(IN ShiftId INT)
BEGIN
    SELECT c.Id AS CurrentShiftId, c.ProductionDate AS CurrentProductionDate,
           c.ProductionShift AS CurrentProductionShift, c.Shift AS CurrentShift, c.Crew AS CurrentCrew,
           c.`Start` AS CurrentStart, c.`End` AS CurrentEnd,
           p.Id AS PreviousShiftId, p.ProductionDate AS PreviousProductionDate,
           p.ProductionShift AS PreviousProductionShift, p.Shift AS PreviousShift, p.Crew AS PreviousCrew,
           p.`Start` AS PreviousStart, p.`End` AS PreviousEnd,
           n.Id AS NextShiftId, n.ProductionDate AS NextProductionDate,
           n.ProductionShift AS NextProductionShift, n.Shift AS NextShift, n.Crew AS NextCrew,
           n.`Start` AS NextStart, n.`End` AS NextEnd,
           l.Id AS LastShiftId, l.ProductionDate AS LastProductionDate,
           l.ProductionShift AS LastProductionShift, l.Shift AS LastShift, l.Crew AS LastCrew,
           l.`Start` AS LastStart, l.`End` AS LastEnd
    FROM Shifts c
    LEFT JOIN Shifts p ON p.Id = (SELECT x.Id FROM Shifts x WHERE x.`Start` < c.`Start` ORDER BY x.`Start` DESC LIMIT 1)
    LEFT JOIN Shifts n ON n.Id = (SELECT x.Id FROM Shifts x WHERE x.`Start` > c.`Start` ORDER BY x.`Start` LIMIT 1)
    LEFT JOIN Shifts l ON l.Id = (SELECT x.Id FROM Shifts x WHERE x.`Start` <= UTC_TIMESTAMP() ORDER BY x.`Start` DESC LIMIT 1)
    WHERE c.Id = COALESCE(ShiftId, l.Id);
END //

-- ProductionShift is "1" for the day shift and "2" for the night shift. Shifts are plant-wide, so
-- AssetId does not narrow the search.
CREATE PROCEDURE GetShiftInfoByDateAndShift(IN ProductionDate DATE, IN ProductionShift VARCHAR(10), IN AssetId INT)
BEGIN
    DECLARE vShiftId INT;
    SET vShiftId = (SELECT s.Id FROM Shifts s
                    WHERE s.ProductionDate = ProductionDate AND s.ProductionShift = ProductionShift
                    ORDER BY s.Id LIMIT 1);
    IF vShiftId IS NOT NULL THEN
        CALL GetShiftInfo(vShiftId);
    END IF;
END //

-- With AssetId given, heats, processes, sub-events and delays are those of that asset; heats
-- flagged external are left out unless IncludeExternalHeats.
CREATE PROCEDURE GetShiftReportData(IN ShiftId INT, IN AssetId INT, IN IncludeExternalHeats BOOL)
BEGIN
    DECLARE vStart DATETIME;
    DECLARE vEnd DATETIME;
    SET vStart = (SELECT s.`Start` FROM Shifts s WHERE s.Id = ShiftId);
    SET vEnd = (SELECT s.`End` FROM Shifts s WHERE s.Id = ShiftId);

    DROP TEMPORARY TABLE IF EXISTS ShiftHeats;
    CREATE TEMPORARY TABLE ShiftHeats AS
        SELECT h.* FROM Heats h
        WHERE h.ShiftId = ShiftId
          AND (IncludeExternalHeats OR NOT h.IsExternal)
          AND (AssetId IS NULL OR EXISTS (SELECT 1 FROM Processes hp WHERE hp.HeatId = h.Id AND hp.AssetId = AssetId));

    SELECT e.PropertyName, e.Eaf1, e.Eaf2, e.Total FROM EafSummaries e WHERE e.ShiftId = ShiftId ORDER BY e.Id;
    SELECT c.PropertyName, c.S1, c.S2, c.S3, c.Total FROM CasSummaries c WHERE c.ShiftId = ShiftId ORDER BY c.Id;
    SELECT q.PropertyName, q.Value FROM QualitySummaries q WHERE q.ShiftId = ShiftId ORDER BY q.Id;

    SELECT p.AssetId, p.`Start`, p.`End`, h.HeatName, p.LadleName, h.GradeName
    FROM Processes p LEFT JOIN Heats h ON h.Id = p.HeatId
    WHERE p.`Start` < vEnd AND p.`End` > vStart
      AND (AssetId IS NULL OR p.AssetId = AssetId)
      AND (IncludeExternalHeats OR h.IsExternal IS NOT TRUE)
    ORDER BY p.AssetId, p.`Start`;

    SELECT se.AssetId, se.DelayId, se.EventCode, se.`Start`, se.`End`, se.Color, se.Comments, se.DelayCodeName
    FROM SubEvents se
    WHERE se.`Start` < vEnd AND se.`End` > vStart AND (AssetId IS NULL OR se.AssetId = AssetId)
    ORDER BY se.AssetId, se.`Start`;

    SELECT h.HeatName AS Heat, h.GradeName AS Grade, h.ProgrammedGrade, h.Ladle, h.TapTime AS EafTap, h.TTT,
           h.PowerOn, h.TapTemp, h.TrimTemp, h.LadleOpen, h.LadleClose, h.Duration, h.Section, h.Length,
           h.Sequence, h.LastSuperheat, h.Tons, h.Scrap
    FROM ShiftHeats h
    ORDER BY h.TapTime, h.Id;

    SELECT h.GradeName AS Grade, h.Section, COUNT(*) AS Heats, SUM(h.Billets) AS Billets, SUM(h.Tons) AS Tons
    FROM ShiftHeats h
    GROUP BY h.GradeName, h.Section
    ORDER BY h.GradeName, h.Section;

    SELECT h.HeatName AS Heat, h.GradeName AS Grade, m.CompatibleGrades, m.Sample, m.Elements
    FROM MissedChemistries m JOIN Heats h ON h.Id = m.HeatId
    WHERE h.Id IN (SELECT sh.Id FROM ShiftHeats sh)
    ORDER BY h.TapTime, m.Id;

    SELECT d.Asset, d.`Start`, d.`End`, d.Duration, d.Category, d.Code, d.Comments
    FROM (SELECT CASE dl.AssetId WHEN 11 THEN 'EAF 1' WHEN 12 THEN 'EAF 2' WHEN 13 THEN 'Caster' END AS Asset,
                 dl.AssetId, dl.`Start`, dl.`End`, TIMESTAMPDIFF(SECOND, dl.`Start`, dl.`End`) AS Duration,
                 dl.Category, dl.Code, dl.Comments,
                 ROW_NUMBER() OVER (PARTITION BY dl.AssetId ORDER BY TIMESTAMPDIFF(SECOND, dl.`Start`, dl.`End`) DESC, dl.Id) AS Place
          FROM Delays dl
          WHERE dl.`Start` < vEnd AND dl.`End` > vStart AND (AssetId IS NULL OR dl.AssetId = AssetId)) d
    WHERE d.Place <= 5
    ORDER BY d.AssetId, d.Place;

    SELECT l.Asset, l.Title, l.Content, l.Author FROM Logbook l WHERE l.ShiftId = ShiftId ORDER BY l.Id;

    SELECT st.SettingName, st.Value FROM Settings st ORDER BY st.SettingName;

    DROP TEMPORARY TABLE ShiftHeats;
END //

CREATE PROCEDURE GetShiftEmail(IN ShiftId INT)
BEGIN
    SELECT s.ShiftEmail FROM Shifts s WHERE s.Id = ShiftId;
END //

DELIMITER ;
