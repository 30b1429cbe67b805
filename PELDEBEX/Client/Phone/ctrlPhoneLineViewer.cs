/*
 * Shows a single phone call as labels plus an editable HTML comment, and lets the user call back,
 * open the matched client, play the recording or save the comment. The framework drives it through
 * the Load and Reset actions and through line manager events. Each of these goes through Navigate,
 * which either fills the controls via load or clears them via Reset. m_targetUrl holds the call on
 * screen, and m_ifModified tracks unsaved comment edits. Before Load, Reset or a matching
 * CallUpdated replaces the call, the user is asked whether to save. Answering No discards the
 * edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.ExtentionMethod;
using PELDEBEX.Client.Framework.Compass.Action.EventArgs;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;
using PELDEBEX.Client.Framework.Phone.LineManager.EventArgs;
using PELDEBEX.Client.Framework.Common.Viewer.EventArgs;
using PELDEBEX.Client.Framework.Phone.MatchManager.EventArgs;
using PELDEBEX.Client.Framework.Phone.PhoneBook.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Main;

using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Editor;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Property;

using log4net;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework.Recording.Viewer.EventArgs;
using PELDEBEX.ServerCluster.Recording;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Default.EventArgs;

namespace PELDEBEX.Client.Phone
{
    /// <summary>
    /// Viewer control to view the phone line.
    /// </summary>
    [Module("Phone.Viewer.Modules.ctrlPhoneLineViewer", AllowMultipleInstances=true)]
    public sealed class ctrlPhoneLineViewer : BaseUserControl
    {
        #region static

        /// <summary>
        /// One logger is shared by every instance of the viewer and is named after this class.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The server proxy is read once, when the type is initialised, and is shared by all
        /// instances. Later calls in this class mostly go through this cached reference, but
        /// SaveChanges and PlayRecording read ServerProvider.Server again.
        /// </summary>
        private static readonly IClientImpl m_server = ServerProvider.Server;
        #endregion

        #region member vars

        private DevExpress.XtraEditors.LabelControl m_txtStartTime;
        private DevExpress.XtraEditors.LabelControl m_txtDuration;
        private DevExpress.XtraEditors.LabelControl m_lblStartTime;
        private DevExpress.XtraEditors.LabelControl m_lblDuration;
        private DevExpress.XtraEditors.LabelControl m_lblEndTime;
        private DevExpress.XtraEditors.LabelControl m_lblCallType;
        private DevExpress.XtraEditors.LabelControl m_txtCallType;
        private DevExpress.XtraEditors.LabelControl m_lblCallStatus;
        private DevExpress.XtraEditors.LabelControl m_txtCallStatus;
        private DevExpress.XtraEditors.LabelControl m_lblName;
        private DevExpress.XtraEditors.LabelControl m_lblNumber;
        private DevExpress.XtraEditors.LabelControl m_txtName;
        private DevExpress.XtraEditors.LabelControl m_txtNumber;
        private DevExpress.XtraEditors.LabelControl m_lblClientName;
        private DevExpress.XtraEditors.LabelControl m_txtEndTime;
        private DevExpress.XtraEditors.LabelControl m_lblComment;
        private DevExpress.XtraEditors.HyperLinkEdit m_lnkClient;
        private DevExpress.XtraEditors.SimpleButton m_cmdCallBack;
        private DevExpress.XtraEditors.SimpleButton m_cmdSaveChanges;
        private DevExpress.XtraEditors.SimpleButton m_cmdPlayRecording;

        /// <summary>
        /// The call currently displayed. It is null after a Reset, so the save prompts,
        /// SaveChanges, Call Back and OpenRecording all depend on it being set.
        /// </summary>
        private Framework.Phone.Action.EventArgs.NewPhoneEventArgs m_targetUrl;
        private SimpleEditor m_edtComment;
        /// <summary>
        /// The first caller entity matched to the call's number, or null if none matched. It is
        /// used by the client link and is passed along with a call back.
        /// </summary>
        private IEntityItem m_associatedEntity;
        /// <summary>
        /// Becomes true when the user edits the comment. It is cleared by Navigate and by
        /// SaveChanges.
        /// </summary>
        private bool m_ifModified = false;
        /// <summary>
        /// While this is true, the next ContentChanged from the editor is taken as the result of
        /// loading and does not count as a user edit.
        /// </summary>
        private bool m_edtCommentLoading = false;
        /// <summary>
        /// Keeps a reference to the most recent recording worker so it stays reachable while it
        /// runs.
        /// </summary>
        private Worker m_openRecordingWorker;

        private System.ComponentModel.Container components = null;
        #endregion


        #region public properties

        /// <summary>
        /// Every path that changes the displayed call ends here. The comment flags are set before
        /// load so that the editor's reaction to new Html is not counted as an edit. A null url
        /// clears the control instead of loading.
        /// </summary>
        public void Navigate(Framework.Phone.Action.EventArgs.NewPhoneEventArgs url)
        {
            m_edtCommentLoading = true;
            m_ifModified = false;
            m_targetUrl = url;
            if (url != null)
                load(url);
            else
                Reset();
        }

        /// <summary>
        /// Read-only view of whether the comment holds unsaved edits.
        /// </summary>
        public bool IfModified
        {
            get { return m_ifModified; }
        }
        #endregion

        #region constructor

        /// <summary>
        /// The order matters: the controls must exist before InitControls uses them. Reset also
        /// clears the comment editor before InitEvents subscribes ContentChanged, so that clearing
        /// is never treated as an edit.
        /// </summary>
        public ctrlPhoneLineViewer()
        {
            // Initial windows controls
            InitializeComponent();

            // Initial controls
            InitControls();

            // Initial events
            InitEvents();

            // Initial actins and events
            RegisterHandlers();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Initialize controls.
        /// </summary>
        private void InitControls()
        {
            // Puts the control into its empty state before any call is shown.
            Reset();
            SetControlText();
            SetControlLocation();
        }

        /// <summary>
        /// Wires the button, link and editor handlers. It also subscribes to the static language
        /// event, which Dispose must undo.
        /// </summary>
        private void InitEvents()
        {
            m_cmdCallBack.Click += m_cmdCallBack_Click;
            m_lnkClient.Click += m_lnkClient_Click;
            m_edtComment.ContentChanged += m_edtComment_ContentChanged;
            m_cmdSaveChanges.Click += m_cmdSaveChanges_Click;
            m_cmdPlayRecording.Click += m_cmdPlayRecording_Click;

            // The publisher is static, so this subscription keeps the control referenced until
            // Dispose removes it.
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        /// <summary>
        /// Register handlers for actions and supported events.
        /// </summary>
        public override void RegisterHandlers()
        {
            // Register actions
            base.RegisterHandlers();
            // Other modules show a call by performing this action key with a NewPhoneEventArgs;
            // onLoad then runs.
            base.AddSupportedAction("Phone.Viewer.SupportedKeys.Load", onLoad);
            base.AddSupportedAction("Phone.Viewer.SupportedKeys.Reset", OnReset);

            // Register events
            Framework.Events.AddSupportedEvent("Phone.LineManager.Modules.LineManager", "Phone.Action.EventKeys.CallUpdated", OnCallUpdated);
            // Both events come from the line manager module and are removed again in Dispose.
            Framework.Events.AddSupportedEvent("Phone.LineManager.Modules.LineManager", "Phone.LineManager.EventKeys.LineStatusChanged", OnLineStatus);
        }

        /// <summary>
        /// Load the detail of a certain item.
        /// </summary>
        /// <param name="key">Action key.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs contains params.</param>
        /// <returns>EventArgs containing the execution result.</returns>
        private EventArgs onLoad(object key, object sender, EventArgs e)
        {
            // The cast assumes the action was raised with NewPhoneEventArgs. Any other EventArgs
            // type throws InvalidCastException here.
            NewPhoneEventArgs url = (NewPhoneEventArgs)e;

            // Check if we can navigate away.
            if ((m_targetUrl != null) && m_ifModified)
            {

                // The prompt only appears when a call is shown and its comment was edited. Yes
                // saves first and stays on this call if the save reports failure. No drops the
                // edit and navigates anyway.
                if (PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Phone.11"),
                    LanguageService.GetString("Common.Message.30"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //Then save the changes.
                    if (!SaveChanges()) //Stay if failed to save.
                        return null;
                }
            }

            // Navigate also clears m_ifModified, so any edit the user declined to save is
            // discarded at this point.
            Navigate(url);
            return null;
        }

        /// <summary>
        /// Reset the control.
        /// </summary>
        /// <param name="key">Action key.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs contains params.</param>
        /// <returns>EventArgs containing the execution result.</returns>
        private EventArgs OnReset(object key, object sender, EventArgs e)
        {
            //Check if we can navigate away.
            if ((m_targetUrl != null) && m_ifModified)
            {

                // Uses the same save prompt as onLoad, so clearing the viewer cannot silently lose
                // an edited comment unless the user declines.
                if (PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Phone.11"),
                    LanguageService.GetString("Common.Message.30"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //Then save the changes.
                    if (!SaveChanges()) //Stay if failed to save.
                        return null;
                }
            }

            // A null url makes Navigate call Reset rather than load.
            Navigate(null);
            return null;
        }

        /// <summary>
        /// Called when a call had been updated.
        /// </summary>
        private EventArgs OnCallUpdated(object key, object sender, EventArgs e)
        {
            //Data raised from ourselves, do nothing.
            if (sender == this)
                return null;

            //Process this call if it is the one we are currently editing.
            NewPhoneEventArgs args = (NewPhoneEventArgs)e;
            // Only an update for the call currently shown is applied; updates for other calls and
            // updates raised by this control itself are ignored. Navigate replaces the displayed
            // data, so an unsaved comment edit is offered for saving first, as on the other paths.
            if (m_targetUrl != null && m_targetUrl.Phone.Id == args.Phone.Id)
            {
                // The dialog is shown only when there are unsaved edits, because of short-circuit
                // evaluation. Without edits, the update is applied straight away.
                if (m_ifModified && PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Phone.11"),
                    LanguageService.GetString("Common.Message.30"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //Then save the changes.
                    if (!SaveChanges()) //Stay if failed to save.
                        return null;
                }

                // Reloads every field from the updated call, so the comment editor then shows the
                // server's version of the comment.
                Navigate(args);
                m_targetUrl = args;
            }

            return null;
        }

        /// <summary>
        /// Called when the line status changed.
        /// </summary>
        private EventArgs OnLineStatus(object key, object sender, EventArgs e)
        {
            // The cast assumes the line manager raises LineStatusArgs for this event key.
            LineStatusArgs args = (LineStatusArgs)e;
            // The line manager can enable or disable Call Back at any time, but with no call shown
            // there is nothing to call back.
            m_cmdCallBack.Enabled = args.IfEnabled && m_targetUrl != null;

            return null;
        }

        /// <summary>
        /// Reset the control.
        /// </summary>
        private void Reset()
        {
            // Save stays disabled until the editor reports a user edit.
            m_cmdSaveChanges.Enabled = false;
            // Play Recording stays disabled until load finds a non-empty recording id.
            m_cmdPlayRecording.Enabled = false;

            m_cmdCallBack.Enabled = false;
            // With nothing shown, Call Back depends only on the Line client feature and the global
            // line flag.
            if (PELDEBEX.Client.Global.Global.IsEnabled(ClientFeatureType.Line) && Global.Global.IfLineEnabled)
                m_cmdCallBack.Enabled = true;
            else
                m_cmdCallBack.Enabled = false;


            m_txtCallType.Text = null;
            m_txtCallStatus.Text = null;
            m_txtName.Text = null;
            m_txtNumber.Text = null;
            m_txtStartTime.Text = null;
            m_txtEndTime.Text = null;
            m_txtDuration.Text = null;
            // Clearing the Html may raise ContentChanged. Whether that marks the comment as
            // modified depends on m_edtCommentLoading at that moment.
            m_edtComment.Html = null;

            m_lnkClient.Text = null;
            m_lnkClient.Enabled = false;
            // Clears the matched entity so that the client link and a later call back cannot refer
            // to a previous call.
            m_associatedEntity = null;
        }

        /// <summary>
        /// Load the data to the controls.
        /// </summary>
        private void load(Framework.Phone.Action.EventArgs.NewPhoneEventArgs args)
        {
            // The name and number shown are the remote party's: the caller for inbound calls and
            // the dialled party otherwise.
            if (args.Phone.Direction == ItemDirection.Inbound)
            {
                m_txtName.Text = args.Phone.CallerName;
                m_txtNumber.Text = args.Phone.CallerNumber;
            }
            else
            {
                m_txtName.Text = args.Phone.DialName;
                m_txtNumber.Text = args.Phone.DialNumber;
            }

            // The result of this feature and line check is overwritten by the number check that
            // follows.
            if (PELDEBEX.Client.Global.Global.IsEnabled(ClientFeatureType.Line) && Global.Global.IfLineEnabled)
                m_cmdCallBack.Enabled = true;
            else
                m_cmdCallBack.Enabled = false;

            // Call Back ends up enabled exactly when a number is displayed, regardless of the
            // feature check above.
            if (!String.IsNullOrEmpty(m_txtNumber.Text))
                m_cmdCallBack.Enabled = true;
            else
                m_cmdCallBack.Enabled = false;

            // Guid.Empty means the call has no recording.
            if (args.Phone.RecordingId != Guid.Empty)
                m_cmdPlayRecording.Enabled = true;
            else
                m_cmdPlayRecording.Enabled = false;

            // The parse below fills these parts by reference, and the caller lookup then uses
            // them.
            string styledName = null, number = null, countryCode = null, areaCode = null, extension = null;
            bool ifNumber = false;
            m_associatedEntity = null;

            // The label text is replaced with the formatted number that ParsePhoneNumber returns.
            // An empty or blank number is neither parsed nor looked up.
            if ((m_txtNumber.Text != null) && (m_txtNumber.Text.Trim().Length > 0))
                m_txtNumber.Text = Format.ParsePhoneNumber(m_txtNumber.Text, ref number, ref countryCode,
                                                            ref areaCode, ref extension, ref ifNumber);

            if ((m_txtNumber.Text != null) && (m_txtNumber.Text.Trim().Length > 0))
            {
                try
                {
                    // Only the first matching entity is linked, and the lookup is built from the
                    // number's parts taken from the parse above. A lookup failure is
                    // logged and leaves the client link empty, so the rest of the call still
                    // loads.
                    IList<EntityBase> entities = m_server.PhoneNumberDB.FindCallers(Client.Global.Global.LoginUserId, new ServerCluster.Property.PhoneNumber(countryCode, areaCode, null, number, extension, false));
                    // An empty result leaves m_associatedEntity null, so the client link is
                    // disabled below.
                    if (entities.Count != 0)
                        m_associatedEntity = CommonDB.GetEntityItem(entities[0]);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Failed to match number with caller entity!", ex);
                }
            }

            if (m_associatedEntity != null)
                styledName = m_associatedEntity.ToString();

            // The link is clickable only when an entity was matched. m_lnkClient_Click also checks
            // for null.
            if (styledName != null)
            {
                m_lnkClient.Text = styledName;
                m_lnkClient.Enabled = true;
            }
            else
            {
                m_lnkClient.Text = "";
                m_lnkClient.Enabled = false;
            }

            // For voicemail the type label is fixed text. Otherwise it is the direction name taken
            // from args.ItemDirection, which is not the Phone.Direction used above for the name
            // and number.
            if (args.Phone.CallState != CallState.Voicemail)
                m_txtCallType.Text = args.ItemDirection.ToString();
            else
                m_txtCallType.Text = "Voicemail";

            m_txtCallStatus.Text = args.Phone.CallState.getDescription();

            DateTime localDate = args.Phone.StartTime.ToLocalTime();
            // Times are stored as UTC-convertible values and shown in local time on a 12-hour
            // clock with AM/PM. For example, a local time of 14:05:09 renders as 02:05:09 PM,
            // followed by the month abbreviation, day and two-digit year.
            m_txtStartTime.Text = localDate.ToString("hh:mm:ss tt MMM-dd-yy");

            localDate = args.Phone.EndTime.ToLocalTime();
            m_txtEndTime.Text = localDate.ToString("hh:mm:ss tt MMM-dd-yy");

            // Duration is treated as a count of seconds. For example, 125 becomes a TimeSpan of 2
            // minutes 5 seconds. Convert.ToInt32 rounds a fractional value to the nearest integer,
            // with halves going to the even number.
            m_txtDuration.Text = Format.formatDuration(new TimeSpan(0, 0, Convert.ToInt32(args.Phone.Duration)));

            // Only a non-empty comment id is fetched from the server. Otherwise the editor is
            // cleared.
            if (args.Phone.CommentId != Guid.Empty)
                m_edtComment.Html = m_server.CommentDB.GetComment(args.Phone.CommentId).HtmlText;
            else
                m_edtComment.Html = null;

            // Loading can raise ContentChanged, so Save is disabled again at the end.
            m_cmdSaveChanges.Enabled = false;
        }

        /// <summary>
        /// Call back the client.
        /// </summary>
        private void ReturnCall(Framework.Phone.Action.EventArgs.NewPhoneEventArgs url)
        {
            // Which number to dial is chosen from the direction: the caller's number for inbound
            // calls and the dialled number for outbound calls. Any other direction leaves nr null.
            String nr = null;

            if (url.ItemDirection == ItemDirection.Inbound)
                nr = url.Phone.CallerNumber;
            else if (url.ItemDirection == ItemDirection.Outbound)
                nr = url.Phone.DialNumber;

            PhoneNumber num = new PhoneNumber();
            num.Number = nr;
            num.Label = "Call back";

            // The line manager's dialer is loaded with the number and with the matched entity,
            // which may be null.
            Actions.PerformAction("Phone.LineManager.Modules.LineManager", "Phone.LineManager.SupportedKeys.DialerLoad", this, new DialerLoadArgs(m_associatedEntity, num));
        }

        /// <summary>
        /// Link to a certain client
        /// </summary>
        private void LinkClient(IEntityItem entity)
        {
            //Judge what kind of entity it is.
            EntityType eType;

            // Only project, person, staff and company entities can be selected in the business
            // panel. Any other type returns without doing anything.
            if (entity.EntityType == EntityType.Project)
            {
                eType = EntityType.Project;
            }
            else if (entity.EntityType == EntityType.Person)
            {
                eType = EntityType.Person;
            }
            else if (entity.EntityType == EntityType.Staff)
            {
                eType = EntityType.Staff;
            }
            else if (entity.EntityType == EntityType.Company)
            {
                eType = EntityType.Company;
            }
            else
            {
                return;
            }

            // Asks the business panel to select just this one entity.
            Actions.PerformAction("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems", this,
                new SelectItemsArgs(eType, new IEntityItem[] { entity }));
        }
        
        /// <summary>
        /// Save the changes.
        /// </summary>
        public bool SaveChanges()
        {
            // The edited Html is stored as a comment first. The returned id is then attached to
            // the call on the server.
            Guid id = m_server.CommentDB.SetComment(new HtmlTextItem(m_edtComment.Html), null);
            // Needs m_targetUrl to be set, so saving is only meaningful while a call is displayed.
            ServerCluster.Phone.Phone phone = ServerProvider.Server.PhoneDB.UpdateComment(m_targetUrl.Phone.Id, id);
            // The phone object returned by the server replaces the local one, so the ItemUpdated
            // event below carries the updated comment id.
            m_targetUrl.Phone = phone;

            // Fire an event to notify that the item has been updated.
            ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Default.EventKeys.ItemUpdated",
                        null,
                        new ItemUpdatedEventArgs<NewPhoneEventArgs>(m_targetUrl, ItemUpdatedType.PhoneLog));
            // Clearing the flag and disabling Save marks the current comment as the saved state.
            m_ifModified = false;
            m_cmdSaveChanges.Enabled = false;

            // The method reports success whenever the server calls above return without throwing.
            // An exception from them propagates to the caller.
            return true;
        }

        /// <summary>
        /// Runs a Worker for the displayed call's recording id. The result arrives later in
        /// worker_WorkerCompleted, which plays it on the UI thread.
        /// </summary>
        public void OpenRecording()
        {
            var asyncWorker = new Worker();
            m_openRecordingWorker = asyncWorker;
            asyncWorker.WorkerCompleted += worker_WorkerCompleted;

            try
            {
                // Only exceptions thrown synchronously by Run are caught here. These are logged
                // and shown to the user in a dialog.
                asyncWorker.Run(m_targetUrl.Phone.RecordingId, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to open recording!", ex);
                var text = LanguageService.GetString("Common.Message.OpenFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// A delegate type so that PlayRecording can be queued with BeginInvoke.
        /// </summary>
        private delegate void PlayRecordingDelegate(string path);
        private PlayRecordingDelegate m_playRecording;

        /// <summary>
        /// The worker may complete off the UI thread, so playback is marshalled with BeginInvoke.
        /// The delegate is created once and then reused. ifSuccessful is not consulted, and ret is
        /// passed on as the path.
        /// </summary>
        private void worker_WorkerCompleted(object sender, bool ifSuccessful, string ret)
        {
            if (m_playRecording == null)
                m_playRecording = PlayRecording;

            BeginInvoke(m_playRecording, ret);
        }

        private void PlayRecording(string path)
        {
            var m_dbrecording = ServerProvider.Server.RecordingDB;
            // Creates a new recording viewer module, loads it with the path, and shows its UI.
            var module = ModuleInfoCollection.InstanceOf()["Recording.Viewer.Modules.frmRecordingViewer"].CreateModule();
            module.PerformAction("Recording.Viewer.SupportedKeys.Load", this, new LoadRecordingEventArgs(path));
            module.ShowUI(false, null);
        }

        /// <summary>
        /// Removes the handlers registered by InitEvents and RegisterHandlers. Otherwise the static
        /// language service and the framework event registry would still hold and call this
        /// disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
                Framework.Events.RemoveSupportedEvent("Phone.LineManager.Modules.LineManager", "Phone.Action.EventKeys.CallUpdated", OnCallUpdated);
                Framework.Events.RemoveSupportedEvent("Phone.LineManager.Modules.LineManager", "Phone.LineManager.EventKeys.LineStatusChanged", OnLineStatus);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the controls and their default layout. InitControls runs afterwards and replaces
        /// the label texts and value positions for the current language.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlPhoneLineViewer));
            this.m_lblStartTime = new DevExpress.XtraEditors.LabelControl();
            this.m_lblDuration = new DevExpress.XtraEditors.LabelControl();
            this.m_txtStartTime = new DevExpress.XtraEditors.LabelControl();
            this.m_txtDuration = new DevExpress.XtraEditors.LabelControl();
            this.m_lblEndTime = new DevExpress.XtraEditors.LabelControl();
            this.m_txtEndTime = new DevExpress.XtraEditors.LabelControl();
            this.m_lblCallType = new DevExpress.XtraEditors.LabelControl();
            this.m_txtCallType = new DevExpress.XtraEditors.LabelControl();
            this.m_lblName = new DevExpress.XtraEditors.LabelControl();
            this.m_lblNumber = new DevExpress.XtraEditors.LabelControl();
            this.m_txtName = new DevExpress.XtraEditors.LabelControl();
            this.m_txtNumber = new DevExpress.XtraEditors.LabelControl();
            this.m_lblCallStatus = new DevExpress.XtraEditors.LabelControl();
            this.m_txtCallStatus = new DevExpress.XtraEditors.LabelControl();
            this.m_cmdCallBack = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblClientName = new DevExpress.XtraEditors.LabelControl();
            this.m_lnkClient = new DevExpress.XtraEditors.HyperLinkEdit();
            this.m_cmdSaveChanges = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblComment = new DevExpress.XtraEditors.LabelControl();
            this.m_cmdPlayRecording = new DevExpress.XtraEditors.SimpleButton();
            this.m_edtComment = new PELDEBEX.Library.Editor.SimpleEditor();
            ((System.ComponentModel.ISupportInitialize)(this.m_lnkClient.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblStartTime
            // 
            this.m_lblStartTime.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblStartTime.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblStartTime.Location = new System.Drawing.Point(250, 68);
            this.m_lblStartTime.Name = "m_lblStartTime";
            this.m_lblStartTime.Size = new System.Drawing.Size(63, 13);
            this.m_lblStartTime.TabIndex = 4;
            this.m_lblStartTime.Text = "Start Time:";
            // 
            // m_lblDuration
            // 
            this.m_lblDuration.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblDuration.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblDuration.Location = new System.Drawing.Point(250, 106);
            this.m_lblDuration.Name = "m_lblDuration";
            this.m_lblDuration.Size = new System.Drawing.Size(52, 13);
            this.m_lblDuration.TabIndex = 6;
            this.m_lblDuration.Text = "Duration:";
            // 
            // m_txtStartTime
            // 
            this.m_txtStartTime.Location = new System.Drawing.Point(360, 69);
            this.m_txtStartTime.Name = "m_txtStartTime";
            this.m_txtStartTime.Size = new System.Drawing.Size(99, 13);
            this.m_txtStartTime.TabIndex = 18;
            this.m_txtStartTime.Text = "12:55 AM 1/14/2005";
            // 
            // m_txtDuration
            // 
            this.m_txtDuration.Location = new System.Drawing.Point(360, 107);
            this.m_txtDuration.Name = "m_txtDuration";
            this.m_txtDuration.Size = new System.Drawing.Size(92, 13);
            this.m_txtDuration.TabIndex = 20;
            this.m_txtDuration.Text = "3 Hours 16 Minutes";
            // 
            // m_lblEndTime
            // 
            this.m_lblEndTime.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblEndTime.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblEndTime.Location = new System.Drawing.Point(250, 87);
            this.m_lblEndTime.Name = "m_lblEndTime";
            this.m_lblEndTime.Size = new System.Drawing.Size(54, 13);
            this.m_lblEndTime.TabIndex = 21;
            this.m_lblEndTime.Text = "End Time:";
            // 
            // m_txtEndTime
            // 
            this.m_txtEndTime.Location = new System.Drawing.Point(360, 88);
            this.m_txtEndTime.Name = "m_txtEndTime";
            this.m_txtEndTime.Size = new System.Drawing.Size(99, 13);
            this.m_txtEndTime.TabIndex = 22;
            this.m_txtEndTime.Text = "12:55 AM 1/14/2005";
            // 
            // m_lblCallType
            // 
            this.m_lblCallType.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblCallType.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblCallType.Location = new System.Drawing.Point(12, 49);
            this.m_lblCallType.Name = "m_lblCallType";
            this.m_lblCallType.Size = new System.Drawing.Size(31, 13);
            this.m_lblCallType.TabIndex = 23;
            this.m_lblCallType.Text = "Type:";
            // 
            // m_txtCallType
            // 
            this.m_txtCallType.Location = new System.Drawing.Point(99, 49);
            this.m_txtCallType.Name = "m_txtCallType";
            this.m_txtCallType.Size = new System.Drawing.Size(43, 13);
            this.m_txtCallType.TabIndex = 24;
            this.m_txtCallType.Text = "Incoming";
            // 
            // m_lblName
            // 
            this.m_lblName.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblName.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblName.Location = new System.Drawing.Point(12, 68);
            this.m_lblName.Name = "m_lblName";
            this.m_lblName.Size = new System.Drawing.Size(35, 13);
            this.m_lblName.TabIndex = 25;
            this.m_lblName.Text = "Name:";
            // 
            // m_lblNumber
            // 
            this.m_lblNumber.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblNumber.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblNumber.Location = new System.Drawing.Point(12, 87);
            this.m_lblNumber.Name = "m_lblNumber";
            this.m_lblNumber.Size = new System.Drawing.Size(47, 13);
            this.m_lblNumber.TabIndex = 26;
            this.m_lblNumber.Text = "Number:";
            // 
            // m_txtName
            // 
            this.m_txtName.Location = new System.Drawing.Point(99, 68);
            this.m_txtName.Name = "m_txtName";
            this.m_txtName.Size = new System.Drawing.Size(58, 13);
            this.m_txtName.TabIndex = 27;
            this.m_txtName.Text = "Jane Sample";
            // 
            // m_txtNumber
            // 
            this.m_txtNumber.Location = new System.Drawing.Point(99, 87);
            this.m_txtNumber.Name = "m_txtNumber";
            this.m_txtNumber.Size = new System.Drawing.Size(75, 13);
            this.m_txtNumber.TabIndex = 28;
            this.m_txtNumber.Text = "(555) 010-0100";
            // 
            // m_lblCallStatus
            // 
            this.m_lblCallStatus.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblCallStatus.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblCallStatus.Location = new System.Drawing.Point(12, 125);
            this.m_lblCallStatus.Name = "m_lblCallStatus";
            this.m_lblCallStatus.Size = new System.Drawing.Size(40, 13);
            this.m_lblCallStatus.TabIndex = 33;
            this.m_lblCallStatus.Text = "Status:";
            // 
            // m_txtCallStatus
            // 
            this.m_txtCallStatus.Location = new System.Drawing.Point(99, 125);
            this.m_txtCallStatus.Name = "m_txtCallStatus";
            this.m_txtCallStatus.Size = new System.Drawing.Size(48, 13);
            this.m_txtCallStatus.TabIndex = 34;
            this.m_txtCallStatus.Text = "Answered";
            // 
            // m_cmdCallBack
            // 
            this.m_cmdCallBack.Appearance.BackColor = System.Drawing.Color.White;
            this.m_cmdCallBack.Appearance.Options.UseBackColor = true;
            this.m_cmdCallBack.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdCallBack.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdCallBack.Image")));
            this.m_cmdCallBack.Location = new System.Drawing.Point(12, 12);
            this.m_cmdCallBack.Name = "m_cmdCallBack";
            this.m_cmdCallBack.Size = new System.Drawing.Size(106, 24);
            this.m_cmdCallBack.TabIndex = 35;
            this.m_cmdCallBack.Text = "&Call Back";
            // 
            // m_lblClientName
            // 
            this.m_lblClientName.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblClientName.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblClientName.Location = new System.Drawing.Point(12, 106);
            this.m_lblClientName.Name = "m_lblClientName";
            this.m_lblClientName.Size = new System.Drawing.Size(70, 13);
            this.m_lblClientName.TabIndex = 36;
            this.m_lblClientName.Text = "Client name:";
            // 
            // m_lnkClient
            // 
            this.m_lnkClient.EditValue = "Jane Sample";
            this.m_lnkClient.Location = new System.Drawing.Point(99, 104);
            this.m_lnkClient.Name = "m_lnkClient";
            this.m_lnkClient.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_lnkClient.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline);
            this.m_lnkClient.Properties.Appearance.Options.UseBackColor = true;
            this.m_lnkClient.Properties.Appearance.Options.UseFont = true;
            this.m_lnkClient.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_lnkClient.Properties.ReadOnly = true;
            this.m_lnkClient.Size = new System.Drawing.Size(115, 18);
            this.m_lnkClient.TabIndex = 38;
            // 
            // m_cmdSaveChanges
            // 
            this.m_cmdSaveChanges.Appearance.BackColor = System.Drawing.Color.White;
            this.m_cmdSaveChanges.Appearance.Options.UseBackColor = true;
            this.m_cmdSaveChanges.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdSaveChanges.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdSaveChanges.Image")));
            this.m_cmdSaveChanges.Location = new System.Drawing.Point(236, 12);
            this.m_cmdSaveChanges.Name = "m_cmdSaveChanges";
            this.m_cmdSaveChanges.Size = new System.Drawing.Size(106, 24);
            this.m_cmdSaveChanges.TabIndex = 39;
            this.m_cmdSaveChanges.Text = "&Save Changes";
            // 
            // m_lblComment
            // 
            this.m_lblComment.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblComment.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblComment.Enabled = false;
            this.m_lblComment.Location = new System.Drawing.Point(12, 149);
            this.m_lblComment.Name = "m_lblComment";
            this.m_lblComment.Size = new System.Drawing.Size(58, 13);
            this.m_lblComment.TabIndex = 41;
            this.m_lblComment.Text = "Comment:";
            // 
            // m_cmdPlayRecording
            // 
            this.m_cmdPlayRecording.Appearance.BackColor = System.Drawing.Color.White;
            this.m_cmdPlayRecording.Appearance.Options.UseBackColor = true;
            this.m_cmdPlayRecording.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdPlayRecording.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdPlayRecording.Image")));
            this.m_cmdPlayRecording.Location = new System.Drawing.Point(124, 12);
            this.m_cmdPlayRecording.Name = "m_cmdPlayRecording";
            this.m_cmdPlayRecording.Size = new System.Drawing.Size(106, 24);
            this.m_cmdPlayRecording.TabIndex = 42;
            this.m_cmdPlayRecording.Text = "&Play Recording";
            // 
            // m_edtComment
            // 
            this.m_edtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_edtComment.Html = resources.GetString("m_edtComment.Html");
            this.m_edtComment.Location = new System.Drawing.Point(12, 168);
            this.m_edtComment.Name = "m_edtComment";
            this.m_edtComment.ReadOnly = false;
            this.m_edtComment.Size = new System.Drawing.Size(568, 218);
            this.m_edtComment.TabIndex = 43;
            // 
            // ctrlPhoneLineViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_edtComment);
            this.Controls.Add(this.m_cmdPlayRecording);
            this.Controls.Add(this.m_lblComment);
            this.Controls.Add(this.m_cmdSaveChanges);
            this.Controls.Add(this.m_lnkClient);
            this.Controls.Add(this.m_lblClientName);
            this.Controls.Add(this.m_cmdCallBack);
            this.Controls.Add(this.m_txtCallStatus);
            this.Controls.Add(this.m_lblCallStatus);
            this.Controls.Add(this.m_txtNumber);
            this.Controls.Add(this.m_txtName);
            this.Controls.Add(this.m_lblNumber);
            this.Controls.Add(this.m_lblName);
            this.Controls.Add(this.m_txtCallType);
            this.Controls.Add(this.m_lblCallType);
            this.Controls.Add(this.m_txtEndTime);
            this.Controls.Add(this.m_lblEndTime);
            this.Controls.Add(this.m_txtDuration);
            this.Controls.Add(this.m_txtStartTime);
            this.Controls.Add(this.m_lblDuration);
            this.Controls.Add(this.m_lblStartTime);
            this.Name = "ctrlPhoneLineViewer";
            this.Size = new System.Drawing.Size(600, 400);
            ((System.ComponentModel.ISupportInitialize)(this.m_lnkClient.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Event Handlers

        #region component events

        /// <summary>
        /// m_targetUrl is not checked here, so this relies on Call Back being enabled only while a
        /// call is shown.
        /// </summary>
        private void m_cmdCallBack_Click(object sender, EventArgs e)
        {
            ReturnCall(m_targetUrl);
        }

        private void m_lnkClient_Click(object sender, EventArgs e)
        {
            if (m_associatedEntity != null)
            {
                LinkClient(m_associatedEntity);
            }
        }

        /// <summary>
        /// After Navigate, the first change is consumed as a load change and only resets the flag.
        /// Every later change marks the comment as modified and enables Save.
        /// </summary>
        private void m_edtComment_ContentChanged(string obj)
        {
            if (m_edtCommentLoading)
            {
                m_edtCommentLoading = false;
            }
            else
            {

                m_ifModified = true;
                m_cmdSaveChanges.Enabled = true;
            }
        }

        /// <summary>
        /// The boolean result is not needed here, because SaveChanges updates the Save button
        /// itself.
        /// </summary>
        private void m_cmdSaveChanges_Click(object sender, EventArgs e)
        {
            SaveChanges();
        }

        private void m_cmdPlayRecording_Click(object sender, EventArgs e)
        {
            OpenRecording();
        }

        /// <summary>
        /// The language event can be raised from any thread, so the UI update is marshalled to the
        /// control's thread when needed.
        /// </summary>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            if (InvokeRequired)
                BeginInvoke(new ChangeUiLanguageDlg(ChangeUiLanguage));
            else
                ChangeUiLanguage();
        }

        #endregion

        #endregion

        ///////////////////////////////////////////////////////////
        ///
        ///
        /// Methods to manage internationalization
        ///
        ///
        ///////////////////////////////////////////////////////////

        #region Methods to manage internationalization

        private delegate void ChangeUiLanguageDlg();

        /// <summary>
        /// The text is set first because the locations depend on the new label widths.
        /// </summary>
        private void ChangeUiLanguage()
        {
            SetControlText();
            SetControlLocation();
        }

        /// <summary>
        /// Every label and button text is taken from the language service, so the texts set in the
        /// designer never remain visible after construction.
        /// </summary>
        private void SetControlText()
        {
			m_lblCallType.Text = LanguageService.GetString("Common.Label.Type");
			
			m_lblName.Text = LanguageService.GetString("Form.Phone.Viewer.ctrlPhoneLineViewer.m_lblName");
            m_lblNumber.Text = LanguageService.GetString("Form.Phone.Viewer.ctrlPhoneLineViewer.m_lblNumber");

			m_lblClientName.Text = LanguageService.GetString("Common.Label.ClientName");
			
			m_lblCallStatus.Text = LanguageService.GetString("Common.Label.Status");
			
			m_lblComment.Text = LanguageService.GetString("Form.Phone.Viewer.ctrlPhoneLineViewer.m_lblComment");

			m_lblStartTime.Text = LanguageService.GetString("Common.Label.StartTime");
			
			m_lblEndTime.Text = LanguageService.GetString("Common.Label.EndTime");
			
			m_lblDuration.Text = LanguageService.GetString("Form.Phone.Viewer.ctrlPhoneLineViewer.m_lblDuration");
			m_cmdCallBack.Text = LanguageService.GetString("Form.Phone.Viewer.ctrlPhoneLineViewer.m_cmdCallBack");			
			m_cmdSaveChanges.Text = LanguageService.GetString("Common.Button.Save");
			m_cmdPlayRecording.Text = LanguageService.GetString("Common.Button.Play");
			
			m_cmdCallBack.ToolTip = LanguageService.GetString("Form.Phone.Viewer.ctrlPhoneLineViewer.m_cmdCallBack.ToolTip");
			m_cmdSaveChanges.ToolTip = LanguageService.GetString("Common.Button.Save.ToolTip");
			m_cmdPlayRecording.ToolTip = LanguageService.GetString("Common.Button.Play.ToolTip");
        }

        /// <summary>
        /// Each value control starts LabelSpace pixels after its label's right edge. For example,
        /// with label Left 12, width 35 and a LabelSpace of 6, the value would start at 53.
        /// adjustToLeft is then applied to each column group.
        /// </summary>
        private void SetControlLocation()
        {
            m_txtCallType.Left = m_lblCallType.Left + m_lblCallType.ClientSize.Width + LanguageService.LabelSpace;
            m_txtName.Left = m_lblName.Left + m_lblName.ClientSize.Width + LanguageService.LabelSpace;
            m_txtNumber.Left = m_lblNumber.Left + m_lblNumber.ClientSize.Width + LanguageService.LabelSpace;
            m_lnkClient.Left = m_lblClientName.Left + m_lblClientName.ClientSize.Width + LanguageService.LabelSpace;
            m_txtCallStatus.Left = m_lblCallStatus.Left + m_lblCallStatus.ClientSize.Width + LanguageService.LabelSpace;
            // The first group is the left column of value controls, from Type through Status.
            PELDEBEX.Library.FormLibrary.Common.adjustToLeft(new Control[] { m_txtCallType, m_txtName, m_txtNumber, m_lnkClient, m_txtCallStatus });

            m_txtStartTime.Left = m_lblStartTime.Left + m_lblStartTime.ClientSize.Width + LanguageService.LabelSpace;
            m_txtEndTime.Left = m_lblEndTime.Left + m_lblEndTime.ClientSize.Width + LanguageService.LabelSpace;
            m_txtDuration.Left = m_lblDuration.Left + m_lblDuration.ClientSize.Width + LanguageService.LabelSpace;
            // The second group is the right column, holding the start time, end time and duration
            // values.
            PELDEBEX.Library.FormLibrary.Common.adjustToLeft(new Control[] { m_txtStartTime, m_txtEndTime, m_txtDuration });
        }

        #endregion 
    }
}
