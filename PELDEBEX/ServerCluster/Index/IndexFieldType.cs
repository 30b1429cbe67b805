/*
 * Value kinds of index fields; CompanyIndexDao stores every kind from Int to DateTime unanalyzed
 * and String analyzed.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;

    using Common;

    using Database;

    using log4net;

    using MetaData;

    using Property;

    using EmailAccount = Email.Account;

    public enum IndexFieldType
    {
        Int = 0,
        Long = 1,
        Float = 2,
        Double = 3,
        Date = 4,
        Time = 5,
        DateTime = 6,
        String = 7
    }
}
