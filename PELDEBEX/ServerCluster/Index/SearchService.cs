/*
 * Runs searches over a separate Lucene index per result type on disk and turns the matching
 * documents into typed result records. A request becomes a list of SearchQuery objects: one per
 * advanced-search condition, or a single one built from the simple keyword string. The ResultType
 * flags of each query choose which indexes to search, and each type has its own sort field and
 * converter. The private Search opens the index folder named after the type and adds an optional
 * date-range clause. It collects every hit, then converts only the requested page through a
 * GetResultDelegate. The converters read the field names that the search options list for that
 * type and parse dates, numbers, Guids, enums and flags from their stored strings; the contact,
 * company and project converters first check user-defined fields through the meta DAOs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Store;
using log4net;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Opportunity;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Recording;
using PELDEBEX.ServerCluster.Search;

#endregion

namespace PELDEBEX.ServerCluster.Index
{
  using Document = Lucene.Net.Documents.Document;
  /// <summary>
  /// Deriving from MarshalByRefObject means remote callers talk to this instance through a proxy
  /// rather than receiving a serialized copy. The lease override at the end of the class keeps that
  /// proxy usable for as long as the host runs.
  /// </summary>
  public class SearchService : MarshalByRefObject, ISearchService
  {
    /// <summary>
    /// The three meta DAOs supply custom-field definitions to the contact, company and project
    /// converters. The remaining converters are static, so they cannot reach these fields.
    /// </summary>
    private readonly ICompanyMetaDao m_companyMetaDao;
    private readonly IContactMetaDao m_contactMetaDao;
    private readonly IProjectMetaDao m_projectMetaDao;
    /// <summary>
    /// The logger is named after this class through reflection on the declaring type, and it is
    /// written only from the catch block of the private Search.
    /// </summary>
    private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The DAOs are stored without a null check. A null DAO fails only when its converter runs, and
    /// that happens inside the try block of the private Search, so the failure is logged and that
    /// type comes back with no results.
    /// </summary>
    public SearchService(IContactMetaDao contactMetaDao, ICompanyMetaDao companyMetaDao, IProjectMetaDao projectMetaDao)
    {
      m_contactMetaDao = contactMetaDao;
      m_companyMetaDao = companyMetaDao;
      m_projectMetaDao = projectMetaDao;
    }

    /// <summary>
    /// Builds the queries for the request, runs one index search per requested type flag, and
    /// collects the non-empty results into a single response keyed by ResultType.
    /// </summary>
    public SearchResponse Search(SearchRequest searchRequest)
    {
      var response = new SearchResponse();

      IList<SearchQuery> searchQueries = new List<SearchQuery>();
      // Each advanced condition carries its own ResultType and becomes its own query. All of these
      // queries share the request's SearchOptions, so the user id, paging and date range apply
      // equally to every condition.
      if (searchRequest.IsAdvancedSearch)
      {
        IList<Condition> conditions = searchRequest.AdvancedSearch.Conditions;
        foreach (Condition condition in conditions)
        {
          ResultType type = condition.Type;
          // Query construction is delegated to IndexUtils, which receives the caller's user id
          // together with the condition.
          Query query = IndexUtils.GetQuery(searchRequest.SearchOptions.UserId, condition);
          searchQueries.Add(new SearchQuery(type, query, searchRequest.SearchOptions));
        }
      }
      else
      {
        // The emptiness checks look at SearchString, while the query below is built from KeyWords.
        string keywords = searchRequest.SimpleSearch.SearchString;
        // A null or empty keyword string returns an empty response before any index is opened.
        if (string.IsNullOrEmpty(keywords))
          return new SearchResponse();
        // IsNullOrEmpty lets a whitespace-only value such as "   " through, so this second check
        // also rejects that case with an empty response.
        if (keywords.Trim() == string.Empty)
          return new SearchResponse();
        Query query = IndexUtils.GetQuery(
          searchRequest.SearchOptions.UserId, searchRequest.SimpleSearch.KeyWords);
        // A simple search uses SearchOptions.Type, which may hold several flags at once. Each of
        // those flags is searched separately below.
        searchQueries.Add(new SearchQuery(searchRequest.SearchOptions.Type, query, 
          searchRequest.SearchOptions));
      }

      // search
      foreach (SearchQuery searchQuery in searchQueries)
      {
        // Every flag set in the query's Type triggers a separate search of that type's index with
        // the same Lucene query. For example, Type = Contact | Email runs two searches: one sorted
        // by first name ascending and one sorted by date with the newest first. The three locals
        // are reassigned in each block.
        GetResultDelegate getResult;
        Sort sort;
        SearchResult result;
        // Categories are sorted ascending by the name sort field, which is compared as plain text.
        if ((searchQuery.Type & ResultType.Category) != ResultType.None)
        {
          getResult = GetCategoryResult;
          sort = new Sort(new SortField(IndexConstants.NameSortField, SortField.STRING));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Category, sort, getResult);
          // Types with no results are left out, so the response contains a key only for types that
          // produced hits on the requested page. A page number past the last hit therefore omits
          // the type even when matches exist, because Results is empty although Total is set.
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Category, result);
        }
        if ((searchQuery.Type & ResultType.Contact) != ResultType.None)
        {
          getResult = GetContactResult;
          // Contacts sort ascending by first name rather than by the shared name sort field.
          sort = new Sort(new SortField(IndexConstants.FirstNameSortField, SortField.STRING));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Contact, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Contact, result);
        }
        if ((searchQuery.Type & ResultType.Company) != ResultType.None)
        {
          getResult = GetCompanyResult;
          sort = new Sort(new SortField(IndexConstants.NameSortField, SortField.STRING));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Company, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Company, result);
        }
        if ((searchQuery.Type & ResultType.Project) != ResultType.None)
        {
          getResult = GetProjectResult;
          sort = new Sort(new SortField(IndexConstants.NameSortField, SortField.STRING));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Project, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Project, result);
        }
        if ((searchQuery.Type & ResultType.Email) != ResultType.None)
        {
          getResult = GetEmailResult;
          // The third SortField argument reverses the order, so the latest dates come first. Dates
          // are stored as DateTools strings, which sort as text in time order, so a STRING sort is
          // enough here.
          sort = new Sort(new SortField(IndexConstants.DateField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Email, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Email, result);
        }
        if ((searchQuery.Type & ResultType.Calendar) != ResultType.None)
        {
          // Calendar entries sort newest first by the date they were added. Notes and scans
          // further down use the same ordering.
          sort = new Sort(new SortField(IndexConstants.DateAddedField, SortField.STRING, true));
          getResult = GetCalendarResult;
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Calendar, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Calendar, result);
        }
        if ((searchQuery.Type & ResultType.Note) != ResultType.None)
        {
          getResult = GetNoteResult;
          sort = new Sort(new SortField(IndexConstants.DateAddedField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Note, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Note, result);
        }
        if ((searchQuery.Type & ResultType.Recording) != ResultType.None)
        {
          getResult = GetRecordingResult;
          // Recordings sort newest first by start time, and phone calls further down use the same
          // ordering.
          sort = new Sort(new SortField(IndexConstants.StartTimeField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Recording, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Recording, result);
        }
        if ((searchQuery.Type & ResultType.Document) != ResultType.None)
        {
          getResult = GetDocumentResult;
          // Documents sort by modification date, newest first, unlike notes and scans, which use
          // the date added.
          sort = new Sort(new SortField(IndexConstants.DateModifiedField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Document, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Document, result);
        }
        if ((searchQuery.Type & ResultType.Scan) != ResultType.None)
        {
          getResult = GetScanResult;
          sort = new Sort(new SortField(IndexConstants.DateAddedField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions,
            ResultType.Scan, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Scan, result);
        }
        if ((searchQuery.Type & ResultType.Phone) != ResultType.None)
        {
          getResult = GetPhoneResult;
          sort = new Sort(new SortField(IndexConstants.StartTimeField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions,
            ResultType.Phone, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Phone, result);
        }
        if ((searchQuery.Type & ResultType.Fax) != ResultType.None)
        {
          getResult = GetFaxResult;
          // Faxes share the email date field and sort on it newest first.
          sort = new Sort(new SortField(IndexConstants.DateField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions,
            ResultType.Fax, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Fax, result);
        }
        if ((searchQuery.Type & ResultType.Task) != ResultType.None)
        {
          getResult = GetTaskResult;
          // Tasks sort newest first by start date.
          sort = new Sort(new SortField(IndexConstants.StartDateField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.Task, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Task, result);
        }
        if ((searchQuery.Type & ResultType.BulkEmail) != ResultType.None)
        {
          getResult = GetBulkEmailResult;
          // Bulk emails sort by the label sort field in reverse, that is, in descending text
          // order.
          sort = new Sort(new SortField(IndexConstants.LabelSortField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions, 
            ResultType.BulkEmail, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.BulkEmail, result);
        }
        if ((searchQuery.Type & ResultType.Opportunity) != ResultType.None)
        {
          getResult = GetOpportunityResult;
          // Opportunity names sort in descending order, while categories, companies and projects
          // sort ascending on the same field.
          sort = new Sort(new SortField(IndexConstants.NameSortField, SortField.STRING, true));
          result = Search(searchQuery.Query, searchQuery.SearchOptions,
            ResultType.Opportunity, sort, getResult);
          if (result.Results.Count > 0)
            response.SearchResults.Add(ResultType.Opportunity, result);
        }
      }

      // The response can be empty when no requested type had any hits on the requested page.
      return response;
    }

    /// <summary>
    /// Searches one type's index and returns the total match count plus the converted results for
    /// the requested page. Every failure is reduced to an empty result for that type.
    /// </summary>
    private static SearchResult Search(Query query, SearchOptions searchOptions, ResultType resultType, Sort sort, GetResultDelegate getResult)
    {
      // These start as null so the finally block closes only what was actually opened when an
      // earlier step throws.
      FSDirectory indexDir = null;
      IndexReader reader = null;
      Searcher searcher = null;
      try
      {
        // The folder path is relative to the process's working directory and is named after the
        // enum member, for example Index/Email. Every call opens and closes the index, so each
        // search sees the index as it is at that moment.
        indexDir = FSDirectory.Open(new DirectoryInfo(string.Format("Index/{0}", resultType)));
        reader = IndexReader.Open(indexDir, true); // only searching, so read-only=true
        searcher = new IndexSearcher(reader);
        // Returns null when no date range applies to this type and these options; in that case
        // only the user's query is added below.
        var dateRangeQuery = IndexUtils.GetDateRangeQuery(resultType, searchOptions);
        // Both clauses are MUST, so a hit has to match the user's query and, when a date range
        // exists, also fall inside it.
        var bQuery = new BooleanQuery();
        if (dateRangeQuery != null)
          bQuery.Add(dateRangeQuery, BooleanClause.Occur.MUST);
        bQuery.Add(query, BooleanClause.Occur.MUST);
        // MaxDoc is used as the hit limit so that every match is collected and sorted, which makes
        // Total an exact count. For example, an index with 500 documents asks Lucene for up to 500
        // hits.
        int hitsLimit = reader.MaxDoc();
        var result = new SearchResult { Type = resultType };
        // An index with no documents skips the search entirely, and the result carries only its
        // Type, with PageNumber and Total left at their defaults.
        if (hitsLimit > 0)
        {
          // The public Search always supplies a sort, but a null sort would fall back to Lucene's
          // relevance ordering.
          TopDocs hits = (sort != null) ? searcher.Search(bQuery, null, hitsLimit, sort) : searcher.Search(bQuery, hitsLimit);

          int pageSize = searchOptions.PageSize;
          int pageNumber = searchOptions.PageNumber;
          // Pages are zero-based. With pageSize 20 and pageNumber 2, startIndex is 40 and endIndex
          // is 60, so hits 40 to 59 are converted; with only 45 hits, just 40 to 44 are converted.
          // A pageSize of 0 converts nothing.
          int startIndex = pageSize*pageNumber;
          int endIndex = (pageSize*(pageNumber + 1));
          result.PageNumber = pageNumber;
          // Total counts every match, not only the hits on this page.
          result.Total = hits.scoreDocs.Length;
          for (int i = startIndex; i < hits.scoreDocs.Length && i < endIndex; i++)
          {
            ScoreDoc scoreDoc = hits.scoreDocs[i];
            int docId = scoreDoc.doc;
            // Stored fields are loaded only for hits on the page, so the document reads grow with
            // the page size rather than with the number of matches.
            Document document = searcher.Doc(docId);
            // The options name which fields to return for this type, and the converter decides how
            // each field's stored string is turned into a value.
            Result searchResult = getResult(searchOptions.FieldNames[resultType], document);
            result.Results.Add(searchResult);
          }
        }
        return result;
      }
      catch (Exception ex)
      {
        // Any exception lands here: a missing index folder, a malformed id, a value that cannot be
        // parsed, or an unmapped custom field type. The page converted so far is discarded and an
        // empty result with only Type is returned, so the public Search omits this type while the
        // other types still run.
        m_logger.Error(string.Format("Error on search {0}", resultType), ex);
        return new SearchResult { Type = resultType };
      }
      finally
      {
        // Resources are closed in the reverse order of opening: searcher, then reader, then
        // directory.
        if (searcher != null)
          searcher.Close();
        if (reader != null)
          reader.Close();
        if (indexDir != null)
          indexDir.Close();
      }
    }

    /// <summary>
    /// The shared signature of all converters. The order of the field list determines the order of
    /// the entries in Result.Fields.
    /// </summary>
    private delegate Result GetResultDelegate(IList<string> fields, Document document);

    /// <summary>
    /// Every converter begins by parsing the IdField as a Guid, so a document with a missing or
    /// malformed id throws and loses its whole type's page. Category fields are limited to dates, a
    /// trimmed comment and raw strings. A requested field that the document lacks still yields an
    /// entry, with a null value.
    /// </summary>
    private static Result GetCategoryResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.DateAddedField:
          case IndexConstants.DateModifiedField:
            // Turns the DateTools string stored in the index back into a DateTime.
            DateTime value =  DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            // The comment is trimmed of surrounding whitespace, while a missing comment stays null
            // instead of throwing on Trim.
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Loads every company meta definition on each call, which means once per hit on the page. Each
    /// requested field is first looked up among these definitions by name. A matching name is
    /// converted through GetResultField using the definition's data type, even when it also equals
    /// one of the built-in field names handled in the switch.
    /// </summary>
    private Result GetCompanyResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };
      IList<CompanyMeta> companyMetas = m_companyMetaDao.LoadAll(false);
      var customFieldMetas = companyMetas.Cast<IEntityMeta>().ToList();
      foreach (string field in fields)
      {
        IEntityMeta entityMeta = GetCustomFieldMeta(customFieldMetas, field);
        if (entityMeta == null)
        {
          switch (field)
          {
            case IndexConstants.DateAddedField:
            case IndexConstants.DateModifiedField:
              DateTime value = DateTools.StringToDate(document.Get(field));
              result.Fields.Add(new ResultField(field, value));
              break;
            case IndexConstants.CommentField:
              string s1 = document.Get(field);
              result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
              break;
            // Phone numbers are stored as a line-separated list and are reformatted one number at
            // a time by FormatPhoneNumbers.
            case IndexConstants.PhoneNumber:
              string phoneNumberValue = document.Get(field);
              string result1 = FormatPhoneNumbers(phoneNumberValue);
              result.Fields.Add(new ResultField(field, result1));
              break;
            default:
              string content = document.Get(field);
              result.Fields.Add(new ResultField(field, content));
              break;
          }
        }
        else
        {
          ResultField resultField = GetResultField(document, field, entityMeta.DataType);
          result.Fields.Add(resultField);
        }
      }

      return result;
    }

    /// <summary>
    /// Converts a custom field according to the index field type that IndexUtils maps from the meta
    /// data type. Convert returns 0 for a null string, so a missing numeric field yields 0. Any
    /// type this switch does not cover throws ArgumentOutOfRangeException, which the private Search
    /// catches.
    /// </summary>
    private ResultField GetResultField(Document document, string field, DataType dataType)
    {
      switch (IndexUtils.GetIndexFieldType(dataType))
      {
        case IndexFieldType.Int:
          return new ResultField(field, Convert.ToInt32(document.Get(field)));
        case IndexFieldType.Long:
          return new ResultField(field, Convert.ToInt64(document.Get(field)));
        case IndexFieldType.Float:
          return new ResultField(field, Convert.ToSingle(document.Get(field)));
        case IndexFieldType.Double:
          return new ResultField(field, Convert.ToDouble(document.Get(field)));
        case IndexFieldType.Date:
        case IndexFieldType.Time:
        case IndexFieldType.DateTime:
          {
            string stringValue = document.Get(field);
            // A missing or empty date-like custom field becomes DateTime.MinValue instead of being
            // passed to the DateTools parser.
            return (string.IsNullOrEmpty(stringValue)) ? new ResultField(field, DateTime.MinValue) : 
                new ResultField(field, DateTools.StringToDate(stringValue));
          }
        case IndexFieldType.String:
          return new ResultField(field, document.Get(field));
      }

      throw new ArgumentOutOfRangeException();
    }

    private IEntityMeta GetCustomFieldMeta(IEnumerable<IEntityMeta> entityMetas, string field)
    {
      // Returns the first definition whose Name equals the field with ordinal, case-sensitive
      // comparison. When two definitions share a name, the first wins; when none matches, the
      // result is null and the built-in handling applies.
      return entityMetas.FirstOrDefault(entityMeta => entityMeta.Name == field);
    }

    /// <summary>
    /// Mirrors the company converter but reads contact meta definitions. These are likewise
    /// reloaded once per hit, and they take precedence over the built-in field names.
    /// </summary>
    private Result GetContactResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };
      IList<ContactMeta> contactMetas = m_contactMetaDao.LoadAll(false);
      var customFieldMetas = contactMetas.Cast<IEntityMeta>().ToList();
      foreach (string field in fields)
      {
        IEntityMeta entityMeta = GetCustomFieldMeta(customFieldMetas, field);
        if (entityMeta == null)
        {
          switch (field)
          {
            case IndexConstants.DateAddedField:
            case IndexConstants.DateModifiedField:
              DateTime value = DateTools.StringToDate(document.Get(field));
              result.Fields.Add(new ResultField(field, value));
              break;
            case IndexConstants.CommentField:
              string s1 = document.Get(field);
              result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
              break;
            case IndexConstants.PhoneNumber:
              string phoneNumberValue = document.Get(field);
              string result1 = FormatPhoneNumbers(phoneNumberValue);
              result.Fields.Add(new ResultField(field, result1));
              break;
            default:
              string content = document.Get(field);
              result.Fields.Add(new ResultField(field, content));
              break;
          }
        }
        else
        {
          ResultField resultField = GetResultField(document, field, entityMeta.DataType);
          result.Fields.Add(resultField);
        }
      }

      return result;
    }

    /// <summary>
    /// Project results add due and start dates, a float percent complete, and the priority, status
    /// and "Category" values stored as Guid strings. As with companies, custom definitions are
    /// loaded on each call and take precedence.
    /// </summary>
    private Result GetProjectResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      IList<ProjectMeta> projectMetas = m_projectMetaDao.LoadAll(false);
      List<IEntityMeta> customFieldMetas = projectMetas.Cast<IEntityMeta>().ToList();
      foreach (string field in fields)
      {
        IEntityMeta entityMeta = GetCustomFieldMeta(customFieldMetas, field);
        if (entityMeta == null)
        {
          switch (field)
          {
            case IndexConstants.DateAddedField:
            case IndexConstants.DateModifiedField:
            case IndexConstants.DueDate:
            case IndexConstants.StartDate:
              DateTime value = DateTools.StringToDate(document.Get(field));
              result.Fields.Add(new ResultField(field, value));
              break;
            case IndexConstants.PercentComplete:
              // Convert.ToSingle parses with the current thread culture, so the decimal separator
              // expected in the stored string depends on that culture.
              float percentage = Convert.ToSingle(document.Get(field));
              result.Fields.Add(new ResultField(field, percentage));
              break;
            case IndexConstants.Priority:
              // new Guid throws on a null or malformed value, and the private Search turns that
              // into an empty result for projects.
              var priorityId = new Guid(document.Get(field));
              result.Fields.Add(new ResultField(field, priorityId));
              break;
            case IndexConstants.Status:
              var statusId = new Guid(document.Get(field));
              result.Fields.Add(new ResultField(field, statusId));
              break;
            case "Category":
              var categoryId = new Guid(document.Get(field));
              result.Fields.Add(new ResultField(field, categoryId));
              break;
            case IndexConstants.CommentField:
              string s1 = document.Get(field);
              result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
              break;
            default:
              string content = document.Get(field);
              result.Fields.Add(new ResultField(field, content));
              break;
          }
        }
        else
        {
          ResultField resultField = GetResultField(document, field, entityMeta.DataType);
          result.Fields.Add(resultField);
        }
      }

      return result;
    }

    /// <summary>
    /// Email results parse the date, the size as a long, the attachment flag and the importance
    /// under the key "Importantce". The body and comment are trimmed.
    /// </summary>
    private static Result GetEmailResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.DateField:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.SizeField:
            long sizeValue = Convert.ToInt64(document.Get(field));
            result.Fields.Add(new ResultField(field, sizeValue));
            break;
          case IndexConstants.HasAttachmentField:
            // Only the exact lowercase string "true" counts as true, so "True", "1" or a missing
            // field all give false.
            bool hasAttachmentValue = document.Get(field) == "true";
            result.Fields.Add(new ResultField(field, hasAttachmentValue));
            break;
          case "Importantce":
            // Enum.Parse here ignores case and also accepts numeric strings. A value that is
            // neither a member name nor a number throws, which empties the email result.
            var importance = (Importance)Enum.Parse(
              typeof(Importance), document.Get(field), true);
            result.Fields.Add(new ResultField(field, importance));
            break;
          case IndexConstants.BodyField:
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Calendar results parse four date fields and two enums, and trim the body and comment.
    /// </summary>
    private static Result GetCalendarResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.StartTimeField:
          case IndexConstants.EndTimeField:
          case IndexConstants.DateAddedField:
          case IndexConstants.DateModifiedField:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.Status:
            // The same Status field name is parsed as MeetingStatus here but as CallState in the
            // phone converter, so the meaning of a field name depends on the type's index.
            var meetingStatus = (MeetingStatus)Enum.Parse(
              typeof(MeetingStatus), document.Get(field), true);
            result.Fields.Add(new ResultField(field, meetingStatus));
            break;
          case IndexConstants.Type:
            var calendarType = (CalendarType)Enum.Parse(
              typeof(CalendarType), document.Get(field), true);
            result.Fields.Add(new ResultField(field, calendarType));
            break;
          case IndexConstants.BodyField:
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Note results parse only the added and modified dates; the body and comment are trimmed and
    /// every other field is returned raw.
    /// </summary>
    private static Result GetNoteResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.DateAddedField:
          case IndexConstants.DateModifiedField:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.BodyField:
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Task results parse the start and end dates and a float percent complete. Only the body is
    /// trimmed, since there is no comment case here.
    /// </summary>
    private static Result GetTaskResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.StartDateField:
          case IndexConstants.EndDateField:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.PercentComplete:
            float percentage = Convert.ToSingle(document.Get(field));
            result.Fields.Add(new ResultField(field, percentage));
            break;
          case IndexConstants.BodyField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Bulk email results parse a timestamp, three Guid references, three flags and two EntityType
    /// enums. All other fields are returned as stored.
    /// </summary>
    private static Result GetBulkEmailResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.Timestamp:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.BulkEmailEntityId:
          case IndexConstants.EmailId:
          case IndexConstants.EntityId:
            var idValue = new Guid(document.Get(field));
            result.Fields.Add(new ResultField(field, idValue));
            break;
          case IndexConstants.IsRead:
          case IndexConstants.IsReply:
          case IndexConstants.IsSendOut:
            // These flags follow the same rule as the email attachment flag: only "true" gives
            // true.
            bool hasAttachmentValue = document.Get(field) == "true";
            result.Fields.Add(new ResultField(field, hasAttachmentValue));
            break;
          case IndexConstants.BulkEmailEntityType:
          case IndexConstants.EntityTypeField:
            var entityType = (EntityType)Enum.Parse(
              typeof(EntityType), document.Get(field), true);
            result.Fields.Add(new ResultField(field, entityType));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Recording results parse the start and end times, an int duration and a RecordingType enum,
    /// and trim the comment.
    /// </summary>
    private static Result GetRecordingResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.StartTimeField:
          case IndexConstants.EndTimeField:
            DateTime dateTimeValue = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, dateTimeValue));
            break;
          case IndexConstants.Duration:
            // Convert.ToInt32 returns 0 for a missing field but throws on non-numeric text, which
            // would discard this type's page.
            int intValue = Convert.ToInt32(document.Get(field));
            result.Fields.Add(new ResultField(field, intValue));
            break;
          case IndexConstants.Type:
            var recordingType = (RecordingType)Enum.Parse(
              typeof(RecordingType), document.Get(field), true);
            result.Fields.Add(new ResultField(field, recordingType));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Document results parse the added and modified dates and a long size, and trim the comment.
    /// </summary>
    private static Result GetDocumentResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.DateAddedField:
          case IndexConstants.DateModifiedField:
            DateTime dateValue = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, dateValue));
            break;
          case IndexConstants.SizeField:
            long intValue = Convert.ToInt64(document.Get(field));
            result.Fields.Add(new ResultField(field, intValue));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Scan results parse only the date added as a date, so a requested modified date would come
    /// back as its raw stored string through the default branch.
    /// </summary>
    private static Result GetScanResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.DateAddedField:
            DateTime dateValue = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, dateValue));
            break;
          case IndexConstants.SizeField:
            long intValue = Convert.ToInt64(document.Get(field));
            result.Fields.Add(new ResultField(field, intValue));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Phone results parse the call times, an int duration, the call state and the direction, and
    /// trim the comment.
    /// </summary>
    private static Result GetPhoneResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.StartTimeField:
          case IndexConstants.EndTimeField:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.Duration:
            int intValue = Convert.ToInt32(document.Get(field));
            result.Fields.Add(new ResultField(field, intValue));
            break;
          case IndexConstants.Status:
            var callState = (CallState)Enum.Parse(
              typeof(CallState), document.Get(field), true);
            result.Fields.Add(new ResultField(field, callState));
            break;
          case IndexConstants.Direction:
            var itemDirection = (ItemDirection)Enum.Parse(
              typeof(ItemDirection), document.Get(field), true);
            result.Fields.Add(new ResultField(field, itemDirection));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Fax results parse the direction, the date and the page count, and trim the comment.
    /// </summary>
    private static Result GetFaxResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.Direction:
            var itemDirection = (ItemDirection)Enum.Parse(
              typeof(ItemDirection), document.Get(field), true);
            result.Fields.Add(new ResultField(field, itemDirection));
            break;
          case IndexConstants.DateField:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.Pages:
            int intValue = Convert.ToInt32(document.Get(field));
            result.Fields.Add(new ResultField(field, intValue));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Opportunity results parse the classification enum, the expiry date, an int probability and a
    /// float sale amount. Four reference fields are stored as Guid strings.
    /// </summary>
    private static Result GetOpportunityResult(IList<string> fields, Document document)
    {
      var id = Guid.Parse(document.Get(IndexConstants.IdField));
      var result = new Result { Id = id };

      foreach (string field in fields)
      {
        switch (field)
        {
          case IndexConstants.Classification:
            // Enum parsing here goes through the shared utility rather than Enum.Parse.
            var classification = 
                Common.Utilities.ParseEnum<OpportunityClassification>(document.Get(field));
            result.Fields.Add(new ResultField(field, classification));
            break;
          case IndexConstants.ExpiryDate:
            DateTime value = DateTools.StringToDate(document.Get(field));
            result.Fields.Add(new ResultField(field, value));
            break;
          case IndexConstants.Probability:
            int intValue = Convert.ToInt32(document.Get(field));
            result.Fields.Add(new ResultField(field, intValue));
            break;
          case IndexConstants.SaleAmount:
            float floatValue = Convert.ToSingle(document.Get(field));
            result.Fields.Add(new ResultField(field, floatValue));
            break;
          case IndexConstants.CommentField:
            string s1 = document.Get(field);
            result.Fields.Add(new ResultField(field, (s1 == null) ? null : s1.Trim()));
            break;
          case IndexConstants.Stage:
          case IndexConstants.Type:
          case IndexConstants.Currency:
          case IndexConstants.Campaign:
            // Stage, type, currency and campaign are each stored as a Guid string, and new Guid
            // throws on a null or malformed value.
            var idValue = new Guid(document.Get(field));
            result.Fields.Add(new ResultField(field, idValue));
            break;
          default:
            string content = document.Get(field);
            result.Fields.Add(new ResultField(field, content));
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Reformats a newline-separated list of phone numbers and joins the results with the platform
    /// line break. A null input returns null.
    /// </summary>
    private string FormatPhoneNumbers(string phoneNumberValue)
    {
      if (phoneNumberValue == null)
        return null;
      // Splitting on both CR and LF and dropping empty entries handles any line-ending style. For
      // example, "a\r\n\r\nb" yields just "a" and "b".
      string[] phoneNumbers = phoneNumberValue.Split(new [] { '\r', '\n'}, 
        StringSplitOptions.RemoveEmptyEntries);
      var sb = new StringBuilder();
      foreach (string phoneNumber in phoneNumbers)
      {
        string number;
        string countryCode;
        string areaCode;
        string localNumber;
        string extension;
        bool isInternational;
        // Only the returned string is kept; all the out values are discarded.
        string result = Library.CommonLibrary.Format.ParsePhoneNumber(phoneNumber,
                    out number,
                    out countryCode, out areaCode,
                    out localNumber, out extension, out isInternational);
        sb.AppendLine(result);
      }
      // Drops the line end that AppendLine adds after the last number ("\r\n" on Windows). For
      // example, "A\r\nB\r\n" becomes "A\r\nB". When no numbers were parsed, the
      // builder is empty and the result is an empty string rather than a negative-length call.
      return (sb.Length > 0) ? sb.ToString(0, sb.Length - Environment.NewLine.Length) : string.Empty;
    }

    /// <summary>
    /// Returning null gives the remoting object an infinite lease, so the runtime does not
    /// disconnect it after a period of idleness.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      return null;
    }
  }
}
