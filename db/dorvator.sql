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

DELIMITER ;
