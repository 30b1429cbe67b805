/*
 * Holds the handles of Skype contacts as an array.
 */
namespace PELDEBEX.Client.Framework.Skype.EventArgs
{
    /// <summary>The Skype contacts of the signed-in account.</summary>
    public class FriendListArgs : System.EventArgs
    {
        public FriendListArgs(string[] handles) { Handles = handles; }

        /// <summary>
        /// Copies the list into a new array, so later changes to the list do not show here.
        /// </summary>
        public FriendListArgs(System.Collections.Generic.IList<string> handles) : this(System.Linq.Enumerable.ToArray(handles)) { }

        public string[] Handles { get; private set; }
    }
}
