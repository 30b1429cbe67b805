/*
 * A plain set of on/off flags, one for each menu command that an entity panel can show for its
 * current selection. Every flag is an auto-property and starts false, so a new PanelMenus offers
 * nothing until the code that builds it switches items on.
 */
namespace PELDEBEX.Client.Framework.Entity.EntityPanel.Types
{
    /// <summary>The menu items an entity panel offers for its selection.</summary>
    public class PanelMenus
    {
        /// <summary>
        /// The flags are independent of each other: nothing here ties Paste to Copy or Cut, for
        /// example, so any such rule has to be kept by the code that fills the flags in.
        /// </summary>
        public bool Add { get; set; }
        public bool BulkEmailAnalytics { get; set; }
        public bool Copy { get; set; }
        public bool CopyDetails { get; set; }
        public bool CopyEmailAddress { get; set; }
        public bool Cut { get; set; }
        public bool Delete { get; set; }
        public bool Edit { get; set; }
        public bool EditPercentComplete { get; set; }
        public bool EditStatus { get; set; }
        public bool EnableDisable { get; set; }
        public bool Facebook { get; set; }
        public bool GooglePlus { get; set; }
        public bool LinkedIn { get; set; }
        public bool NewAppointment { get; set; }
        public bool NewBulkEmail { get; set; }
        public bool NewEmail { get; set; }
        public bool NewFax { get; set; }
        public bool NewLetter { get; set; }
        public bool NewNote { get; set; }
        public bool NewOpportunity { get; set; }
        public bool NewPhoneCall { get; set; }
        public bool NewRecording { get; set; }
        public bool NewSkypeCall { get; set; }
        public bool NewSkypeIM { get; set; }
        public bool NewTask { get; set; }
        public bool Paste { get; set; }
        public bool PrintDetails { get; set; }
        public bool ShareToProject { get; set; }
        public bool ShowMap { get; set; }
        public bool ShowSummary { get; set; }
        public bool ShowWebsite { get; set; }
        public bool Twitter { get; set; }
    }
}
