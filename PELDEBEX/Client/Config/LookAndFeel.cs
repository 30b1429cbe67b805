namespace PELDEBEX.Client.Config
{
    /// <summary>The look of the client's windows: each follows the theme that the application sets.</summary>
    public class LookAndFeel
    {
        private static readonly LookAndFeel instance = new LookAndFeel();

        public static LookAndFeel instanceOf() { return instance; }

        public void SetLookAndFeel(DevExpress.XtraEditors.XtraForm form)
        {
            form.LookAndFeel.UseDefaultLookAndFeel = true;
        }
    }
}
