/*
 * Bundles edited HTML comment content with an arbitrary EventArgs object, so a Save handler
 * receives both the new text and whatever context the caller supplied before editing. Both values
 * are stored exactly as passed.
 */
using System;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.Comment
{
    public class SaveEventArgs : EventArgs
    {
        private HtmlTextItem m_htmlTextItem;
        private EventArgs m_args;

        public SaveEventArgs(HtmlTextItem htmlTextItem, EventArgs args)
        {
            Args = args;
            HtmlTextItem = htmlTextItem;
        }

        /// <summary>
        /// The Html content.
        /// </summary>
        public HtmlTextItem HtmlTextItem
        {
            get { return m_htmlTextItem; }
            // Only the constructor can assign the content, whereas Args below remains publicly
            // writable after construction.
            private set { m_htmlTextItem = value; }
        }

        /// <summary>
        /// The Eventargs to save.
        /// </summary>
        public EventArgs Args
        {
            get { return m_args; }
            set { m_args = value; }
        }
    }
}
