/*
 * Wraps a multi-line memo box as a UI element whose Data is the text typed into it.
 */
namespace PELDEBEX.Client.Entity
{
    public partial class CtrlComment : UIElement<string>
    {
        public CtrlComment()
        {
            InitializeComponent();
        }

        public void FocusInput()
        {
            m_txtContent.Focus();
            m_txtContent.SelectionLength = 0;
            m_txtContent.SelectionStart = 0;
        }

        public override string Data
        {
            get
            {
                // Null or empty text reads back as "" and anything else is trimmed, so setting "
                // note " and reading Data gives "note".
                return string.IsNullOrEmpty(m_txtContent.Text) ? "" : m_txtContent.Text.Trim();
            }
            set
            {
                m_txtContent.Text = value;
            }
        }

        public override void SetEnabled(bool isEnabled)
        {
            this.m_txtContent.Properties.ReadOnly = !isEnabled;
        }
    }
}
