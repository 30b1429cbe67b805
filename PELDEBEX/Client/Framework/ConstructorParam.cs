namespace PELDEBEX.Client.Framework
{
    /// <summary>The value a module is created with, handed to its ConstructorParam constructor.</summary>
    public class ConstructorParam
    {
        public ConstructorParam(object param)
        {
            Param = param;
        }

        public object Param { get; private set; }
    }
}
