/*
 * Builds the text and Lucene queries used to index and search records. GetIndexFieldType and
 * GetIndexType map database column types to index settings, and the Get* text helpers flatten
 * related rows into newline-separated strings. Every search query requires a Permission term equal
 * to the user id. Keyword search adds one Content wildcard per word. Advanced search walks a
 * Condition tree through GetGroupQuery and GetSingleQuery, which dispatch to the Create*Query
 * builders. Numbers are encoded with NumericUtils prefix coding, dates as DateTools millisecond
 * strings, and other values as lowercased text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.ServerCluster.Search;

using Lucene.Net.Documents;
using Lucene.Net.Search;
using Lucene.Net.Util;
using Lucene.Net.Index;

namespace PELDEBEX.ServerCluster.Index
{
    public static class IndexUtils
    {
        /// <summary>
        /// Smaller integer types share the Int field type, and Real and Money both become Double.
        /// </summary>
        public static IndexFieldType GetIndexFieldType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.TinyInt:
                case DataType.Int:
                    return IndexFieldType.Int;
                case DataType.BigInt:
                    return IndexFieldType.Long;
                case DataType.Float:
                    return IndexFieldType.Float;
                case DataType.Real:
                case DataType.Money:
                    return IndexFieldType.Double;
                case DataType.Date:
                    return IndexFieldType.Date;
                case DataType.Time:
                    return IndexFieldType.Time;
                case DataType.DateTime:
                case DataType.SmallDateTime:
                    return IndexFieldType.DateTime;
                // Any column type not listed, including text and unknown types, is indexed as a
                // string.
                default:
                    return IndexFieldType.String;
            }
        }

        public static IndexType GetIndexType(DataType dataType)
        {
            // Only Text and NText are tokenized. Every other type is indexed as one exact term.
            if (dataType == DataType.Text || dataType == DataType.NText)
                return IndexType.Analyzed;
            return IndexType.NotAnalyzed;
        }

        /// <summary>
        /// Each relation becomes one line made of its left type followed directly by its left id,
        /// with no separator. An item with no relations yields an empty string.
        /// </summary>
        public static string GetRelations(ItemType itemType, Guid itemId)
        {
            var sb = new StringBuilder();
            using (var access = Access.NewAccess("IndexDao"))
            {
                var collection = ItemRelationOps.LoadAll(access, itemType, itemId);
                foreach (var relation in collection)
                {
                    // GetSingleQuery's IsSelected case searches the Relations field with the same
                    // type-then-id concatenation, using the lowercased type name.
                    sb.AppendLine(String.Format("{0}{1}", relation.LeftType, relation.LeftId));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same text as the overload above, and it also returns each left side as an EntityBase in
        /// the same order as the lines.
        /// </summary>
        public static string GetRelations(ItemType itemType, Guid itemId, out IList<EntityBase> entities)
        {
            var sb = new StringBuilder();
            entities = new List<EntityBase>();
            using (var access = Access.NewAccess("IndexDao"))
            {
                var collection = ItemRelationOps.LoadAll(access, itemType, itemId);
                foreach (var relation in collection)
                {
                    sb.AppendLine(String.Format("{0}{1}", relation.LeftType, relation.LeftId));
                    entities.Add(new EntityBase(relation.LeftType, relation.LeftId));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get Query for keyword search
        /// </summary>
        /// <param name="userId">Login User's Id</param>
        /// <param name="keyWords">Search Key words</param>
        /// <returns></returns>
        public static Query GetQuery(Guid userId, IList<string> keyWords)
        {
            // The permission clause is MUST, so a document is returned only if it carries a
            // Permission term equal to this user id.
            var query = new BooleanQuery();
            query.Add(new TermQuery(new Term(IndexField.Permission, userId.ToString())), BooleanClause.Occur.MUST);
            // Every keyword is required. With an empty list, only the permission clause remains
            // and all documents the user may see match.
            foreach (var word in keyWords)
            {
                // Keywords are not split here, so "a b" becomes the single pattern "*a b*". A '?'
                // stays a one-character wildcard in WildcardQuery.
                query.Add(new WildcardQuery(new Term(IndexField.Content, FormatSearchString(word))), BooleanClause.Occur.MUST);
            }
            return query;
        }

        /// <summary>
        /// Get Query for advanced search
        /// </summary>
        /// <param name="userId">Login User's Id</param>
        /// <param name="condition">Root Condition</param>
        /// <returns></returns>
        public static Query GetQuery(Guid userId, Condition condition)
        {
            var allQuery = new BooleanQuery();
            allQuery.Add(new TermQuery(new Term(IndexField.Permission, userId.ToString())), BooleanClause.Occur.MUST);
            // A condition that yields no query, such as Contains with blank text, leaves only the
            // permission clause.
            Query query = condition.IsGroupCondition ? GetGroupQuery(condition.GroupOperator, condition.GroupConditions) : GetSingleQuery(condition);
            if (query != null)
                allQuery.Add(query, BooleanClause.Occur.MUST);
            return allQuery;
        }

        /// <summary>
        /// Returns null when no child produces a clause, so the caller simply leaves the group out.
        /// </summary>
        private static Query GetGroupQuery(BinaryOperator binaryOperator, IEnumerable<Condition> conditions)
        {
            var query = new BooleanQuery();
            // Every child of one group uses the same occurrence. Or becomes SHOULD, where at least
            // one child must match, and anything else becomes MUST.
            BooleanClause.Occur op = GetOperator(binaryOperator);
            bool isAvaliable = false;
            foreach (var c in conditions)
            {
                if (c.IsGroupCondition)
                {
                    var groupQuery = GetGroupQuery(c.GroupOperator, c.GroupConditions);
                    if (groupQuery != null)
                    {
                        query.Add(groupQuery, op);
                        isAvaliable = true;
                    }
                    op = GetOperator(binaryOperator);
                }
                var singleQuery = GetSingleQuery(c);
                if (singleQuery != null)
                {
                    isAvaliable = true;
                    query.Add(singleQuery, op);
                }
            }
            // For example, an Or group of "Name contains ann" and "City is paris" gives two SHOULD
            // clauses, and a document matching either one is returned.
            return isAvaliable ? query : null;
        }

        private static BooleanClause.Occur GetOperator(BinaryOperator binaryOperator)
        {
            // Only Or maps to SHOULD. Every other operator value, And included, becomes MUST.
            return binaryOperator == BinaryOperator.Or ? BooleanClause.Occur.SHOULD : BooleanClause.Occur.MUST;
        }

        private static Query GetSingleQuery(Condition condition)
        {
            Query result = null;
            // A null value, or an operator outside the switch, leaves the result null and the
            // condition is ignored.
            if (condition.Operator != RelationalOperator.IsSelected && condition.Value != null)
            {
                switch (condition.Operator)
                {
                    case RelationalOperator.Contains:
                        result = CreateContainQuery(condition.Field, condition.Value.ToString());
                        break;
                    case RelationalOperator.DoesNotContain:
                        result = CreateDoesNotContainQuery(condition.Field, condition.Value.ToString());
                        break;
                    case RelationalOperator.Is:
                        result = CreateEqualQuery(condition.Field, condition.Value);
                        break;
                    case RelationalOperator.IsNot:
                        result = CreateNotEqualQuery(condition.Field, condition.Value);
                        break;
                    case RelationalOperator.IsLessThan:
                        // Less-than: the lower bound is left open and the value itself is
                        // excluded.
                        result = CreateRangeQuery(condition.Field, null, condition.Value, true, false);
                        break;
                    case RelationalOperator.IsLessThanOrEqualTo:
                        result = CreateRangeQuery(condition.Field, null, condition.Value, true, true);
                        break;
                    case RelationalOperator.IsGreaterThan:
                        // Greater-than: the upper bound is left open and the value itself is
                        // excluded. For an integer 5, this becomes NewIntRange(field, 5,
                        // Int32.MaxValue, false, true).
                        result = CreateRangeQuery(condition.Field, condition.Value, null, false, true);
                        break;
                    case RelationalOperator.IsGreaterThanOrEqualTo:
                        result = CreateRangeQuery(condition.Field, condition.Value, null, true, true);
                        break;
                }
            }
            // IsSelected ignores Value and matches a relation term built from the lowercased
            // ValueType name followed by ValueId.
            if (condition.Operator == RelationalOperator.IsSelected)
            {
                var type = condition.ValueType.ToString().ToLower();
                result = new TermQuery(new Term(IndexField.Relations, String.Format("{0}{1}", type, condition.ValueId)));
            }
            return result;
        }

        /// <summary>
        /// Returns null when the result type has no date field or when DateRange is None, so
        /// callers must allow for no date filter.
        /// </summary>
        public static Query GetDateRangeQuery(ResultType type, SearchOptions searchOptions)
        {
            string field;
            switch (type)
            {
                case ResultType.Note:
                case ResultType.Call:
                case ResultType.Email:
                    field = IndexField.DateModified;
                    break;
                case ResultType.Document:
                case ResultType.ContactForm:
                case ResultType.WebForm:
                case ResultType.ExpressFaxForm:
                    field = IndexField.DateAdded;
                    break;
                case ResultType.Entity:
                    field = IndexField.DateAdded;
                    break;
                //appointment
                case ResultType.Appointment:
                    field = IndexField.Date;
                    break;
                //event
                case ResultType.Event:
                    field = IndexField.Date;
                    break;
                case ResultType.Message:
                case ResultType.Recording:
                    field = IndexField.StartTime;
                    break;
                case ResultType.Meeting:
                    field = IndexField.StartDate;
                    break;
                case ResultType.Task:
                    field = IndexField.ExpiryDate;
                    break;
                // Result types not listed have no date field to filter on.
                default:
                    field = null;
                    break;
            }
            if (field == null)
                return null;

            DateTime dateMin;
            DateTime dateMax;
            // DayOfWeek counts from Sunday as 0, so weeks here start on Sunday. All dates are UTC
            // calendar days.
            int weekDay = (int)(DateTime.UtcNow.Date.DayOfWeek);
            int monthDay = DateTime.UtcNow.Day;
            switch (searchOptions.DateRange)
            {
                case DateRange.None:
                    return null;
                case DateRange.Today:
                    dateMin = DateTime.UtcNow.Date;
                    dateMax = dateMin.AddDays(1);
                    break;
                case DateRange.Yesterday:
                    dateMin = DateTime.UtcNow.Date.AddDays(-1);
                    dateMax = dateMin.AddDays(1);
                    break;
                // On a Wednesday, weekDay is 3. The range starts at Sunday's midnight three days
                // back and ends at tomorrow's midnight.
                case DateRange.ThisWeek:
                    dateMin = DateTime.UtcNow.Date.AddDays(-weekDay);
                    dateMax = DateTime.UtcNow.Date.AddDays(1);
                    break;
                // Covers the seven days that end at this week's Sunday. On a Wednesday, that is
                // from 10 days back up to 3 days back.
                case DateRange.LastWeek:
                    dateMin = DateTime.UtcNow.Date.AddDays(-weekDay - 7);
                    dateMax = DateTime.UtcNow.Date.AddDays(-weekDay);
                    break;
                case DateRange.ThisMonth:
                    // On the 15th, AddDays(-14) gives the 1st of this month.
                    dateMin = DateTime.UtcNow.Date.AddDays(-monthDay+1);
                    dateMax = DateTime.UtcNow.Date.AddDays(1);
                    break;
                case DateRange.LastMonth:
                    // The upper bound is the 1st of this month and the lower bound is the 1st of
                    // the month before. This also works for months of different lengths.
                    dateMax = DateTime.UtcNow.Date.AddDays(-monthDay + 1);
                    dateMin = dateMax.AddMonths(-1);
                    break;
                case DateRange.ThisYear:
                    dateMin = new DateTime(DateTime.UtcNow.Year, 1, 1);
                    dateMax = DateTime.UtcNow.Date.AddDays(1);
                    break;
                case DateRange.LastYear:
                    dateMin = new DateTime(DateTime.UtcNow.Year - 1, 1, 1);
                    dateMax = new DateTime(DateTime.UtcNow.Year, 1, 1);
                    break;
                case DateRange.Customize:
                    // LastNumberOfDays 7 gives today plus the six days before. A value of 0 makes
                    // the minimum equal to the maximum, and with the maximum excluded, nothing can
                    // match.
                    dateMin = DateTime.UtcNow.Date.AddDays(-searchOptions.LastNumberOfDays + 1);
                    dateMax = DateTime.UtcNow.Date.AddDays(1);
                    break;
                default:
                    // Thrown for a DateRange value that this switch does not handle.
                    throw new ArgumentOutOfRangeException();
            }
            // Every date range is half-open, [dateMin, dateMax), so midnight at the end belongs to
            // the next period.
            return CreateRangeQuery(field, dateMin, dateMax, true, false);
        }

        private static Query CreateRangeQuery(string field, object min, object max, bool includeMin, bool includeMax)
        {
            // The bound type is taken from whichever bound is not null. If both are null,
            // max.GetType() throws. A non-null bound of a different type makes the cast below
            // throw.
            Type t = (min == null) ? max.GetType() : min.GetType();
            Query q;
            if (t == typeof(Int32))
            {
                // An open end becomes the type's extreme value, so NumericRangeQuery needs the
                // field to be indexed with Lucene's numeric encoding.
                q = NumericRangeQuery.NewIntRange(field, min == null ? Int32.MinValue : (int)min, max == null ? Int32.MaxValue : (int)max, includeMin, includeMax);
            }
            else if (t == typeof(Int64))
            {
                q = NumericRangeQuery.NewLongRange(field, min == null ? Int64.MinValue : (long)min, max == null ? Int64.MaxValue : (long)max, includeMin, includeMax);
            }
            else if (t == typeof(float))
            {
                q = NumericRangeQuery.NewFloatRange(field, min == null ? Single.MinValue : (float)min, max == null ? Single.MaxValue : (float)max, includeMin, includeMax);
            }
            else if (t == typeof(double))
            {
                q = NumericRangeQuery.NewDoubleRange(field, min == null ? Double.MinValue : (double)min, max == null ? Double.MaxValue : (double)max, includeMin, includeMax);
            }
            else if (t == typeof(DateTime))
            {
                // DateTools renders dates as fixed-width digit strings, so string order matches
                // time order.
                var from = DateTools.DateToString(min == null ? DateTime.MinValue : (DateTime)min, DateTools.Resolution.MILLISECOND);
                var to = DateTools.DateToString(max == null ? DateTime.MaxValue : (DateTime)max, DateTools.Resolution.MILLISECOND);
                q = new TermRangeQuery(field, from, to, includeMin, includeMax);
            }
            else
            {
                // Other types, such as short or decimal, are compared as lowercased strings, so
                // the order is lexicographic: "10" sorts before "9". A null bound leaves that end
                // of the TermRangeQuery open.
                q = new TermRangeQuery(field, min == null ? null : min.ToString().ToLower(), max == null ? null : max.ToString().ToLower(), includeMin, includeMax);
            }
            return q;
        }


        private static Query CreateEqualQuery(string field, object value)
        {
            Type t = value.GetType();
            string valueStr;
            if (t == typeof(Int32))
            {
                // The value is encoded the same way as a numeric range bound, so equality is a
                // single exact term on that field.
                valueStr = NumericUtils.IntToPrefixCoded((Int32)value);
            }
            else if (t == typeof(Int64))
            {
                valueStr = NumericUtils.LongToPrefixCoded((Int64)value);
            }
            else if (t == typeof(float))
            {
                valueStr = NumericUtils.FloatToPrefixCoded((float)value);
            }
            else if (t == typeof(double))
            {
                valueStr = NumericUtils.DoubleToPrefixCoded((double)value);
            }
            else if (t == typeof(DateTime))
            {
                // Only an exact millisecond value matches. A date with a different time of day on
                // the same day does not.
                valueStr = DateTools.DateToString((DateTime)value, DateTools.Resolution.MILLISECOND);
            }
            else
            {
                //need exact match
                valueStr = value.ToString().ToLower();
            }
        
            // A value that has spaces matches either the whole value as one term, or one MUST term
            // per word, so "new york" can also match with both "new" and "york" in the field.
            // Repeated spaces are dropped by RemoveEmptyEntries.
            if (valueStr.IndexOf(' ') > -1)
            {
                // For example, "new  york" splits into ["new", "york"].
                var subStr = valueStr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var query = new BooleanQuery();
                foreach (var str in subStr)
                {
                  query.Add(new TermQuery(new Term(field, str)), BooleanClause.Occur.MUST);
                }
                var either = new BooleanQuery();
                either.Add(new TermQuery(new Term(field, valueStr)), BooleanClause.Occur.SHOULD);
                either.Add(query, BooleanClause.Occur.SHOULD);
                return either;
            }
            return new TermQuery(new Term(field, valueStr));
        }

        private static Query CreateNotEqualQuery(string field, object value)
        {
            var query = new BooleanQuery();
            // A BooleanQuery made only of MUST_NOT clauses matches nothing in Lucene, so match-all
            // is required first as the set to subtract from.
            query.Add(new MatchAllDocsQuery(), BooleanClause.Occur.MUST);
            Type t = value.GetType();
            string valueStr;
            if (t == typeof(Int32))
            {
                valueStr = NumericUtils.IntToPrefixCoded((Int32)value);
            }
            else if (t == typeof(Int64))
            {
                valueStr = NumericUtils.LongToPrefixCoded((Int64)value);
            }
            else if (t == typeof(float))
            {
                valueStr = NumericUtils.FloatToPrefixCoded((float)value);
            }
            else if (t == typeof(double))
            {
                valueStr = NumericUtils.DoubleToPrefixCoded((double)value);
            }
            else if (t == typeof(DateTime))
            {
                valueStr = DateTools.DateToString((DateTime)value, DateTools.Resolution.MILLISECOND);
            }
            else
            {
                //need exact match
                valueStr = value.ToString().ToLower();
                // A spaced value also excludes whatever the equality query for it would match,
                // whether the field holds it as one term or as separate words.
                if (valueStr.IndexOf(' ') > -1)
                {
                    // The string is already lowercased, so CreateEqualQuery takes its string
                    // branch. This removes documents holding the whole phrase or all of its words.
                    query.Add(CreateEqualQuery(field, valueStr), BooleanClause.Occur.MUST_NOT);
                }

            }
            query.Add(new TermQuery(new Term(field, valueStr)), BooleanClause.Occur.MUST_NOT);
            return query;
        }

        /// <summary>
        /// Returns null for null, empty or whitespace-only text, and GetSingleQuery then drops the
        /// condition.
        /// </summary>
        private static Query CreateContainQuery(string field, string value)
        {
            var query = new BooleanQuery();
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
                return null;
            // The text is split on spaces and common punctuation. Each piece must appear as a
            // substring, so "foo-bar.baz" needs *foo*, *bar* and *baz*.
            var separators = new[] { ' ', '~', '`', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '_', '+', '=', '{', '}', '[', ']', '|', '\\', ':', ';', '\'', '"', ',', '.', '<', '>', '/', '?' };
            var words = new List<string>(value.Split(separators));
            bool isAvailable = false;
            foreach (var word in words)
            {
                if (!string.IsNullOrEmpty(word.Trim()))
                {
                    // Text made only of separators, such as "--", adds no clause, and the method
                    // returns null.
                    query.Add(new WildcardQuery(new Term(field, FormatSearchString(word))), BooleanClause.Occur.MUST);
                    isAvailable = true;
                }
            }
            return isAvailable ? query : null;
        }


        private static Query CreateDoesNotContainQuery(string field, string value)
        {
            var query = new BooleanQuery();
            // Match-all is needed for the same reason as in CreateNotEqualQuery.
            query.Add(new MatchAllDocsQuery(), BooleanClause.Occur.MUST);
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
                return null;
            var separators = new[] { ' ', '~', '`', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '_', '+', '=', '{', '}', '[', ']', '|', '\\', ':', ';', '\'', '"', ',', '.', '<', '>', '/', '?' };
            var words = new List<string>(value.Split(separators));
            bool isAvailable = false;
            foreach (var word in words)
            {
                if (!string.IsNullOrEmpty(word.Trim()))
                {
                    // Each word is excluded on its own. "foo bar" removes documents containing
                    // either foo or bar, not only those containing both.
                    query.Add(new WildcardQuery(new Term(field, FormatSearchString(word))), BooleanClause.Occur.MUST_NOT);
                    isAvailable = true;
                }
            }
            return isAvailable ? query : null;
        }

        public static string FormatSearchString(string searchString)
        {
            // The text is trimmed of spaces and asterisks at both ends, inner asterisks become
            // spaces, it is lowercased, and then wrapped in asterisks. " *Ab*c* " becomes "*ab
            // c*".
            return String.Format("*{0}*", searchString.Trim(new[] { ' ', '*' }).Replace('*', ' ').ToLower());
        }

        /// <summary>
        /// Each address contributes one line. A null postal code gives an empty line, and no
        /// addresses gives an empty string. The getters below follow the same pattern.
        /// </summary>
        public static string GetZipCode(IEnumerable<PostAddress> postAddresses)
        {
            var sb = new StringBuilder();
            foreach (var address in postAddresses)
            {
                sb.AppendLine(address.PostalCode);
            }
            return sb.ToString();
        }

        public static string GetCountry(IEnumerable<PostAddress> postAddresses)
        {
            var sb = new StringBuilder();
            foreach (var address in postAddresses)
            {
                sb.AppendLine(address.Country);
            }
            return sb.ToString();
        }

        public static string GetState(IEnumerable<PostAddress> postAddresses)
        {
            var sb = new StringBuilder();
            foreach (var address in postAddresses)
            {
                sb.AppendLine(address.Province);
            }
            return sb.ToString();
        }

        public static string GetCity(IEnumerable<PostAddress> postAddresses)
        {
            IList<string> cities = new List<string>();
            var sb = new StringBuilder();
            foreach (var address in postAddresses)
            {
                cities.Add(address.City);
                sb.AppendLine(address.City);
            }
            return sb.ToString();
        }

        public static string GetStreet(IEnumerable<PostAddress> postAddresses)
        {
            var sb = new StringBuilder();
            foreach (var address in postAddresses)
            {
                sb.AppendLine(address.Street);
            }
            return sb.ToString();
        }

        public static string GetExtension(IEnumerable<PhoneNumber> phoneNumbers)
        {
            var sb = new StringBuilder();
            foreach (var phonenumber in phoneNumbers)
            {
                sb.AppendLine(phonenumber.Extension);
            }
            return sb.ToString();
        }

        public static string GetNumber(IEnumerable<PhoneNumber> phoneNumbers)
        {
            var sb = new StringBuilder();
            foreach (var phonenumber in phoneNumbers)
            {
                sb.AppendLine(phonenumber.Number);
            }
            return sb.ToString();
        }

        public static string GetAreaCode(IEnumerable<PhoneNumber> phoneNumbers)
        {
            var sb = new StringBuilder();
            foreach (var phonenumber in phoneNumbers)
            {
                sb.AppendLine(phonenumber.AreaCode);
            }
            return sb.ToString();
        }

        public static string GetCountryCode(IEnumerable<PhoneNumber> phoneNumbers)
        {
            var sb = new StringBuilder();
            foreach (var phonenumber in phoneNumbers)
            {
                sb.AppendLine(phonenumber.CountryCode);
            }
            return sb.ToString();
        }

        public static string GetEmailAddress(IEnumerable<EmailAddress> emailAddresses)
        {
            var sb = new StringBuilder();
            foreach (var emailaress in emailAddresses)
            {
                sb.AppendLine(emailaress.Address);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only exact runs of five commas in FullNumber are replaced with a space. A null
        /// FullNumber throws.
        /// </summary>
        public static string GetPhoneNumbers(IList<PhoneNumber> phoneNumbers)
        {
            var sb = new StringBuilder();
            foreach (var phone in phoneNumbers)
            {
                sb.AppendLine((phone.FullNumber.Replace(",,,,,", " ")));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each line is whatever PostAddress.ToString returns.
        /// </summary>
        public static string GetPostAddresses(IList<PostAddress> postAddresses)
        {
            var sb = new StringBuilder();
            foreach (var address in postAddresses)
            {
                sb.AppendLine(address.ToString());
            }
            return sb.ToString();
        }

        internal static string GetCompanies(IList<string> companyNames)
        {
            var sb = new StringBuilder();
            foreach (var companyName in companyNames)
            {
                sb.AppendLine(companyName);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get Creator Name for client data
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static string GetCreator(Guid id)
        {
            // A separate database access is opened for each call, so calling this inside a loop
            // opens one access per item.
            using (var access = Access.NewAccess("ContactIndexDao"))
            {
                var user = UserOps.UserFromUserId(access, id, false);
                // Returns "First Last", or an empty string when no user is found for the id.
                return user != null ? String.Format("{0} {1}", user.FirstName, user.LastName) : String.Empty;
            }
        }
    }
}
