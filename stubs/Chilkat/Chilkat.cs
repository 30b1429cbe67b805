// Stand-in for Chilkat's Email class (Chilkat .NET, outside code no registry serves); the project's
// own wrapper PELDEBEX.Library.Chilkat fills it from an EML file. Only the members the callers use.
namespace Chilkat
{
    /// <summary>A loaded e-mail message.</summary>
    public class Email
    {
        /// <summary>The body: its HTML when it has one, else its plain text.</summary>
        public string Body { get; set; }
    }
}
