/*
 * Maps a ResultType to one of fifteen index DAOs. The constructor receives the DAOs, stores them
 * in readonly fields, and never changes them. GetIndexDao then switches on the requested type and
 * returns the stored instance, so every call for a given type yields the same object. Two types,
 * Project and Job, share one DAO.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using Search;

    /// <summary>
    /// Maps each result type to its index DAO. Each DAO is injected once and shared across calls.
    /// </summary>
    public class IndexDaoFactory : IIndexDaoFactory
    {
        /// <summary>
        /// The declared field types match the constructor parameters, with five fields typed
        /// IndexDao and the rest typed IIndexDao. GetIndexDao returns each of them as IIndexDao.
        /// </summary>
        private readonly IIndexDao m_calendarIndexDao;
        private readonly IndexDao m_categoryIndexDao;
        private readonly IndexDao m_companyIndexDao;
        private readonly IndexDao m_contactIndexDao;
        private readonly IIndexDao m_documentIndexDao;
        private readonly IndexDao m_emailIndexDao;
        private readonly IIndexDao m_faxIndexDao;
        private readonly IndexDao m_jobIndexDao;
        private readonly IIndexDao m_noteIndexDao;
        private readonly IIndexDao m_phoneIndexDao;
        private readonly IIndexDao m_recordingIndexDao;
        private readonly IIndexDao m_scanIndexDao;
        private readonly IIndexDao m_taskIndexDao;
        private readonly IIndexDao m_bulkEmailIndexDao;
        private readonly IIndexDao m_opportunityIndexDao;

        /// <summary>
        /// Category, company, contact, job and email take the IndexDao base class. The other types
        /// only need the IIndexDao interface.
        /// </summary>
        public IndexDaoFactory(IndexDao categoryIndexDao, IndexDao companyIndexDao, IndexDao contactIndexDao, IndexDao jobIndexDao, IndexDao emailIndexDao, IIndexDao calendarIndexDao, 
            IIndexDao noteIndexDao, IIndexDao recordingIndexDao, IIndexDao documentIndexDao, IIndexDao scanIndexDao, IIndexDao phoneIndexDao, IIndexDao faxIndexDao, IIndexDao taskIndexDao, IIndexDao bulkEmailIndexDao, IIndexDao opportunityIndexDao)
        {
            // There are no null checks, so a null argument is stored and later returned by
            // GetIndexDao for its result type.
            m_categoryIndexDao = categoryIndexDao;
            m_companyIndexDao = companyIndexDao;
            m_contactIndexDao = contactIndexDao;
            m_jobIndexDao = jobIndexDao;
            m_emailIndexDao = emailIndexDao;
            // Parameters are matched by name, not position. Because many parameters share a type,
            // passing two arguments in swapped order still compiles and silently serves the wrong
            // DAO for both result types.
            m_calendarIndexDao = calendarIndexDao;
            m_noteIndexDao = noteIndexDao;
            m_recordingIndexDao = recordingIndexDao;
            m_documentIndexDao = documentIndexDao;
            m_scanIndexDao = scanIndexDao;
            m_phoneIndexDao = phoneIndexDao;
            m_faxIndexDao = faxIndexDao;
            m_taskIndexDao = taskIndexDao;
            m_bulkEmailIndexDao = bulkEmailIndexDao;
            m_opportunityIndexDao = opportunityIndexDao;
        }

        /// <summary>
        /// Looks up the matching DAO with no lookup table and no lazy creation. For example,
        /// GetIndexDao(ResultType.Note) returns the noteIndexDao argument, which is the seventh
        /// constructor argument.
        /// </summary>
        public IIndexDao GetIndexDao(ResultType resultType)
        {
            switch (resultType)
            {
                case ResultType.Category:
                    return m_categoryIndexDao;
                case ResultType.Company:
                    return m_companyIndexDao;
                case ResultType.Contact:
                    return m_contactIndexDao;
                // Project falls through to the Job case, so both result types read and write
                // through the job DAO.
                case ResultType.Project:
                case ResultType.Job:
                    return m_jobIndexDao;
                case ResultType.Calendar:
                    return m_calendarIndexDao;
                case ResultType.Document:
                    return m_documentIndexDao;
                case ResultType.Email:
                    return m_emailIndexDao;
                case ResultType.Fax:
                    return m_faxIndexDao;
                case ResultType.Note:
                    return m_noteIndexDao;
                case ResultType.Recording:
                    return m_recordingIndexDao;
                case ResultType.Phone:
                    return m_phoneIndexDao;
                case ResultType.Scan:
                    return m_scanIndexDao;
                case ResultType.Task:
                    return m_taskIndexDao;
                case ResultType.BulkEmail:
                    return m_bulkEmailIndexDao;
                case ResultType.Opportunity:
                    return m_opportunityIndexDao;
                default:
                    // Any result type not handled here throws, so a new ResultType value needs its
                    // own case added.
                    throw new System.ArgumentOutOfRangeException("resultType");
            }
        }
    }
}
