namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// Root module that is disposed last.
    /// </summary>
    public class DefaultModule : BaseClass
    {
        /// <summary>
        /// Nothing is added to BaseClass; the type serves as the root of the module tree.
        /// </summary>
        public DefaultModule()
        {
        }
    }
}
