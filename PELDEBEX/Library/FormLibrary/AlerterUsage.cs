/*
 * Four alert modes; NewEmail and MultipleEmail share the values of Email and MultiEmail.
 */
namespace PELDEBEX.Library.FormLibrary
{
    public enum AlerterUsage
    {
	Email,
	Scan,
	MultiEmail,
	MultiScan,
	NewEmail = Email,
	MultipleEmail = MultiEmail,
    }
}
