/*
 * Supplies SQL Server batch texts that give, for one user and one sync point, the id, version,
 * timestamp and removal flag of the rows that user may see in a given table. Most batches first
 * fill local temp tables with id sets through SELECT INTO: the user's projects, contacts,
 * companies and categories, item sets reached from them through ItemRelation, and #NewShared sets
 * limited to shares or links stamped after @timestamp. The closing SELECT joins rows changed after
 * @timestamp inside the full sets with every row reached from the newly shared sets, and the temp
 * tables are then dropped. The caller binds @userId and @timestamp.
 */
using System;

namespace PELDEBEX.ServerCluster.Sync.Offline
{
    /// <summary>
    /// All members are strings. The public fields are built once, when the type is first used, by
    /// inserting the private fragments into a batch through string.Format, so each field holds a
    /// complete batch ready to run. string.Format treats braces as placeholders, so any brace added
    /// to the SQL of a formatted batch must be doubled. Every {n} needs a matching argument, or
    /// type initialization fails with an exception. Fragments are inserted in placeholder order,
    /// and that is also the order in which SQL Server runs their SELECT INTO statements.
    /// </summary>
    public static class Queries
    {
        #region Template

        const string m_loadAllByUserIdTemplate = @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM {0} WHERE CVuserId=@userId AND CVtimestamp>=@timestamp";

        #endregion

        #region LoadAllByUserId

        #region LoadAllBinaryFileByUserId

        #region Template

        /// <summary>
        /// Builds #Project, the full project set: projects the user owns plus projects shared with
        /// the user through SharedEntity, with no timestamp test. UNION drops the duplicate when a
        /// project is both owned and shared. SQL Server requires a derived table to carry a name,
        /// hence the ProjectTemp alias, and the single column takes its name CVid from the first
        /// SELECT. #Contact, #Company and their NewShared forms read this table, so every Format
        /// call inserts this fragment before them.
        /// </summary>
        const string m_projectTemp = @"SELECT * INTO #Project FROM
            (
                SELECT CVid
                FROM Project
                WHERE CVownerId=@userId
                UNION
                SELECT CVid
                FROM Project
                WHERE CVid IN
                (
                    SELECT CVentityId FROM SharedEntity
                    WHERE CVUserID=@userId AND CVEntityType='Project'
                )
            ) ProjectTemp
            ";
        const string m_newSharedProjectTemp = @"SELECT * INTO #NewSharedProject FROM
            (
                SELECT CVentityId CVid FROM SharedEntity
                WHERE CVUserID=@userId AND CVEntityType='Project' AND CVtimestamp > @timestamp
            ) NewSharedProjectTemp
            ";

        /// <summary>
        /// Builds #Contact, the full contact set: contacts the user owns, contacts shared with the
        /// user, and contacts tied as Member to a project in #Project through EntityRelation, with
        /// the project on the left and the contact on the right. The INNER JOIN to Contact keeps
        /// only relation rows whose right id exists as a contact. Because it reads #Project, this
        /// fragment must run after m_projectTemp, and the Format calls keep that order. No
        /// timestamp is tested.
        /// </summary>
        const string m_contactTemp = @"SELECT * INTO #Contact FROM
            (
                SELECT CVid FROM Contact
                WHERE CVownerId = @userId
                UNION
                SELECT CVid FROM Contact
                WHERE CVid IN
                (
                    SELECT CVentityId FROM SharedEntity 
                    WHERE CVentityType='Contact' AND CVuserId=@userId
                )
                UNION
                SELECT C.CVid FROM Project P
                LEFT JOIN EntityRelation ER
                ON P.CVid = ER.CVleftId AND CVleftType='Project' AND ER.CVtype='Member'
                INNER JOIN Contact C
                ON C.CVid = ER.CVrightId AND CVrightType='Contact' 
                WHERE P.CVid IN
                (
                    SELECT CVid FROM #Project
                )
                UNION
                SELECT CVleftId FROM EntityRelation WHERE CVtype='Link' AND CVleftType='Contact'
            ) ContactTemp
            ";
        const string m_newSharedContactTemp = @"SELECT * INTO #NewSharedContact FROM
            (
                SELECT CVid FROM Contact
                WHERE CVid IN
                (
                    SELECT CVentityId FROM SharedEntity
                    WHERE CVentityType='Contact' AND CVuserId=@userId AND CVtimestamp > @timestamp
                )
                UNION
                SELECT C.CVid FROM Project P
                LEFT JOIN EntityRelation ER
                ON P.CVid = ER.CVleftId AND CVleftType='Project' AND ER.CVtype='Member'
                INNER JOIN Contact C
                ON C.CVid = ER.CVrightId AND CVrightType='Contact' 
                WHERE ER.CVtimestamp > @timestamp AND P.CVid IN
                (
                    SELECT CVid FROM #Project
                )
            ) NewSharedContactTemp
            ";

        /// <summary>
        /// Builds #Company the same way #Contact is built: owned companies, companies shared with
        /// the user, and companies tied as Member to a project in #Project. The INNER JOIN keeps
        /// only relation rows whose right id exists in Company. It reads #Project and so must run
        /// after m_projectTemp; no timestamp is tested.
        /// </summary>
        const string m_companyTemp = @"SELECT * INTO #Company FROM
            (
                SELECT CVid FROM Company
                WHERE CVownerId = @userId
                UNION
                SELECT CVid FROM Company
                WHERE CVid IN
                (
                    SELECT CVentityId FROM SharedEntity
                    WHERE CVentityType='Company' AND CVuserId=@userId
                )
                UNION
                SELECT C.CVid FROM Project P
                LEFT JOIN EntityRelation ER
                ON P.CVid = ER.CVleftId AND CVleftType='Project' AND ER.CVtype='Member'
                INNER JOIN Company C
                ON C.CVid = ER.CVrightId AND CVrightType='Company' 
                WHERE P.CVid IN
                (
                    SELECT CVid FROM #Project
                )
                UNION
                SELECT CVleftId FROM EntityRelation WHERE CVtype='Link' AND CVleftType='Company'
            ) CompanyTemp
            ";
        const string m_newSharedCompanyTemp = @"SELECT * INTO #NewSharedCompany FROM
            (
                SELECT CVid FROM Company
                WHERE CVid IN
                (
                    SELECT CVentityId FROM SharedEntity
                    WHERE CVtimestamp > @timestamp AND CVentityType='Company' AND CVuserId=@userId
                )
                UNION
                SELECT C.CVid FROM Project P
                LEFT JOIN EntityRelation ER
                ON P.CVid = ER.CVleftId AND CVleftType='Project' AND ER.CVtype='Member'
                INNER JOIN Company C
                ON C.CVid = ER.CVrightId AND CVrightType='Company' 
                WHERE ER.CVtimestamp > @timestamp AND P.CVid IN
                (
                    SELECT CVid FROM #Project
                )
            ) NewSharedCompanyTemp
            ";

        /// <summary>
        /// Builds #Category from owned categories and categories shared with the user. The comma
        /// join, with its WHERE on SE.CVentityId=C.CVid, acts as an inner join, so a share whose
        /// category row is missing adds nothing. It reads no other temp table and can run at any
        /// point before the item fragments that use it.
        /// </summary>
        const string m_categoryTemp = @"SELECT * INTO #Category FROM
            (
                SELECT CVid FROM Category
                WHERE CVownerId=@userId
                UNION
                SELECT C.CVid FROM Category C, SharedEntity SE
                WHERE SE.CVuserID=@userId AND SE.CVentityType='Category' AND
                SE.CVentityId=C.CVid
            ) CategoryTemp
            ";
        const string m_newSharedCategoryTemp = @"SELECT * INTO #NewSharedCategory FROM
            (
                SELECT C.CVid FROM Category C, SharedEntity SE
                WHERE SE.CVuserID=@userId AND SE.CVentityType='Category' AND
                SE.CVentityId=C.CVid AND SE.CVtimestamp > @timestamp
            ) NewSharedCategoryTemp
            ";

        /// <summary>
        /// Builds #Note from the user's ItemNew rows of type Note plus every Note linked through
        /// ItemRelation from a contact, company, category or project in the full sets. The first
        /// SELECT names the temp column CVitemId; later branches' CVrightId values fall under that
        /// name, and readers query it as CVitemId. It reads #Contact, #Company, #Category and
        /// #Project, so all four fragments must run first.
        /// </summary>
        const string m_noteTemp = @"SELECT * INTO #Note FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Note'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #Category
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) NoteTemp
            ";
        /// <summary>
        /// Builds #NewSharedNote from notes linked through ItemRelation to a newly shared contact,
        /// company, category or project, with no timestamp test on the note or the link. There is
        /// no ItemNew branch here, so CVrightId is renamed CVitemId to give the same column name as
        /// #Note. All four NewShared entity tables must exist already.
        /// </summary>
        const string m_newSharedNoteTemp = @"SELECT * INTO #NewSharedNote FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCategory
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Note' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedNoteTemp
            ";

        /// <summary>
        /// Builds #Fax from the user's ItemNew faxes plus faxes linked from the full contact,
        /// company and project sets. Unlike #Note it has no category branch, so a fax linked only
        /// to a category does not enter. The column name CVitemId comes from the ItemNew branch,
        /// and the fragment needs #Contact, #Company and #Project.
        /// </summary>
        const string m_faxTemp = @"SELECT * INTO #Fax FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Fax'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Fax' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Fax' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Fax' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) FaxTemp
            ";
        /// <summary>
        /// Builds #NewSharedFax. Its first branch reads the user's ItemNew faxes with no timestamp
        /// condition and fixes the column name CVitemId. The remaining branches add faxes linked
        /// through ItemRelation to the newly shared contact, company and project sets, so those
        /// three tables must exist first.
        /// </summary>
        const string m_newSharedFaxTemp = @"SELECT * INTO #NewSharedFax FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Fax'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Fax' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Fax' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Fax' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedFaxTemp
            ";

        /// <summary>
        /// Builds #Email from the user's ItemNew emails plus emails linked from the full contact,
        /// company and project sets, with the column CVitemId. The Email, EmailAttachment and
        /// binary-file batches read it, and it requires #Contact, #Company and #Project to exist.
        /// </summary>
        const string m_emailTemp = @"SELECT * INTO #Email FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Email'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Email' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Email' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Email' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) EmailTemp
            ";
        /// <summary>
        /// Builds #NewSharedEmail from emails linked to the newly shared contact, company and
        /// project sets. CVrightId is renamed CVitemId so readers can use one column name for both
        /// #Email and this table. No timestamp is tested on the link.
        /// </summary>
        const string m_newSharedEmailTemp = @"SELECT * INTO #NewSharedEmail FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Email' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Email' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Email' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedEmailTemp
            ";

        /// <summary>
        /// Builds #Document from documents linked through ItemRelation to the full contact,
        /// company, category and project sets. Documents have no ItemNew branch, so CVrightId is
        /// renamed CVitemId here to match the column name readers use. It needs all four full
        /// entity tables, #Category included.
        /// </summary>
        const string m_documentTemp = @"SELECT * INTO #Document FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT  CVrightId  FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #Category
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) DocumentTemp
            ";
        /// <summary>
        /// Builds #NewSharedDocument from documents linked to any of the four newly shared entity
        /// sets, again renaming CVrightId to CVitemId. The Document, Version, DocumentVersion and
        /// DocumentFolder batches union it with #Document.
        /// </summary>
        const string m_newSharedDocumentTemp = @"SELECT * INTO #NewSharedDocument FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT  CVrightId  FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCategory
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Document' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedDocumentTemp
            ";


        /// <summary>
        /// Builds #Folder from folders linked through ItemRelation to the full contact, company,
        /// category and project sets, with the column CVitemId. Only the folder and document-folder
        /// batches create it, and it needs the four full entity tables.
        /// </summary>
        const string m_folderTemp = @"SELECT * INTO #Folder FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT  CVrightId  FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #Category
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) FolderTemp
            ";
        /// <summary>
        /// Builds #NewSharedFolder from folders linked to the newly shared entity sets. In the
        /// document-folder batch it is paired with #Document, so a folder shared after the sync
        /// point brings down its links to documents the user already sees.
        /// </summary>
        const string m_newSharedFolderTemp = @"SELECT * INTO #NewSharedFolder FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT  CVrightId  FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCategory
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Folder' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedFolderTemp
            ";

        /// <summary>
        /// Builds #Recording from the user's ItemNew recordings plus recordings linked from all
        /// four full entity sets, category included. The column CVitemId takes its name from the
        /// first branch. It needs #Contact, #Company, #Category and #Project.
        /// </summary>
        const string m_recordingTemp = @"SELECT * INTO #Recording FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Recording'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT  CVrightId  FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #Category
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) RecordingTemp
            ";
        /// <summary>
        /// Builds #NewSharedRecording from recordings linked to any newly shared contact, company,
        /// category or project. CVrightId is renamed CVitemId because there is no ItemNew branch to
        /// name the column.
        /// </summary>
        const string m_newSharedRecordingTemp = @"SELECT * INTO #NewSharedRecording FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT  CVrightId  FROM ItemRelation
                WHERE CVleftType='Category' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCategory
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Recording' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedRecordingTemp
            ";

        /// <summary>
        /// Builds #Calendar from the user's ItemNew calendar items plus those linked from the full
        /// contact, company and project sets; categories are not followed. The Calendar, Reminder
        /// and Recurrence batches and the binary-file batch read it.
        /// </summary>
        const string m_calendarTemp = @"SELECT * INTO #Calendar FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Calendar'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Calendar' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Calendar' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )   
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Calendar' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) CalendarTemp
            ";
        /// <summary>
        /// Builds #NewSharedCalendar from calendar items linked to the newly shared contact,
        /// company and project sets. It renames CVrightId to CVitemId so it can be read the same
        /// way as #Calendar.
        /// </summary>
        const string m_newSharedCalendarTemp = @"SELECT * INTO #NewSharedCalendar FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Calendar' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Calendar' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Calendar' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedCalendarTemp
            ";

        /// <summary>
        /// Builds #Task from the user's ItemNew tasks plus tasks linked from the full contact,
        /// company and project sets. The Task, TaskAssignee, TaskAttachment and TaskHistory batches
        /// and the binary-file batch filter by it through CVtaskId or CVid.
        /// </summary>
        const string m_taskTemp = @"SELECT * INTO #Task FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Task'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Task' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Task' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Task' AND CVleftId IN
                (
                    SELECT CVid FROM #Project
                )
            ) TaskTemp
            ";
        /// <summary>
        /// Builds #NewSharedTask from tasks linked to the newly shared contact, company and project
        /// sets, with no timestamp on the link. CVrightId is renamed CVitemId.
        /// </summary>
        const string m_newSharedTaskTemp = @"SELECT * INTO #NewSharedTask FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Task' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Task' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Project' AND CVrightType='Task' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedProject
                )
            ) NewSharedTaskTemp
            ";

        /// <summary>
        /// Builds #Phone from the user's ItemNew phone items plus phone items linked from the full
        /// contact and company sets only. Projects and categories are not followed here, yet the
        /// Phone batch still creates #Project first because #Contact and #Company read it.
        /// </summary>
        const string m_phoneTemp = @"SELECT * INTO #Phone FROM
            (
                SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Phone'
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Phone' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Phone' AND CVleftId IN
                (
                    SELECT CVid FROM #Company
                )
            ) PhoneTemp
            ";
        /// <summary>
        /// Builds #NewSharedPhone from phone items linked to the newly shared contacts and
        /// companies, with CVrightId renamed CVitemId.
        /// </summary>
        const string m_newSharedPhoneTemp = @"SELECT * INTO #NewSharedPhone FROM
            (
                SELECT CVrightId CVitemId FROM ItemRelation
                WHERE CVleftType='Contact' AND CVrightType='Phone' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVrightId FROM ItemRelation
                WHERE CVleftType='Company' AND CVrightType='Phone' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedCompany
                )
            ) NewSharedPhoneTemp
            ";

        public static string LoadAllBinaryFileByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}{18}{19}{20}{21}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BinaryFile
            WHERE CVid IN
            (
                SELECT B.CVbinaryFileId FROM BusinessCard B
                LEFT JOIN PropertyRelation PR
                ON B.CVid = PR.CVrightId AND PR.CVrightType='BusinessCard'
                WHERE B.CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
                (
                    SELECT * FROM #Contact
                )
                UNION
                SELECT B.CVbinaryFileId FROM BusinessCard B
                LEFT JOIN PropertyRelation PR
                ON B.CVid = PR.CVrightId AND PR.CVrightType='BusinessCard'
                WHERE CVleftType='Contact' AND CVleftId IN
                (
                    SELECT * FROM #NewSharedContact
                )
                UNION
                SELECT CVbinaryFileId FROM TaskAttachment
                WHERE CVtimestamp > @timestamp AND CVtaskId IN
                (
                    SELECT CVitemId FROM #Task
                )
                UNION
                SELECT CVbinaryFileId FROM TaskAttachment
                WHERE CVtaskId IN
                (
                    SELECT CVitemId FROM #NewSharedTask
                )
                UNION
                SELECT CVbinaryFileId FROM UserSignature WHERE CVuserId=@userId AND CVtimestamp>=@timestamp
                UNION
                SELECT CVbinaryFileId FROM Photo P
                LEFT JOIN PropertyRelation PR
                ON P.CVid = PR.CVrightId AND PR.CVrightType='Photo'
                WHERE P.CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
                (
                    SELECT CVid FROM #Contact
                )
                UNION
                SELECT CVbinaryFileId FROM Photo P
                LEFT JOIN PropertyRelation PR
                ON P.CVid = PR.CVrightId AND PR.CVrightType='Photo'
                WHERE CVleftType='Contact' AND CVleftId IN
                (
                    SELECT CVid FROM #NewSharedContact
                )
                UNION
                SELECT CVbinaryFileId FROM Note
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Note
                )
                UNION
                SELECT CVcommentId FROM Note
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId From #Note
                )
                UNION
                SELECT CVbinaryFileId FROM Note
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedNote
                )
                UNION
                SELECT CVcommentId FROM Note
                WHERE CVid IN
                (
                    SELECT CVitemId From #NewSharedNote
                )
                UNION
                SELECT CVbinaryFileId FROM MSWordTemplate WHERE CVtimestamp>=@timestamp
                UNION
                SELECT CVbinaryFileId FROM Fax
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Fax
                )
                UNION
                SELECT CVcommentId FROM Fax
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Fax
                )
                UNION
                SELECT CVbinaryFileId FROM Fax
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedFax
                )
                UNION
                SELECT CVcommentId FROM Fax
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedFax
                )
                UNION
                SELECT CVbinaryFileId FROM Email
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Email
                )
                UNION
                SELECT CVcommentId FROM Email
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Email
                )
                UNION
                SELECT distinct CVpreviewFileId FROM Email
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Email
                )
                UNION
                SELECT CVbinaryFileId FROM Email
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedEmail
                )
                UNION
                SELECT CVcommentId FROM Email
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedEmail
                )
                UNION
                SELECT distinct CVpreviewFileId FROM Email
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedEmail
                )
                UNION
                SELECT CVbinaryFileId FROM EmailAttachment
                WHERE CVtimestamp > @timestamp AND CVemailId IN
                (
                    SELECT CVitemId FROM #Email
                )
                UNION
                SELECT CVbinaryFileId FROM EmailAttachment
                WHERE CVemailId IN
                (
                    SELECT CVitemId FROM #NewSharedEmail
                )
                UNION
                SELECT CVbinaryFileId FROM  Version V
                LEFT JOIN DocumentVersion DV
                ON DV.CVversionId = V.CVid
                LEFT JOIN Document D
                ON D.CVid = DV.CVdocumentId
                WHERE D.CVtimestamp > @timestamp AND D.CVid IN
                (
                    SELECT CVitemId FROM #Document
                )
                UNION
                SELECT CVcommentId FROM  Version V
                LEFT JOIN DocumentVersion DV
                ON DV.CVversionId = V.CVid
                LEFT JOIN Document D
                ON D.CVid = DV.CVdocumentId
                WHERE D.CVtimestamp > @timestamp AND D.CVid IN
                (
                    SELECT CVitemId FROM #Document
                )
                UNION
                SELECT CVbinaryFileId FROM  Version V
                LEFT JOIN DocumentVersion DV
                ON DV.CVversionId = V.CVid
                LEFT JOIN Document D
                ON D.CVid = DV.CVdocumentId
                WHERE D.CVid IN
                (
                    SELECT CVitemId FROM #NewSharedDocument
                )
                UNION
                SELECT CVcommentId FROM  Version V
                LEFT JOIN DocumentVersion DV
                ON DV.CVversionId = V.CVid
                LEFT JOIN Document D
                ON D.CVid = DV.CVdocumentId
                WHERE D.CVid IN
                (
                    SELECT CVitemId FROM #NewSharedDocument
                )
                UNION
                SELECT CVbinaryFileId FROM Scan
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Scan'
                )
                UNION
                SELECT CVcommentId FROM Scan
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Scan'
                )
                UNION
                SELECT CVbinaryFileId FROM Recording
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Recording
                )
                UNION
                SELECT CVcommentId FROM Recording
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Recording
                )
                UNION
                SELECT CVinBinaryFileId FROM Recording
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Recording
                )
                UNION
                SELECT CVoutBinaryFileId FROM Recording
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Recording
                )
                UNION
                SELECT CVbinaryFileId FROM Recording
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedRecording
                )
                UNION
                SELECT CVcommentId FROM Recording
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedRecording
                )
                UNION
                SELECT CVinBinaryFileId FROM Recording
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedRecording
                )
                UNION
                SELECT CVoutBinaryFileId FROM Recording
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedRecording
                )
                UNION
                SELECT CVbinaryFileId FROM DocumentTemplate WHERE CVtimestamp>=@timestamp
                UNION
                SELECT CVbodyBinaryFileId FROM Calendar
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Calendar
                )
                UNION
                SELECT CVcommentId FROM Calendar
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM #Calendar
                )
                UNION
                SELECT CVbodyBinaryFileId FROM Calendar
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewsharedCalendar
                )
                UNION
                SELECT CVcommentId FROM Calendar
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewsharedCalendar
                )
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BinaryFile
            WHERE CVisRemoved=1 AND CVtype='Note' AND CVtimestamp > @timestamp
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BinaryFile
            WHERE CVisRemoved=1 AND CVtype='Calendar' AND CVtimestamp > @timestamp
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BinaryFile
            WHERE CVisRemoved=1 AND CVtype='Comment' AND CVtimestamp > @timestamp

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Note
            DROP TABLE #Fax
            DROP TABLE #Email
            DROP TABLE #Document
            DROP TABLE #Recording
            DROP TABLE #Calendar
            DROP TABLE #Task
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedNote
            DROP TABLE #NewSharedFax
            DROP TABLE #NewSharedEmail
            DROP TABLE #NewSharedDocument
            DROP TABLE #NewSharedRecording
            DROP TABLE #NewSharedCalendar
            DROP TABLE #NewSharedTask",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_categoryTemp,
            m_noteTemp,
            m_faxTemp,
            m_emailTemp,
            m_documentTemp,
            m_recordingTemp,
            m_calendarTemp,
            m_taskTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedCategoryTemp,
            m_newSharedNoteTemp,
            m_newSharedFaxTemp,
            m_newSharedEmailTemp,
            m_newSharedDocumentTemp,
            m_newSharedRecordingTemp,
            m_newSharedCalendarTemp,
            m_newSharedTaskTemp);


        #endregion

        #region LoadAllAccountByUserId

        public static string LoadAllAccountByUserId = string.Format(m_loadAllByUserIdTemplate, "Account");

        #endregion

        #region LoadAllBulkEmailByUserId

        public static string LoadAllBulkEmailByUserId = string.Format(
            @"{0}{1}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BulkEmail
            WHERE CVtimestamp > @timestamp AND CVentityId=@userId
            UNION ALL
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BulkEmail
            WHERE CVtimestamp > @timestamp AND CVentityType='Category' AND CVentityId IN
            (
                SELECT CVid FROM #Category
            )
            UNION ALL
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BulkEmail
            WHERE CVtimestamp > @timestamp AND CVentityType='Project' AND CVentityId IN
            (
                SELECT CVid FROM #Project
            )

            DROP TABLE #Project
            DROP TABLE #Category", m_projectTemp, m_categoryTemp);

        #endregion

        #region LoadAllBulkEmailSentByUserId

        public static string LoadAllBulkEmailSentByUserId = string.Format(
            @"{0}{1}SELECT * INTO #BulkEmail FROM
            (
                SELECT CVid FROM BulkEmail
                WHERE CVentityId=@userId
                UNION ALL
                SELECT CVid FROM BulkEmail
                WHERE CVentityType='Category' AND CVentityId IN
                (
                    SELECT CVid FROM #Category
                )
                UNION ALL
                SELECT CVid FROM BulkEmail
                WHERE CVentityType='Project' AND CVentityId IN
                (
                    SELECT CVid FROM #Project
                )
            ) BulkEmailTemp

            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM BulkEmailSent 
            WHERE CVtimestamp > @timestamp AND CVbulkEmailId IN
            (
                SELECT CVid FROM #BulkEmail
            )

            DROP TABLE #Project
            DROP TABLE #Category
            DROP TABLE #BulkEmail", m_projectTemp, m_categoryTemp);

        #endregion

        #region LoadAllBusinessCardByUserId

        public static string LoadAllBusinessCardByUserId = string.Format(
            @"{0}{1}{2}{3}
            SELECT B.CVid, B.CVversion, B.CVtimestamp, B.CVisRemoved FROM BusinessCard B
            LEFT JOIN PropertyRelation PR
            ON B.CVid = PR.CVrightId AND PR.CVrightType='BusinessCard'
            WHERE B.CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT B.CVid, B.CVversion, B.CVtimestamp, B.CVisRemoved FROM BusinessCard B
            LEFT JOIN PropertyRelation PR
            ON B.CVid = PR.CVrightId AND PR.CVrightType='BusinessCard'
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedContact
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact", m_projectTemp, m_contactTemp, m_newSharedProjectTemp, m_newSharedContactTemp);

        #endregion

        #region LoadAllRecurrenceByUserId

        public static string LoadAllRecurrenceByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Recurrence
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVrecurrenceId FROM Calendar
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #Calendar
                )
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Recurrence
            WHERE CVid IN
            (
                SELECT CVrecurrenceId FROM Calendar
                WHERE CVid IN
                (
                    SELECT CVitemId FROM #NewSharedCalendar
                )
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Calendar
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCalendar", m_projectTemp, m_contactTemp, m_companyTemp, m_calendarTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedCalendarTemp);

        #endregion

        #region LoadAllCalendarByUserId

        public static string LoadAllCalendarByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Calendar
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Calendar
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Calendar
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedCalendar
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Calendar
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCalendar", m_projectTemp, m_contactTemp, m_companyTemp, m_calendarTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedCalendarTemp);

        #endregion

        #region LoadAllReminderByUserId

        public static string LoadAllReminderByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Reminder
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Calendar
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Reminder
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedCalendar
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Calendar
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCalendar", m_projectTemp, m_contactTemp, m_companyTemp, m_calendarTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedCalendarTemp);

        #endregion

        #region LoadAllCalendarHeaderByUserId

        public static string LoadAllCalendarHeaderByUserId = string.Format(
            m_loadAllByUserIdTemplate, "CalendarHeader");

        #endregion

        #region LoadAllFolderByUserId

        public static string LoadAllFolderByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Folder
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Folder
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Folder
            WHERE CVid IN
            (
               SELECT CVitemId FROM #NewSharedFolder
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Folder
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedFolder",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_categoryTemp,
            m_folderTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedCategoryTemp,
            m_newSharedFolderTemp
            );

        #endregion

        #region LoadAllDocumentByUserId

        public static string LoadAllDocumentByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Document
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Document
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Document
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedDocument
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Document
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedDocument"
             , m_projectTemp, m_contactTemp, m_companyTemp, m_categoryTemp, m_documentTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedCategoryTemp, m_newSharedDocumentTemp
            );

        #endregion

        #region LoadAllVersionByUserId

        /// <summary>
        /// Returns Version rows reached through DocumentVersion from documents in the two document
        /// sets. The first branch tests the version's own timestamp, while the binary-file batch
        /// tests the document's timestamp for the same chain. The WHERE test on D.CVid discards
        /// versions whose LEFT JOINs find no document, so versions with no document link never
        /// appear.
        /// </summary>
        public static string LoadAllVersionByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}
            SELECT V.CVid, V.CVversion, V.CVtimestamp, V.CVisRemoved FROM  Version V
            LEFT JOIN DocumentVersion DV
            ON DV.CVversionId = V.CVid
            LEFT JOIN Document D
            ON D.CVid = DV.CVdocumentId
            WHERE V.CVtimestamp > @timestamp AND D.CVid IN
            (
                SELECT CVitemId FROM #Document
            )
            UNION
            SELECT V.CVid, V.CVversion, V.CVtimestamp, V.CVisRemoved FROM  Version V
            LEFT JOIN DocumentVersion DV
            ON DV.CVversionId = V.CVid
            LEFT JOIN Document D
            ON D.CVid = DV.CVdocumentId
            WHERE D.CVid IN
            (
                SELECT CVitemId FROM #NewSharedDocument
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Document
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedDocument"
             , m_projectTemp, m_contactTemp, m_companyTemp, m_categoryTemp, m_documentTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedCategoryTemp, m_newSharedDocumentTemp
            );

        #endregion

        #region LoadAllDocumentFolderByUserId

        public static string LoadAllDocumentFolderByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM DocumentFolder
            WHERE CVtimestamp > @timestamp AND CVdocumentId IN
            (
                SELECT CVitemId FROM #Document
            )
            AND CVfolderId IN 
            (
                SELECT CVitemId FROM #Folder
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM DocumentFolder
            WHERE CVdocumentId IN
            (
                SELECT CVitemId FROM #NewSharedDocument
            )
            AND CVfolderId IN 
            (
                SELECT CVitemId FROM #Folder
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM DocumentFolder
            WHERE CVdocumentId IN
            (
                SELECT CVitemId FROM #Document
            )
            AND CVfolderId IN 
            (
                SELECT CVitemId FROM #NewSharedFolder
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Document
            DROP TABLE #Folder
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedDocument
            DROP TABLE #NewSharedFolder",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_categoryTemp,
            m_documentTemp,
            m_folderTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedCategoryTemp,
            m_newSharedDocumentTemp,
            m_newSharedFolderTemp
            );

        #endregion

        #region LoadAllDocumentVersionByUserId

        public static string LoadAllDocumentVersionByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved 
            FROM DocumentVersion
            WHERE CVtimestamp > @timestamp AND CVdocumentId IN
            (
                SELECT CVitemId FROM #Document
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved 
            FROM DocumentVersion
            WHERE CVdocumentId IN
            (
                SELECT CVitemId FROM #NewSharedDocument
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Document
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedDocument",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_categoryTemp,
            m_documentTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedCategoryTemp,
            m_newSharedDocumentTemp
            );

        #endregion

        #region LoadAllEmailByUserId

        public static string LoadAllEmailByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Email
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Email
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Email
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedEmail
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Email
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedEmail", m_projectTemp, m_contactTemp, m_companyTemp, m_emailTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedEmailTemp);

        #endregion

        #region LoadAllEmailAddressByUserId

        /// <summary>
        /// Returns EmailAddress rows attached through PropertyRelation to contacts or companies, in
        /// four branches split by owner type and by full or newly shared set. Only the full-set
        /// branches test the address timestamp. SELECT * works inside IN because the contact and
        /// company temp tables have a single column. As in the other property batches, the WHERE on
        /// relation columns removes addresses that have no relation row.
        /// </summary>
        public static string LoadAllEmailAddressByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}
            SELECT E.CVid, E.CVversion, E.CVtimestamp, E.CVisRemoved FROM EmailAddress E
            LEFT JOIN PropertyRelation PR
            ON E.CVid = PR.CVrightId AND PR.CVrightType='EmailAddress'
            WHERE CVleftType='Contact' AND E.CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT * FROM #Contact
            )
            UNION
            SELECT E.CVid, E.CVversion, E.CVtimestamp, E.CVisRemoved FROM EmailAddress E
            LEFT JOIN PropertyRelation PR
            ON E.CVid = PR.CVrightId AND PR.CVrightType='EmailAddress'
            WHERE CVleftType='Company' AND E.CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT * FROM #Company
            )
            UNION
            SELECT E.CVid, E.CVversion, E.CVtimestamp, E.CVisRemoved FROM EmailAddress E
            LEFT JOIN PropertyRelation PR
            ON E.CVid = PR.CVrightId AND PR.CVrightType='EmailAddress'
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT * FROM #NewSharedContact
            )
            UNION
            SELECT E.CVid, E.CVversion, E.CVtimestamp, E.CVisRemoved FROM EmailAddress E
            LEFT JOIN PropertyRelation PR
            ON E.CVid = PR.CVrightId AND PR.CVrightType='EmailAddress'
            WHERE CVleftType='Company' AND CVleftId IN
            (
                SELECT * FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany", m_projectTemp, m_contactTemp, m_companyTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllEmailAttachmentByUserId

        public static string LoadAllEmailAttachmentByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM EmailAttachment
            WHERE  CVtimestamp > @timestamp AND CVemailId IN
            (
                SELECT CVitemId FROM #Email
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM EmailAttachment
            WHERE CVemailId IN
            (
                SELECT CVitemId FROM #NewSharedEmail
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Email
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedEmail", m_projectTemp, m_contactTemp, m_companyTemp, m_emailTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedEmailTemp);

        #endregion

        #region LoadAllEmailCaptureFolderByUserId

        public static string LoadAllEmailCaptureFolderByUserId =
            @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM EmailCaptureFolder
            WHERE CVtimestamp > @timestamp AND CVemailAddress IN
            (
                SELECT CVemailAddress FROM Account WHERE CVuserId=@userId
            )";

        #endregion

        #region LoadAllEmailCaptureByUserId

        public static string LoadAllEmailCaptureByUserId =
            @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM EmailCapture
            WHERE CVtimestamp > @timestamp AND CVemailCaptureFolderId IN
            (
                SELECT CVid FROM EmailCaptureFolder
                WHERE CVemailAddress IN
                (
                    SELECT CVemailAddress FROM Account WHERE CVuserId=@userId
                )
            )";

        #endregion

        #region LoadAllEmailHeaderByUserId

        public static string LoadAllEmailHeaderByUserId = string.Format(m_loadAllByUserIdTemplate, "EmailHeader");

        #endregion

        #region LoadAllEventLogByUserId

        public static string LoadAllEventLogByUserId = string.Format(m_loadAllByUserIdTemplate, "EventLog");

        #endregion

        #region LoadAllFaxByUserId

        public static string LoadAllFaxByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Fax
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Fax
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Fax
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedFax
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Fax
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedFax", m_projectTemp, m_contactTemp, m_companyTemp, m_faxTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedFaxTemp);

        #endregion

        #region LoadAllFaxUserByUserId

        public static string LoadAllFaxUserByUserId = string.Format(m_loadAllByUserIdTemplate, "FaxUser");

        #endregion

        #region LoadAllIMAccountByUserId

        public static string LoadAllIMAccountByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM IMAccount
            WHERE CVtimestamp > @timestamp AND CVentityType='Contact' AND CVentityId IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM IMAccount
            WHERE CVtimestamp > @timestamp AND CVentityType='Company' AND CVentityId IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM IMAccount
            WHERE CVentityType='Contact' AND CVentityId IN
            (
                SELECT CVid FROM #NewSharedContact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM IMAccount
            WHERE CVentityType='Company' AND CVentityId IN
            (
                SELECT CVid FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany", m_projectTemp, m_contactTemp, m_companyTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllNoteByUserId

        public static string LoadAllNoteByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Note
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Note
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Note
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedNote
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Note
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedNote",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_categoryTemp,
            m_noteTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedCategoryTemp,
            m_newSharedNoteTemp
            );

        #endregion

        #region LoadAllPhoneByUserId

        public static string LoadAllPhoneByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Phone
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Phone
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Phone
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedPhone
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Phone
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedPhone",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_phoneTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedPhoneTemp
            );

        #endregion

        #region LoadAllPhoneNumberByUserId

        public static string LoadAllPhoneNumberByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PhoneNumber P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PhoneNumber'
            WHERE P.CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PhoneNumber P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PhoneNumber'
            WHERE P.CVtimestamp > @timestamp AND CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PhoneNumber P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PhoneNumber'
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedContact
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PhoneNumber P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PhoneNumber'
            WHERE CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany", m_projectTemp, m_contactTemp, m_companyTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllPhotoByUserId

        /// <summary>
        /// Returns photos attached through PropertyRelation to contacts only. There is no company
        /// branch, so #Company is not built. Changed photos come from #Contact and all photos from
        /// #NewSharedContact.
        /// </summary>
        public static string LoadAllPhotoByUserId = string.Format(
            @"{0}{1}{2}{3}
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM Photo P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='Photo'
            WHERE P.CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM Photo P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='Photo'
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedContact
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact", m_projectTemp, m_contactTemp, m_newSharedProjectTemp, m_newSharedContactTemp);

        #endregion

        #region LoadAllPostAddressByUserId

        /// <summary>
        /// Returns PostAddress rows attached to contacts or companies through PropertyRelation. It
        /// follows the same four-branch pattern as phone numbers and email addresses, with the
        /// timestamp test only for the full sets.
        /// </summary>
        public static string LoadAllPostAddressByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PostAddress P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PostAddress'
            WHERE P.CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PostAddress P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PostAddress'
            WHERE P.CVtimestamp > @timestamp AND CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PostAddress P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PostAddress'
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedContact
            )
            UNION
            SELECT P.CVid, P.CVversion, P.CVtimestamp, P.CVisRemoved FROM PostAddress P
            LEFT JOIN PropertyRelation PR
            ON P.CVid = PR.CVrightId AND PR.CVrightType='PostAddress'
            WHERE CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany", m_projectTemp, m_contactTemp, m_companyTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllRecordingByUserId

        public static string LoadAllRecordingByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Recording
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Recording
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Recording
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedRecording
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #Recording
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory
            DROP TABLE #NewSharedRecording",
            m_projectTemp,
            m_contactTemp,
            m_companyTemp,
            m_categoryTemp,
            m_recordingTemp,
            m_newSharedProjectTemp,
            m_newSharedContactTemp,
            m_newSharedCompanyTemp,
            m_newSharedCategoryTemp,
            m_newSharedRecordingTemp
            );

        #endregion

        #region LoadAllScanByUserId

        public static string LoadAllScanByUserId =
                @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Scan
                WHERE CVtimestamp > @timestamp AND CVid IN
                (
                    SELECT CVitemId FROM ItemNew WHERE CVuserId=@userId AND CVitemType='Scan'
                )";

        #endregion

        #region LoadAllSharedCalendarByUserId

        public static string LoadAllSharedCalendarByUserId =
            @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM SharedCalendar
            WHERE CVtimestamp > @timestamp AND (CVownerId=@userId OR CVsubscriberUserId=@userId)";

        #endregion

        #region LoadAllSharedEntityByUserId

        /// <summary>
        /// Returns the SharedEntity rows the user needs in two roles: shares granted to the user,
        /// and shares of contacts, companies, projects or categories the user owns, so an owner
        /// also syncs who the entity is shared with. Each join tests the entity type in ON, so an
        /// id is matched only against the table for its type. The WHERE on C.CVownerId or
        /// P.CVownerId then drops shares whose entity was not found. Only the share's timestamp is
        /// tested, and UNION removes a share listed by two branches.
        /// </summary>
        public static string LoadAllSharedEntityByUserId =
                @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM SharedEntity 
                WHERE CVuserId=@userId AND CVtimestamp > @timestamp
                UNION
                SELECT SE.CVid, SE.CVversion, SE.CVtimestamp, SE.CVisRemoved FROM SharedEntity SE
                LEFT JOIN Contact C
                ON C.CVid = SE.CVentityId AND CVentityType='Contact'
                WHERE C.CVownerId=@userId AND SE.CVtimestamp > @timestamp
                UNION
                SELECT SE.CVid, SE.CVversion, SE.CVtimestamp, SE.CVisRemoved FROM SharedEntity SE
                LEFT JOIN Company C
                ON C.CVid = SE.CVentityId AND CVentityType='Company'
                WHERE C.CVownerId=@userId AND SE.CVtimestamp > @timestamp
                UNION
                SELECT SE.CVid, SE.CVversion, SE.CVtimestamp, SE.CVisRemoved FROM SharedEntity SE
                LEFT JOIN Project P
                ON P.CVid = SE.CVentityId AND CVentityType='Project'
                WHERE P.CVownerId=@userId AND SE.CVtimestamp > @timestamp
                UNION
                SELECT SE.CVid, SE.CVversion, SE.CVtimestamp, SE.CVisRemoved FROM SharedEntity SE
                LEFT JOIN Category C
                ON C.CVid = SE.CVentityId AND CVentityType='Category'
                WHERE C.CVownerId=@userId AND SE.CVtimestamp > @timestamp
                ";

        #endregion

        #region LoadAllTaskByUserId

        public static string LoadAllTaskByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Task
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVitemId FROM #Task
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Task
            WHERE CVid IN
            (
                SELECT CVitemId FROM #NewSharedTask
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Task
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedTask", m_projectTemp, m_contactTemp, m_companyTemp, m_taskTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedTaskTemp);

        #endregion

        #region LoadAllTaskAssigneeByUserId

        /// <summary>
        /// Returns TaskAssignee rows through CVtaskId. The timestamp test applies only for tasks in
        /// #Task; every assignee of a task in #NewSharedTask is returned.
        /// </summary>
        public static string LoadAllTaskAssigneeByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM TaskAssignee
            WHERE CVtimestamp > @timestamp AND CVtaskId IN
            (
                SELECT CVitemId FROM #Task
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM TaskAssignee
            WHERE CVtaskId IN
            (
                SELECT CVitemId FROM #NewSharedTask
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Task
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedTask", m_projectTemp, m_contactTemp, m_companyTemp, m_taskTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedTaskTemp);

        #endregion

        #region LoadAllTaskAttachmentByUserId

        /// <summary>
        /// Returns TaskAttachment rows through CVtaskId on the same pattern. The binary-file batch
        /// follows the same two task sets to list the attachments' files.
        /// </summary>
        public static string LoadAllTaskAttachmentByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM TaskAttachment
            WHERE CVtimestamp > @timestamp AND CVtaskId IN
            (
                SELECT CVitemId FROM #Task
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM TaskAttachment
            WHERE CVtaskId IN
            (
                SELECT CVitemId FROM #NewSharedTask
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Task
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedTask", m_projectTemp, m_contactTemp, m_companyTemp, m_taskTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedTaskTemp);

        #endregion

        #region LoadAllTaskHistoryByUserId

        /// <summary>
        /// Returns TaskHistory rows through CVtaskId on the same pattern, so the full history of a
        /// newly shared task comes down on the first sync after the share.
        /// </summary>
        public static string LoadAllTaskHistoryByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM TaskHistory
            WHERE CVtimestamp > @timestamp AND CVtaskId IN
            (
                SELECT CVitemId FROM #Task
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM TaskHistory
            WHERE CVtaskId IN
            (
                SELECT CVitemId FROM #NewSharedTask
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Task
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedTask", m_projectTemp, m_contactTemp, m_companyTemp, m_taskTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedTaskTemp);

        #endregion

        #region LoadAllUserByUserId

        public static string LoadAllUserByUserId = @"SELECT * FROM UserCV WHERE CVtimestamp>=@timestamp";

        #endregion

        #endregion

        #region LoadAllByUserIdOrSharedUserId

        #region LoadAllCategoryByUserId

        public static string LoadAllCategoryByUserId = @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Category 
                WHERE CVownerId=@userId AND CVtimestamp > @timestamp
                UNION
                SELECT C.CVid, C.CVversion, C.CVtimestamp, C.CVisRemoved FROM Category C, SharedEntity SE
                WHERE SE.CVuserID=@userId AND SE.CVentityType='Category' AND
                SE.CVentityId=C.CVid AND C.CVtimestamp > @timestamp
                UNION
                SELECT C.CVid, C.CVversion, C.CVtimestamp, C.CVisRemoved FROM Category C, SharedEntity SE
                WHERE SE.CVuserID=@userId AND SE.CVentityType='Category' AND
                SE.CVentityId=C.CVid AND SE.CVtimestamp > @timestamp";

        #endregion

        #region LoadAllCategoryHeaderByUserId

        public static string LoadAllCategoryHeaderByUserId = string.Format(m_loadAllByUserIdTemplate, "CategoryHeader");

        #endregion

        #region LoadAllUserExtensionByUserId

        public static string LoadAllUserExtensionByUserId = string.Format(m_loadAllByUserIdTemplate, "UserExtension");

        #endregion

        #endregion

        #region LoadAllByUserIdSharedUserIdCompany

        #region LoadAllContactByUserId

        public static string LoadAllContactByUserId = string.Format(@"{0}{1}{2}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Contact
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Contact
            WHERE CVid IN
            (
                SELECT CVid FROM #NewSharedContact
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #NewSharedContact", m_projectTemp, m_contactTemp, m_newSharedContactTemp);

        #endregion

        #region LoadAllContactExtensionByUserId

        /// <summary>
        /// Returns ContactExtension rows matched by the contact's own id, so an extension is found
        /// only when its CVid equals a contact id in #Contact or #NewSharedContact. The timestamp
        /// is tested only for the full set.
        /// </summary>
        public static string LoadAllContactExtensionByUserId = string.Format(
            @"{0}{1}{2}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ContactExtension
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ContactExtension
            WHERE CVid IN
            (
                SELECT CVid FROM #NewSharedContact
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #NewSharedContact", m_projectTemp, m_contactTemp, m_newSharedContactTemp);

        #endregion

        #region LoadAllContactHeaderByUserId

        public static string LoadAllContactHeaderByUserId = string.Format(m_loadAllByUserIdTemplate, "ContactHeader");

        #endregion

        #region LoadAllCompanyByUserId

        public static string LoadAllCompanyByUserId = string.Format(
            @"{0}{1}{2}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Company
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM Company
            WHERE CVid IN
            (
                SELECT CVid FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Company
            DROP TABLE #NewSharedCompany", m_projectTemp, m_companyTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllCompanyExtensionByUserId

        /// <summary>
        /// Returns CompanyExtension rows whose CVid equals a company id in either company set, with
        /// the timestamp test applied only to #Company.
        /// </summary>
        public static string LoadAllCompanyExtensionByUserId = string.Format(
            @"{0}{1}{2}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM CompanyExtension
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM CompanyExtension
            WHERE CVid IN
            (
                SELECT CVid FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Company
            DROP TABLE #NewSharedCompany", m_projectTemp, m_companyTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllProjectByUserId

        public static string LoadAllProjectByUserId =
            @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved
            FROM Project
            WHERE CVownerId=@userId AND CVtimestamp > @timestamp 
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved
            FROM Project
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVentityId FROM SharedEntity
                WHERE CVUserID=@userId AND CVEntityType='Project'
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved
            FROM Project
            WHERE CVid IN
            (
                SELECT CVentityId FROM SharedEntity
                WHERE CVUserID=@userId AND CVEntityType='Project' AND CVtimestamp > @timestamp
            )";

        #endregion

        #region LoadAllProjectExtensionByUserId

        public static string LoadAllProjectExtensionByUserId = string.Format(
            @"{0}{1}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ProjectExtension
            WHERE CVtimestamp > @timestamp AND CVid IN
            (
                SELECT CVid FROM #Project
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ProjectExtension
            WHERE CVid IN
            (
                SELECT CVid FROM #NewSharedProject
            )

            DROP TABLE #Project
            DROP TABLE #NewSharedProject", m_projectTemp, m_newSharedProjectTemp);

        #endregion

        #endregion

        #region LoadAllByUserIdOrSharedUserIdWithoutTimeStamp

        #region LoadAllUserLicenseByUserId

        public static string LoadAllUserLicenseByUserId = string.Format(m_loadAllByUserIdTemplate, "UserLicense");

        #endregion

        #region LoadAllUserSettingByUserId

        public static string LoadAllUserSettingByUserId = string.Format(m_loadAllByUserIdTemplate, "UserSetting");

        #endregion

        #region LoadAllUserSignatureByUserId

        public static string LoadAllUserSignatureByUserId = string.Format(m_loadAllByUserIdTemplate, "UserSignature");

        #endregion

        #endregion

        #region LoadAllByRelation

        #region LoadAllEntityRelationByUserId

        public static string LoadAllEntityRelationByUserId = string.Format(
            @"{0}{1}SELECT * INTO #Entity FROM
            (
                --All the owned category
                SELECT 'Category' CVentityType, CVid CVentityId FROM Category
                WHERE CVownerId=@userId
                UNION
                --All the owned company
                SELECT 'Company' CVentityType, CVid CVentityId FROM Company
                WHERE CVownerId=@userId
                UNION
                --All the owned contact
                SELECT 'Contact' CVentityType, CVid CVentityId FROM Contact
                WHERE CVownerId=@userId
                UNION
                --All the owned project
                SELECT 'Project' CVentityType, CVid CVentityId FROM Project
                WHERE CVownerId=@userId
                UNION
                --All the category, contact, company share with current user
                SELECT CVentityType, CVentityId FROM SharedEntity
                WHERE CVuserId=@userId
            ) EntityTemp
            SELECT * INTO #NewSharedEntity FROM
            (
                SELECT CVentityType, CVentityId FROM SharedEntity
                WHERE CVuserId=@userId AND CVtimeStamp>@timestamp
            ) NewSharedEntityTemp
            
            SELECT DISTINCT CVid, CVversion, CVtimestamp, CVisRemoved FROM EntityRelation WHERE CVtype='Admin' 
            AND CVrightType='User' AND CVleftType='Contact' AND CVtimestamp > @timestamp
            UNION
            SELECT DISTINCT CVid, CVversion, CVtimestamp, CVisRemoved FROM EntityRelation WHERE CVtype='Admin' 
            AND CVrightType='User' AND CVrightId=@userId AND CVtimestamp > @timestamp
            UNION
            SELECT DISTINCT CVid, CVversion, CVtimestamp, CVisRemoved FROM EntityRelation WHERE CVtype='Link'
            AND CVtimestamp > @timestamp
            UNION
            SELECT BusinessER.CVid, BusinessER.CVversion, BusinessER.CVtimestamp, BusinessER.CVisRemoved 
            FROM EntityRelation BusinessER
            Inner Join #Entity LeftE
            ON BusinessER.CVleftType = LeftE.CVentityType AND BusinessER.CVleftId = LeftE.CVentityId
            Inner Join #Entity RightE
            ON BusinessER.CVrightType = RightE.CVentityType AND BusinessER.CVrightId = RightE.CVentityId
            WHERE
            BusinessER.CVtype='Business' AND CVtimestamp > @timestamp
            UNION
            SELECT BusinessER.CVid, BusinessER.CVversion, BusinessER.CVtimestamp, BusinessER.CVisRemoved 
            FROM EntityRelation BusinessER
            Inner Join #NewSharedEntity LeftE
            ON BusinessER.CVleftType = LeftE.CVentityType AND BusinessER.CVleftId = LeftE.CVentityId
            Inner Join #Entity RightE
            ON BusinessER.CVrightType = RightE.CVentityType AND BusinessER.CVrightId = RightE.CVentityId
            WHERE
            BusinessER.CVtype='Business'
            UNION
            SELECT BusinessER.CVid, BusinessER.CVversion, BusinessER.CVtimestamp, BusinessER.CVisRemoved 
            FROM EntityRelation BusinessER
            Inner Join #Entity LeftE
            ON BusinessER.CVleftType = LeftE.CVentityType AND BusinessER.CVleftId = LeftE.CVentityId
            Inner Join #NewSharedEntity RightE
            ON BusinessER.CVrightType = RightE.CVentityType AND BusinessER.CVrightId = RightE.CVentityId
            WHERE
            BusinessER.CVtype='Business'
            UNION
            SELECT DISTINCT CVid, CVversion, CVtimestamp, CVisRemoved FROM EntityRelation WHERE CVtype='Member' 
            AND CVleftType='Project' AND CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT * FROM #Project
            )
            UNION
            SELECT DISTINCT CVid, CVversion, CVtimestamp, CVisRemoved FROM EntityRelation WHERE CVtype='Member' 
            AND CVleftType='Project' AND CVleftId IN
            (
                SELECT * FROM #NewSharedProject
            )

            DROP TABLE #Project
            DROP TABLE #NewSharedProject
            DROP TABLE #Entity
            DROP TABLE #NewSharedEntity", m_projectTemp, m_newSharedProjectTemp);

        #endregion

        #region LoadAllPropertyRelationByUserId

        /// <summary>
        /// Returns the PropertyRelation rows that tie properties to contacts and companies: changed
        /// rows for the full sets, and every row for the newly shared sets. The address, number,
        /// photo and card batches join through these same rows, so this batch lists the links whose
        /// right ends those batches return.
        /// </summary>
        public static string LoadAllPropertyRelationByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM PropertyRelation
            WHERE CVtimestamp > @timestamp AND CVleftType='Contact' AND CVleftId IN
            (               
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM PropertyRelation
            WHERE CVtimestamp > @timestamp AND CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM PropertyRelation
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedContact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM PropertyRelation
            WHERE CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedCompany
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany", m_projectTemp, m_contactTemp, m_companyTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp);

        #endregion

        #region LoadAllItemNewByUserId

        public static string LoadAllItemNewByUserId =
                @"SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemNew 
                WHERE CVuserId = @userId AND CVtimestamp > @timestamp";

        #endregion

        #region LoadAllItemRelationByUserId

        /// <summary>
        /// Returns ItemRelation rows whose left end is a contact, company, category or project the
        /// user can see: changed rows for the four full sets, and every row for the four newly
        /// shared sets. These are the links the item fragments follow to build their lists. The
        /// eight fragments build the entity sets only; no item temp table is created.
        /// </summary>
        public static string LoadAllItemRelationByUserId = string.Format(
            @"{0}{1}{2}{3}{4}{5}{6}{7}
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Contact' AND CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT CVid FROM #Contact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Company' AND CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT CVid FROM #Company
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Category' AND CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT CVid FROM #Category
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Project' AND CVtimestamp > @timestamp AND CVleftId IN
            (
                SELECT CVid FROM #Project
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Contact' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedContact
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Company' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedCompany
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Category' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedCategory
            )
            UNION
            SELECT CVid, CVversion, CVtimestamp, CVisRemoved FROM ItemRelation
            WHERE CVleftType='Project' AND CVleftId IN
            (
                SELECT CVid FROM #NewSharedProject
            )

            DROP TABLE #Project
            DROP TABLE #Contact
            DROP TABLE #Company
            DROP TABLE #Category
            DROP TABLE #NewSharedProject
            DROP TABLE #NewSharedContact
            DROP TABLE #NewSharedCompany
            DROP TABLE #NewSharedCategory", m_projectTemp, m_contactTemp, m_companyTemp, m_categoryTemp, m_newSharedProjectTemp, m_newSharedContactTemp, m_newSharedCompanyTemp, m_newSharedCategoryTemp);

        #endregion

        #endregion

        #endregion
    }
}
