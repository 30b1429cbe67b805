/*
 * Gives typed access to this assembly's embedded resources. The ResourceManager is created on
 * first use, and each resource is looked up by name with the culture held in Culture.
 */
namespace PELDEBEX.Client.Framework.Properties
{
    [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.CompilerGenerated(), System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first access and reused afterwards; the base name must match the
                // embedded resource's name.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("PELDEBEX.Client.Framework.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                // Null unless set, in which case ResourceManager lookups use the current UI
                // culture.
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap error
        {
            get
            {
                // Yields null when no resource named error exists; a resource of another type
                // makes the cast throw.
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
