/*
 * Declares a callback that takes a sender and a text message.
 */
namespace PELDEBEX.Client.Framework
{
    public delegate void ModuleEventDelegate(object sender, string message);
}
