namespace Common.CommonLibrary
{
    public static class Const
    {
        /// <summary>The name of the i-th parameter of an IN (...) list.</summary>
        public const string QueryInPreParam = "@inParam{0}";
    }
}
