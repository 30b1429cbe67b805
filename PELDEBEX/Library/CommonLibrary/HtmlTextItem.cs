namespace PELDEBEX.Library.CommonLibrary
{
    /// <summary>A piece of HTML with its plain text.</summary>
    public class HtmlTextItem
    {
        public HtmlTextItem(string htmlText) : this(htmlText, null) { }

        public HtmlTextItem(string htmlText, string text)
        {
            HtmlText = htmlText;
            Text = text;
        }

        public string HtmlText { get; set; }

        public string Text { get; set; }
    }
}
