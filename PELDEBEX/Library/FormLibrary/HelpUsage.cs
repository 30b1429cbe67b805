/*
 * Help modes; None is zero, so it is the default value.
 */
namespace PELDEBEX.Library.FormLibrary
{
    public enum HelpUsage
    {
	None,
	SkypeHelp,
    }
}
