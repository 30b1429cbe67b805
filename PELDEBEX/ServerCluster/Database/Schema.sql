-- The database of the server cluster: every table and column that the project's SQL and [Item]/[Field] classes name.
-- Every stored row carries CVid, CVversion, CVtimestamp and CVisRemoved (ObjectBase).

CREATE TABLE Session (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVsessionId uniqueidentifier, CVuserId uniqueidentifier, CVserverName nvarchar(255), CVserverUrl nvarchar(1024),
    CVloginType nvarchar(50), CVclientType nvarchar(50), CVloginTime datetime, CVclientIP nvarchar(50)
);

CREATE TABLE FaxUser (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVuserId uniqueidentifier, CVbillingCode nvarchar(255), CVcity nvarchar(255), CVcompany nvarchar(255),
    CVcountry nvarchar(255), CVdepartment nvarchar(255), CVemailAddress nvarchar(255), CVfaxNumber nvarchar(255),
    CVfullName nvarchar(255), CVhomePhone nvarchar(255), CVofficeLocation nvarchar(255), CVstate nvarchar(255),
    CVstreet nvarchar(255), CVtitle nvarchar(255), CVTSID nvarchar(255), CVworkPhone nvarchar(255), CVzipCode nvarchar(50)
);

CREATE TABLE Fax (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVjobId nvarchar(255), CVdirection nvarchar(50), CVsubject nvarchar(1024), CVfrom nvarchar(255), CVto nvarchar(255),
    CVpages int, CVtempLoc nvarchar(1024), CVdetailedStatus nvarchar(255), CVcommentId uniqueidentifier,
    CVfaxDate datetime, CVstatus nvarchar(50), CVisComplete bit, CVindexUpdate nvarchar(50),
    CVbinaryFileId uniqueidentifier -- offline sync (023)
);

CREATE TABLE Phone (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVdirection nvarchar(50), CVstartTime datetime, CVendTime datetime, CVduration int, CVlineName nvarchar(255),
    CVdialName nvarchar(255), CVdialNumber nvarchar(50), CVcallerName nvarchar(255), CVcallerNumber nvarchar(50),
    CVcallerAreaCode nvarchar(20), CVcallerLocalNumber nvarchar(50), CVconnectedNumber nvarchar(50),
    CVconnectedAreaCode nvarchar(20), CVconnectedLocalNumber nvarchar(50), CVcallState nvarchar(50),
    CVrecordingId uniqueidentifier, CVcommentId uniqueidentifier, CVindexUpdate nvarchar(50)
);

CREATE TABLE ItemRelation (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVleftType nvarchar(50), CVleftId uniqueidentifier, CVrightType nvarchar(50), CVrightId uniqueidentifier,
    CVdirection nvarchar(50)
);

CREATE TABLE ItemNew (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVuserId uniqueidentifier, CVitemType nvarchar(50), CVitemId uniqueidentifier, CVdirection nvarchar(50),
    CVisKnown bit, CVisRead bit
);

-- Search index (015): the records it indexes, the files it reads their text from, and who may see them.
CREATE TABLE Depot (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVprimaryPath nvarchar(1024)
);

CREATE TABLE BinaryFile (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVobjectPath nvarchar(1024), CVdepotId uniqueidentifier,
    CVtype nvarchar(50) -- offline sync (023)
);

CREATE TABLE Email (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVsubject nvarchar(1024), CVfrom nvarchar(255), CVfromName nvarchar(255), CVto ntext, CVtoName ntext, CVsentOn datetime,
    CVimportance nvarchar(50), CVsize int, CVhasAttachment bit, CVbinaryFileId uniqueidentifier, CVcommentId uniqueidentifier,
    CVindexUpdate nvarchar(50),
    CVpreviewFileId uniqueidentifier, -- offline sync (023)
    CVmessageId nvarchar(1024)
);

CREATE TABLE BulkEmailSent (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVbulkEmailLabel nvarchar(255), CVbulkEmailEntityType nvarchar(50), CVbulkEmailEntityId uniqueidentifier,
    CVentityType nvarchar(50), CVentityId uniqueidentifier, CVemailId uniqueidentifier, CVisSendOut bit, CVisRead bit,
    CVisReply bit, CVindexUpdate nvarchar(50)
);

CREATE TABLE Note (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVsubject nvarchar(1024), CVcreatedOn datetime, CVmodifiedOn datetime, CVownerId uniqueidentifier,
    CVbinaryFileId uniqueidentifier, CVcommentId uniqueidentifier, CVindexUpdate nvarchar(50)
);

CREATE TABLE Calendar (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVcalendarType nvarchar(50), CVsubject nvarchar(1024), CVlocation nvarchar(255), CVstartTime datetime, CVendTime datetime,
    CVcreatedOn datetime, CVmodifiedOn datetime, CVorganizer nvarchar(255), CVmeetingStatus nvarchar(50),
    CVownerId uniqueidentifier, CVbinaryFileId uniqueidentifier, CVcommentId uniqueidentifier, CVindexUpdate nvarchar(50),
    CVbodyBinaryFileId uniqueidentifier -- offline sync (023)
);

CREATE TABLE Participant (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVcalendarId uniqueidentifier, CVemail nvarchar(255), CVname nvarchar(255), CVstatus nvarchar(50)
);

CREATE TABLE Recording (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVtype nvarchar(50), CVname nvarchar(255), CVstartTime datetime, CVendTime datetime, CVduration int,
    CVcommentId uniqueidentifier, CVindexUpdate nvarchar(50), CVsize int,
    CVbinaryFileId uniqueidentifier, CVinBinaryFileId uniqueidentifier, CVoutBinaryFileId uniqueidentifier -- offline sync (023)
);

-- Audio/visual (028): the last recording and voicemail ids fetched from the phone system.
CREATE TABLE GPIIClientLog (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVlastRecId nvarchar(50), CVlastVmId nvarchar(50)
);

CREATE TABLE Scan (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVscanFileType nvarchar(50), CVfileName nvarchar(1024), CVfileSize int, CVtransferTime datetime,
    CVcommentId uniqueidentifier, CVindexUpdate nvarchar(50),
    CVbinaryFileId uniqueidentifier -- offline sync (023)
);

CREATE TABLE Document (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVname nvarchar(1024), CVversionLabel nvarchar(50), CVsize int, CVcreatedOn datetime, CVmodifiedOn datetime,
    CVcheckInUserId uniqueidentifier, CVcommentId uniqueidentifier, CVindexUpdate nvarchar(50)
);

CREATE TABLE [Version] (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVdocumentId uniqueidentifier, CVcheckInUserId uniqueidentifier, CVcheckInTime datetime,
    CVbinaryFileId uniqueidentifier -- offline sync (023)
);

CREATE TABLE Task (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVsubject nvarchar(1024), CVdescription ntext, CVstartDate datetime, CVendDate datetime, CVpercentComplete int,
    CVownerId uniqueidentifier, CVstatusId uniqueidentifier, CVpriorityId uniqueidentifier, CVtypeId uniqueidentifier,
    CVindexUpdate nvarchar(50)
);

CREATE TABLE TaskProperty (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVname nvarchar(255)
);

CREATE TABLE Opportunity (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVname nvarchar(255), CVstageId uniqueidentifier, CVexpiryDate datetime, CVprobability int, CVsaleAmount float,
    CVcurrencyId uniqueidentifier, CVcampaignId uniqueidentifier, CVcomment ntext, CVclassification nvarchar(50),
    CVtypeId uniqueidentifier, CVinvoice nvarchar(255), CVownerId uniqueidentifier, CVindexUpdate nvarchar(50)
);

CREATE TABLE Contact (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVownerId uniqueidentifier, CVindexUpdate nvarchar(50), CVuserId uniqueidentifier, CVfirstName nvarchar(255),
    CVmiddleName nvarchar(255), CVlastName nvarchar(255), CVjobTitle nvarchar(255), CVhomepage nvarchar(1024),
    CVcomment ntext, CVdateAdded datetime, CVlastModifiedDate datetime
);

CREATE TABLE Company (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVownerId uniqueidentifier, CVindexUpdate nvarchar(50), CVcompanyName nvarchar(255), CVhomepage nvarchar(1024),
    CVcomment ntext, CVcreatedOn datetime, CVmodifiedOn datetime, CVisDisabled bit
);

CREATE TABLE Project (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVownerId uniqueidentifier, CVindexUpdate nvarchar(50), CVname nvarchar(255), CVticketId nvarchar(50),
    CVcategoryId uniqueidentifier, CVpriority uniqueidentifier, CVstatus uniqueidentifier, CVpercentComplete int,
    CVstartDate datetime, CVdueDate datetime, CVcomment ntext, CVcreatedOn datetime, CVmodifiedOn datetime
);

CREATE TABLE Category (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVownerId uniqueidentifier, CVindexUpdate nvarchar(50), CVname nvarchar(255), CVpath nvarchar(1024),
    CVcomment ntext, CVcreatedOn datetime, CVmodifiedOn datetime
);

CREATE TABLE Users (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVfirstName nvarchar(255), CVlastName nvarchar(255)
);

CREATE TABLE EntityRelation (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVleftType nvarchar(50), CVleftId uniqueidentifier, CVrightType nvarchar(50), CVrightId uniqueidentifier,
    CVrelationType nvarchar(50),
    CVtype nvarchar(50) -- offline sync (023)
);

CREATE TABLE PostAddress (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVentityId uniqueidentifier, CVstreet nvarchar(255), CVcity nvarchar(255), CVprovince nvarchar(255),
    CVpostalCode nvarchar(50), CVcountry nvarchar(255), CVadditional nvarchar(255), CVlabel nvarchar(255), CVisDefault bit
);

CREATE TABLE PhoneNumber (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVentityId uniqueidentifier, CVcountryCode nvarchar(20), CVareaCode nvarchar(20), CVnumber nvarchar(50),
    CVextension nvarchar(20), CVfullNumber nvarchar(255), CVlabel nvarchar(255), CVisDefault bit
);

CREATE TABLE EmailAddress (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVentityId uniqueidentifier, CVaddress nvarchar(255), CVisDefault bit, CVlabel nvarchar(255)
);

CREATE TABLE IMAccount (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVentityId uniqueidentifier, CVicq nvarchar(255), CVmsn nvarchar(255), CVyahoo nvarchar(255), CVskype nvarchar(255),
    CVfacebook nvarchar(255), CVtwitter nvarchar(255), CVlinkedIn nvarchar(255), CVgooglePlus nvarchar(255)
);

-- Custom fields: one row per entity (same CVid), one column per field that the *Meta table defines.
CREATE TABLE ContactExtension (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit);
CREATE TABLE CompanyExtension (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit);
CREATE TABLE ProjectExtension (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit);

CREATE TABLE ContactMeta (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVname nvarchar(255), CVdataType nvarchar(50), CVdescription nvarchar(255), CVdataValues ntext, CVcolumnLength int
);

CREATE TABLE CompanyMeta (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVname nvarchar(255), CVdataType nvarchar(50), CVdescription nvarchar(255), CVdataValues ntext, CVcolumnLength int
);

CREATE TABLE ProjectMeta (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVname nvarchar(255), CVdataType nvarchar(50), CVdescription nvarchar(255), CVdataValues ntext, CVcolumnLength int
);

-- Offline sync (023): the tables that its per-user header queries read.
-- SharedEntity: users that an entity is shared to (also the search index, callers and relations).
CREATE TABLE SharedEntity (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVentityType nvarchar(50), CVentityId uniqueidentifier, CVuserId uniqueidentifier
);

CREATE TABLE PropertyRelation (
    CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit,
    CVleftType nvarchar(50), CVleftId uniqueidentifier, CVrightType nvarchar(50), CVrightId uniqueidentifier
);

CREATE TABLE BusinessCard (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVbinaryFileId uniqueidentifier,
    CVentityId uniqueidentifier, CVpicture varbinary(max)); -- the entity and picture: detail windows (001)
CREATE TABLE Photo (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVbinaryFileId uniqueidentifier,
    CVentityId uniqueidentifier, CVpicture varbinary(max)); -- the entity and picture: detail windows (001)
CREATE TABLE MSWordTemplate (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVbinaryFileId uniqueidentifier);
CREATE TABLE DocumentTemplate (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVbinaryFileId uniqueidentifier);
CREATE TABLE UserSignature (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVuserId uniqueidentifier, CVbinaryFileId uniqueidentifier);
CREATE TABLE TaskAttachment (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVtaskId uniqueidentifier, CVbinaryFileId uniqueidentifier);
CREATE TABLE EmailAttachment (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVemailId uniqueidentifier, CVbinaryFileId uniqueidentifier);
CREATE TABLE DocumentVersion (CVid uniqueidentifier NOT NULL PRIMARY KEY, CVversion int, CVtimestamp datetime, CVisRemoved bit, CVdocumentId uniqueidentifier, CVversionId uniqueidentifier);
