/*
 * Whether an index field's text is analyzed; the DAOs use Analyzed and NotAnalyzed.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;

    public enum IndexType
    {
        No = 0,
        Analyzed = 1,
        NotAnalyzed = 2
    }
}
