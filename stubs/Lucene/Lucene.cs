// Stand-in for Lucene.Net 2.9's API (outside code no registry serves in that version): the types and
// members that the search index calls, each handing on to the real Lucene.Net 4.8 (extern alias
// LuceneNet48). StandardAnalyzer(LUCENE_29) is 4.8's ClassicAnalyzer, the 2.9 StandardAnalyzer's
// successor, so that ids and "type+id" relation terms stay one token as 2.9 indexed them.
extern alias LuceneNet48;
using System;
using System.IO;
using LA = LuceneNet48::Lucene.Net.Analysis;
using LD = LuceneNet48::Lucene.Net.Documents;
using LI = LuceneNet48::Lucene.Net.Index;
using LS = LuceneNet48::Lucene.Net.Search;
using LT = LuceneNet48::Lucene.Net.Store;
using LU = LuceneNet48::Lucene.Net.Util;

namespace Lucene.Net.Util
{
    public sealed class Version
    {
        public static readonly Version LUCENE_29 = new Version();
        internal const LU.LuceneVersion Real = LU.LuceneVersion.LUCENE_48;
    }

    public static class NumericUtils
    {
        // 4.8's prefix-coded terms are 7-bit bytes, so each byte is one char of the term text.
        private static string Text(LU.BytesRef bytes)
        {
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < chars.Length; i++) chars[i] = (char)bytes.Bytes[bytes.Offset + i];
            return new string(chars);
        }

        public static string IntToPrefixCoded(int value)
        {
            var bytes = new LU.BytesRef(LU.NumericUtils.BUF_SIZE_INT32);
            LU.NumericUtils.Int32ToPrefixCoded(value, 0, bytes);
            return Text(bytes);
        }

        public static string LongToPrefixCoded(long value)
        {
            var bytes = new LU.BytesRef(LU.NumericUtils.BUF_SIZE_INT64);
            LU.NumericUtils.Int64ToPrefixCoded(value, 0, bytes);
            return Text(bytes);
        }

        public static string FloatToPrefixCoded(float value) { return IntToPrefixCoded(LU.NumericUtils.SingleToSortableInt32(value)); }

        public static string DoubleToPrefixCoded(double value) { return LongToPrefixCoded(LU.NumericUtils.DoubleToSortableInt64(value)); }
    }
}

namespace Lucene.Net.Analysis
{
    public abstract class Analyzer
    {
        internal LA.Analyzer Real;
    }
}

namespace Lucene.Net.Analysis.Standard
{
    public class StandardAnalyzer : Analyzer
    {
        public StandardAnalyzer(Util.Version version)
        {
            Real = new LuceneNet48::Lucene.Net.Analysis.Standard.ClassicAnalyzer(Util.Version.Real);
        }
    }
}

namespace Lucene.Net.Store
{
    public abstract class Directory : IDisposable
    {
        internal LT.Directory Real;

        public void Close() { Real.Dispose(); }

        public void Dispose() { Close(); }
    }

    public class FSDirectory : Directory
    {
        public static FSDirectory Open(DirectoryInfo path)
        {
            return new FSDirectory { Real = LT.FSDirectory.Open(path) };
        }
    }
}

namespace Lucene.Net.Index
{
    using Lucene.Net.Store;

    public sealed class Term
    {
        internal readonly LI.Term Real;
        public Term(string field, string text) { Real = new LI.Term(field, text); }
    }

    /// <summary>A reader; one opened for writing deletes through a 4.8 writer, committed on Close.</summary>
    public class IndexReader : IDisposable
    {
        private Directory directory;
        private LI.DirectoryReader reader;
        private LI.IndexWriter deleter;

        /// <summary>
        /// readOnly is ignored, so DeleteDocuments works on any reader here, whereas a read-only
        /// 2.9 reader throws on deletion.
        /// </summary>
        public static IndexReader Open(Directory directory, bool readOnly)
        {
            return new IndexReader { directory = directory, reader = LI.DirectoryReader.Open(directory.Real) };
        }

        internal LI.IndexReader Real { get { return reader; } }

        public int NumDocs() { return reader.NumDocs; }

        public int MaxDoc() { return reader.MaxDoc; }

        /// <summary>
        /// Deletions made through DeleteDocuments are not seen here or by NumDocs until the index
        /// is opened again, because this reader was opened before them; a 2.9 reader sees its own
        /// deletions at once.
        /// </summary>
        public bool IsDeleted(int n)
        {
            LU.IBits liveDocs = LI.MultiFields.GetLiveDocs(reader);
            return liveDocs != null && !liveDocs.Get(n);
        }

        public Documents.Document Document(int n) { return new Documents.Document(reader.Document(n)); }

        public void DeleteDocuments(Term term)
        {
            if (deleter == null)
                deleter = new LI.IndexWriter(directory.Real, new LI.IndexWriterConfig(Util.Version.Real, new LA.Core.KeywordAnalyzer()));
            deleter.DeleteDocuments(term.Real);
        }

        public void Close()
        {
            reader.Dispose();
            if (deleter != null) deleter.Dispose();
        }

        public void Dispose() { Close(); }
    }

    public class IndexWriter
    {
        private readonly LI.IndexWriter writer;

        public IndexWriter(Directory directory, Analysis.Analyzer analyzer, bool create, MaxFieldLength maxFieldLength)
        {
            var config = new LI.IndexWriterConfig(Util.Version.Real,
                new LuceneNet48::Lucene.Net.Analysis.Miscellaneous.LimitTokenCountAnalyzer(analyzer.Real, maxFieldLength.Limit));
            config.OpenMode = create ? LI.OpenMode.CREATE : LI.OpenMode.CREATE_OR_APPEND;
            writer = new LI.IndexWriter(directory.Real, config);
        }

        public void AddDocument(Documents.Document document) { writer.AddDocument(document.Real); }

        public void Optimize() { writer.ForceMerge(1); }

        public void Close() { writer.Dispose(); }

        public sealed class MaxFieldLength
        {
            public static readonly MaxFieldLength LIMITED = new MaxFieldLength(10000);
            internal readonly int Limit;
            private MaxFieldLength(int limit) { Limit = limit; }
        }
    }
}

namespace Lucene.Net.Documents
{
    public abstract class Fieldable
    {
        internal abstract LD.Field Real { get; }
    }

    public class Document
    {
        internal readonly LD.Document Real;
        public Document() : this(new LD.Document()) { }
        internal Document(LD.Document real) { Real = real; }
        public void Add(Fieldable field) { Real.Add(field.Real); }
        public string Get(string name) { return Real.Get(name); }
    }

    public class Field : Fieldable
    {
        public enum Store { YES, NO }

        public enum Index { NO, ANALYZED, NOT_ANALYZED }

        private readonly LD.Field real;

        public Field(string name, string value, Store store, Index index)
        {
            var type = new LD.FieldType { IsStored = store == Store.YES, IsIndexed = index != Index.NO, IsTokenized = index == Index.ANALYZED };
            real = new LD.Field(name, value, type);
        }

        internal override LD.Field Real { get { return real; } }
    }

    /// <summary>A numeric field; the 4.8 field is made when its value is set.</summary>
    public class NumericField : Fieldable
    {
        private readonly string name;
        private readonly bool store, index;
        private LD.Field real;

        public NumericField(string name, Field.Store store, bool index)
        {
            this.name = name;
            this.store = store == Field.Store.YES;
            this.index = index;
        }

        private LD.FieldType Type(LD.FieldType numeric)
        {
            return new LD.FieldType(numeric) { IsStored = store, IsIndexed = index };
        }

        public NumericField SetIntValue(int value) { real = new LD.Int32Field(name, value, Type(LD.Int32Field.TYPE_NOT_STORED)); return this; }
        public NumericField SetLongValue(long value) { real = new LD.Int64Field(name, value, Type(LD.Int64Field.TYPE_NOT_STORED)); return this; }
        public NumericField SetFloatValue(float value) { real = new LD.SingleField(name, value, Type(LD.SingleField.TYPE_NOT_STORED)); return this; }
        public NumericField SetDoubleValue(double value) { real = new LD.DoubleField(name, value, Type(LD.DoubleField.TYPE_NOT_STORED)); return this; }

        internal override LD.Field Real { get { return real; } }
    }

    public static class DateTools
    {
        public enum Resolution { MILLISECOND }

        public static string DateToString(DateTime date, Resolution resolution)
        {
            return LD.DateTools.DateToString(date, LD.DateResolution.MILLISECOND);
        }

        public static DateTime StringToDate(string dateString) { return LD.DateTools.StringToDate(dateString); }
    }
}

namespace Lucene.Net.Search
{
    using Lucene.Net.Index;

    public abstract class Query
    {
        internal LS.Query Real;
    }

    /// <summary>The search index passes no filter (null); the type only completes Search's signature.</summary>
    public abstract class Filter
    {
    }

    public class BooleanClause
    {
        public enum Occur { MUST, SHOULD, MUST_NOT }
    }

    public class BooleanQuery : Query
    {
        public BooleanQuery() { Real = new LS.BooleanQuery(); }

        public void Add(Query query, BooleanClause.Occur occur)
        {
            ((LS.BooleanQuery)Real).Add(query.Real, occur == BooleanClause.Occur.MUST ? LS.Occur.MUST
                : occur == BooleanClause.Occur.SHOULD ? LS.Occur.SHOULD : LS.Occur.MUST_NOT);
        }
    }

    public class TermQuery : Query
    {
        public TermQuery(Term term) { Real = new LS.TermQuery(term.Real); }
    }

    public class WildcardQuery : Query
    {
        public WildcardQuery(Term term) { Real = new LS.WildcardQuery(term.Real); }
    }

    public class MatchAllDocsQuery : Query
    {
        public MatchAllDocsQuery() { Real = new LS.MatchAllDocsQuery(); }
    }

    public class TermRangeQuery : Query
    {
        public TermRangeQuery(string field, string lowerTerm, string upperTerm, bool includeLower, bool includeUpper)
        {
            Real = LS.TermRangeQuery.NewStringRange(field, lowerTerm, upperTerm, includeLower, includeUpper);
        }
    }

    public class NumericRangeQuery : Query
    {
        private NumericRangeQuery(LS.Query real) { Real = real; }

        public static NumericRangeQuery NewIntRange(string field, int min, int max, bool minInclusive, bool maxInclusive)
        {
            return new NumericRangeQuery(LS.NumericRangeQuery.NewInt32Range(field, min, max, minInclusive, maxInclusive));
        }

        public static NumericRangeQuery NewLongRange(string field, long min, long max, bool minInclusive, bool maxInclusive)
        {
            return new NumericRangeQuery(LS.NumericRangeQuery.NewInt64Range(field, min, max, minInclusive, maxInclusive));
        }

        public static NumericRangeQuery NewFloatRange(string field, float min, float max, bool minInclusive, bool maxInclusive)
        {
            return new NumericRangeQuery(LS.NumericRangeQuery.NewSingleRange(field, min, max, minInclusive, maxInclusive));
        }

        public static NumericRangeQuery NewDoubleRange(string field, double min, double max, bool minInclusive, bool maxInclusive)
        {
            return new NumericRangeQuery(LS.NumericRangeQuery.NewDoubleRange(field, min, max, minInclusive, maxInclusive));
        }
    }

    public class SortField
    {
        public const int STRING = 3;
        internal readonly LS.SortField Real;
        public SortField(string field, int type) : this(field, type, false) { }
        /// <summary>
        /// The type argument is ignored and every sort is by string, whereas 2.9 sorts by the type
        /// given.
        /// </summary>
        public SortField(string field, int type, bool reverse) { Real = new LS.SortField(field, LS.SortFieldType.STRING, reverse); }
    }

    public class Sort
    {
        internal readonly LS.Sort Real;
        public Sort(SortField field) { Real = new LS.Sort(field.Real); }
    }

    public class ScoreDoc
    {
        public int doc;
    }

    public class TopDocs
    {
        public ScoreDoc[] scoreDocs;

        /// <summary>
        /// Only document numbers are carried over, with no scores or total hit count as 2.9's
        /// TopDocs has.
        /// </summary>
        internal TopDocs(LS.TopDocs real)
        {
            scoreDocs = new ScoreDoc[real.ScoreDocs.Length];
            for (int i = 0; i < scoreDocs.Length; i++) scoreDocs[i] = new ScoreDoc { doc = real.ScoreDocs[i].Doc };
        }
    }

    public abstract class Searcher
    {
        public abstract TopDocs Search(Query query, Filter filter, int n, Sort sort);
        public abstract TopDocs Search(Query query, int n);
        public abstract Documents.Document Doc(int i);
        public abstract void Close();
    }

    public class IndexSearcher : Searcher
    {
        private readonly LS.IndexSearcher searcher;

        public IndexSearcher(IndexReader reader) { searcher = new LS.IndexSearcher(reader.Real); }

        public override TopDocs Search(Query query, Filter filter, int n, Sort sort)
        {
            // The filter argument is dropped and null is passed on, so a filter has no effect
            // here, unlike in 2.9.
            return new TopDocs(searcher.Search(query.Real, null, n, sort.Real));
        }

        public override TopDocs Search(Query query, int n) { return new TopDocs(searcher.Search(query.Real, n)); }

        public override Documents.Document Doc(int i) { return new Documents.Document(searcher.Doc(i)); }

        /// <summary>The 4.8 searcher holds nothing of its own; its reader is closed by whoever opened it.</summary>
        public override void Close() { }
    }
}

namespace Lucene.Net.QueryParsers
{
    /// <summary>The search index imports this namespace but calls nothing in it.</summary>
    public class QueryParser
    {
    }
}
