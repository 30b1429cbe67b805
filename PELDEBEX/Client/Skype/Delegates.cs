/*
 * Skype handler signatures: sign-in and sign-out pass only the sender, while status changes add
 * arguments.
 */
using PELDEBEX.Client.Framework.Skype.EventArgs;

namespace PELDEBEX.Client.Skype
{
    public delegate void UserStatusChangedHandler(object sender, SkypeUserStatusArgs e);
    public delegate void SignInEventHandler(object sender);
    public delegate void SignOutEventHandler(object sender);
}
