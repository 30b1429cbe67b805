/*
 * Defines the request and response shapes of the search service. A SearchRequest carries paging
 * and per-kind field choices in SearchOptions, plus either a simple word search or an advanced
 * tree of Conditions, and IsAdvancedSearch picks between the two. Results come back as a
 * SearchResponse keyed by ResultType. Each SearchResult holds one page of Result rows, whose
 * fields are name and value pairs read from index fields such as those named in IndexConstants.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Search
{
    /// <summary>The kinds of record a search covers; a set of flags, each kind with its own index folder.</summary>
    [Flags]
    public enum ResultType : long
    {
        /// <summary>
        /// The long base type is needed because Contract (bit 31) and Employee (bit 32) do not fit
        /// a positive int. Kinds combine with |; for example, Contact | Company is 6.
        /// </summary>
        None = 0,
        Category = 1L << 0, Contact = 1L << 1, Company = 1L << 2, Project = 1L << 3, Email = 1L << 4,
        Calendar = 1L << 5, Note = 1L << 6, Recording = 1L << 7, Document = 1L << 8, Scan = 1L << 9,
        Phone = 1L << 10, Fax = 1L << 11, Task = 1L << 12, BulkEmail = 1L << 13, Opportunity = 1L << 14,
        Job = 1L << 15, Call = 1L << 16, ContactForm = 1L << 17, WebForm = 1L << 18, ExpressFaxForm = 1L << 19,
        Entity = 1L << 20, Appointment = 1L << 21, Event = 1L << 22, Message = 1L << 23, Meeting = 1L << 24,
        Quote = 1L << 25, Order = 1L << 26, Invoice = 1L << 27, ProductOrService = 1L << 28, Discount = 1L << 29,
        ContractPackage = 1L << 30, Contract = 1L << 31, Employee = 1L << 32
    }

    public enum DateRange { None, Today, Yesterday, ThisWeek, LastWeek, ThisMonth, LastMonth, ThisYear, LastYear, Customize }

    public enum BinaryOperator { And, Or }

    public enum RelationalOperator
    {
        Contains, DoesNotContain, Is, IsNot, IsLessThan, IsLessThanOrEqualTo, IsGreaterThan, IsGreaterThanOrEqualTo, IsSelected
    }

    /// <summary>One node of an advanced search: a group of conditions joined by an operator, or one field test.</summary>
    [Serializable]
    public class Condition
    {
        /// <summary>
        /// Starts with an empty list, so a new node is a field test until a child is added.
        /// </summary>
        public Condition() { GroupConditions = new List<Condition>(); }

        public ResultType Type { get; set; }
        public BinaryOperator GroupOperator { get; set; }
        public IList<Condition> GroupConditions { get; set; }
        /// <summary>
        /// Derived, not stored: a null or empty GroupConditions makes the node a field test, so
        /// emptying a group turns it into one.
        /// </summary>
        public bool IsGroupCondition { get { return GroupConditions != null && GroupConditions.Count > 0; } }
        public string Field { get; set; }
        public RelationalOperator Operator { get; set; }
        public object Value { get; set; }

        /// <summary>For IsSelected: the kind and id of the related entity.</summary>
        public EntityType ValueType { get; set; }
        public Guid ValueId { get; set; }
    }

    [Serializable]
    public class SearchOptions
    {
        public SearchOptions()
        {
            // Twenty results per page unless changed; PageNumber starts at 0.
            PageSize = 20;
            FieldNames = new Dictionary<ResultType, IList<string>>();
        }

        public Guid UserId { get; set; }
        public ResultType Type { get; set; }
        public int PageSize { get; set; }
        public int PageNumber { get; set; }
        public DateRange DateRange { get; set; }
        public int LastNumberOfDays { get; set; }

        /// <summary>The index fields returned for each kind.</summary>
        public IDictionary<ResultType, IList<string>> FieldNames { get; set; }
    }

    [Serializable]
    public class SimpleSearch
    {
        public string SearchString { get; set; }

        /// <summary>The words of the search string.</summary>
        public IList<string> KeyWords
        {
            // Splits on spaces and tabs only and drops empty pieces, so "  acme\tsales " gives
            // ["acme", "sales"] and a null string gives no words. The list is a fresh array on
            // each read, so calling Add on it throws NotSupportedException, and changes to it
            // never reach SearchString.
            get { return (SearchString ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries); }
        }
    }

    [Serializable]
    public class AdvancedSearch
    {
        public AdvancedSearch() { Conditions = new List<Condition>(); }
        public IList<Condition> Conditions { get; set; }
    }

    [Serializable]
    public class SearchRequest
    {
        public SearchRequest() { SearchOptions = new SearchOptions(); }

        public SearchOptions SearchOptions { get; set; }
        public SimpleSearch SimpleSearch { get; set; }
        public AdvancedSearch AdvancedSearch { get; set; }
        /// <summary>
        /// Only AdvancedSearch is checked, so a request with both searches set counts as advanced.
        /// </summary>
        public bool IsAdvancedSearch { get { return AdvancedSearch != null; } }
    }

    [Serializable]
    public class ResultField
    {
        public ResultField(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Private setters fix a field's name and value once it is built.
        /// </summary>
        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    [Serializable]
    public class Result
    {
        public Result() { Fields = new List<ResultField>(); }
        public Guid Id { get; set; }
        /// <summary>
        /// The list itself cannot be replaced, only filled.
        /// </summary>
        public IList<ResultField> Fields { get; private set; }
    }

    /// <summary>One page of the hits of one kind, with the total number of hits.</summary>
    [Serializable]
    public class SearchResult
    {
        public SearchResult() { Results = new List<Result>(); }
        public ResultType Type { get; set; }
        public int PageNumber { get; set; }
        /// <summary>
        /// Total counts all hits of the kind while Results holds just one page, so Total can exceed
        /// Results.Count.
        /// </summary>
        public int Total { get; set; }
        public IList<Result> Results { get; private set; }
    }

    [Serializable]
    public class SearchResponse
    {
        public SearchResponse() { SearchResults = new Dictionary<ResultType, SearchResult>(); }
        /// <summary>
        /// Keyed by kind, so each kind appears at most once in a response.
        /// </summary>
        public IDictionary<ResultType, SearchResult> SearchResults { get; private set; }
    }

    public interface ISearchService
    {
        SearchResponse Search(SearchRequest searchRequest);
    }

    /// <summary>The names of the index fields that results are read from and sorted by.</summary>
    public static class IndexConstants
    {
        public const string IdField = "Id", NameSortField = "NameSort", FirstNameSortField = "FirstNameSort", LabelSortField = "LabelSort";
        public const string DateField = "Date", DateAddedField = "DateAdded", DateModifiedField = "DateModified";
        public const string StartTimeField = "StartTime", EndTimeField = "EndTime", StartDateField = "StartDate", EndDateField = "EndDate";
        /// <summary>
        /// StartDate and StartDateField both hold "StartDate", so either constant names the same
        /// index field.
        /// </summary>
        public const string StartDate = "StartDate", DueDate = "DueDate", ExpiryDate = "ExpiryDate", Timestamp = "Timestamp";
        public const string CommentField = "Comment", BodyField = "Body", SizeField = "Size", HasAttachmentField = "HasAttachment";
        public const string PhoneNumber = "PhoneNumber", PercentComplete = "PercentComplete", Priority = "Priority", Status = "Status";
        public const string Type = "Type", Duration = "Duration", Direction = "Direction", Pages = "Pages";
        public const string BulkEmailEntityId = "BulkEmailEntityId", BulkEmailEntityType = "BulkEmailEntityType", EmailId = "EmailId";
        public const string EntityId = "EntityId", EntityTypeField = "EntityType", IsRead = "IsRead", IsReply = "IsReply", IsSendOut = "IsSendOut";
        public const string Classification = "Classification", Probability = "Probability", SaleAmount = "SaleAmount";
        public const string Stage = "Stage", Currency = "Currency", Campaign = "Campaign";
    }

    public static class FieldNames
    {
        public static class DocumentFields
        {
            public const string Author = "Author", LastCheckIn = "LastCheckIn";
        }
    }
}
