/*
 * Lists companies inside the generic entity list panel, supplying its entity type, comparer, bind
 * items and CompanyDB-backed load, delete and enable/disable operations. _GetPanelMenus computes
 * context-menu flags in stages: feature and selection-count rules first, then narrowing under an
 * opportunity, under a project's details, and under any project. _GetPanelContentItems builds the
 * quick-create list for a single selected company, branching on whether the parent is a project
 * and whether the user wrote it. _GetDropEffect chooses Link or None from the dragged object's
 * exact runtime type, the drop target and the parent relation, and consults the child-relation map
 * for drops onto a company.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.Client.Access.Cache.Shared;

namespace PELDEBEX.Client.Entity
{
    /// <summary>This class implements company list panel</summary>
    public class ctrlCompanyPanel : ctrlEntityListViewPanel<CompanyItem>
    {
        /// <summary>
        /// All panel state lives in the base; the parent is only handed on.
        /// </summary>
        public ctrlCompanyPanel(IMultiPanel parent)
            : base(parent)
        {
        }

        #region implement from PELDEBEX.Client.Entity.EntityListViewPanel
        /// <summary>
        /// The empty-space drop check compares a dragged entity's type with this value.
        /// </summary>
        public override EntityType PanelEntityType
        {
            get
            {
                return EntityType.Company;
            }
        }

        /// <summary>
        /// Returns the same CompanyComparer on every call, created once per panel.
        /// </summary>
        public override EntityComparer _GetEntityComparer()
        {
            return m_comparer;
        }

        private readonly EntityComparer m_comparer = new CompanyComparer();

        /// <summary>
        /// A new bind item is made on each call.
        /// </summary>
        public override IListViewBindItem _NewBindItem()
        {
            return new CompanyBindItem();
        }

        #endregion

        #region PELDEBEX.Client.Entity.EntityPanel
        /// <summary>
        /// selectedItems is read for its Length throughout, so it must be a non-null array,
        /// possibly empty. The flags are first set from features and selection count, then only
        /// narrowed by the parent checks below, except NewOpportunity, which no later step changes.
        /// </summary>
        protected override Framework.Entity.EntityPanel.Types.PanelMenus _GetPanelMenus(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems)
        {
            Framework.Entity.EntityPanel.Types.PanelMenus menus = new Framework.Entity.EntityPanel.Types.PanelMenus();

            menus.NewEmail = Global.Global.IsEnabled(ClientFeatureType.CreateEmail);
            menus.NewAppointment = Global.Global.IsEnabled(ClientFeatureType.CreateAppointment);
            menus.NewNote=Global.Global.IsEnabled(ClientFeatureType.CreateNote);

            // NewOpportunity and NewTask start on with no feature check; only NewTask is later
            // narrowed.
            menus.NewOpportunity = true;
            menus.NewRecording = Global.Global.IsEnabled(ClientFeatureType.CreateOutgoingCall)
                || Global.Global.IsEnabled(ClientFeatureType.CreateVoicemail);
            menus.NewFax = Global.Global.IsEnabled(ClientFeatureType.CreateFax);
            // Bulk e-mail and letters need at least one selected company as well as the feature.
            menus.NewBulkEmail = Global.Global.IsEnabled(ClientFeatureType.CreateBulkEmail) && selectedItems.Length !=0;
            menus.NewTask = true;
            menus.NewLetter = Global.Global.IsEnabled(ClientFeatureType.CreateLetter)&&selectedItems.Length!=0;
            // A phone call needs both the call feature and an enabled line.
            menus.NewPhoneCall = Global.Global.IsEnabled(ClientFeatureType.CreateCall)
                && Global.Global.IfLineEnabled;
            // Both Skype items need Skype enabled in collaboration settings, exactly one selected
            // company and a non-empty Skype name.
            menus.NewSkypeCall = Config.Collaboration.instanceOf().getEnable(ServerCluster.IM.IMAccountType.Skype) && selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].Skype);
            menus.NewSkypeIM = Config.Collaboration.instanceOf().getEnable(ServerCluster.IM.IMAccountType.Skype) && selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].Skype);
            menus.Facebook = selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].Facebook);
            menus.Twitter = selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].Twitter);
            menus.LinkedIn = selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].LinkedIn);
            menus.GooglePlus = selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].GooglePlus);
            // && binds tighter than ||, so with the Map feature on the map shows for one company
            // with a non-empty address text or for any selection of two or more; e.g. three
            // companies without addresses still show it, while no selection hides it.
            menus.ShowMap = Global.Global.IsEnabled(ClientFeatureType.Map) && (selectedItems.Length == 1 && selectedItems[0].PostAddress != null && !string.IsNullOrEmpty(selectedItems[0].PostAddress.ToString()) || selectedItems.Length > 1);
            menus.ShowWebsite = selectedItems.Length == 1 && !string.IsNullOrEmpty(selectedItems[0].Website);
            menus.ShowSummary = Global.Global.IsEnabled(ClientFeatureType.ViewSummary) && selectedItems.Length == 1;
            // These three items never apply to companies.
            menus.BulkEmailAnalytics = false;

            menus.EnableDisable = (selectedItems.Length != 0);

            menus.Add = true;
            menus.Edit = (selectedItems.Length != 0);
            menus.EditStatus = false;
            menus.EditPercentComplete = false;
            // Delete needs a selection and either the delete-entity permission or an
            // administrator.
            menus.Delete = (selectedItems.Length != 0 && (Config.Administration.Permissions[Config.Permission.AllowDeleteEntity].IsAllowed || Global.Global.IsAdministrator));
            menus.Cut = (selectedItems.Length != 0);
            menus.Copy = (selectedItems.Length != 0);
            menus.CopyEmailAddress = (selectedItems.Length != 0);
            menus.CopyDetails = (selectedItems.Length != 0);
            // Paste is offered with no selection or one, never with several.
            menus.Paste = (selectedItems.Length <= 1);
            menus.PrintDetails = (selectedItems.Length != 0);
            // Project-history lists never offer sharing; the parent check below narrows this
            // further.
            menus.ShareToProject = Global.Global.IsEnabled(ClientFeatureType.ShareToProject) && selectedItems.Length != 0 &&
                        parentRelation != EntityRelationType.ProjectHistory;

            // Uses the panel's ParentEntity property, not the parentEntity argument; under an
            // opportunity, companies can be copied but never cut.
            if (ParentEntity != null && ParentEntity.EntityType == EntityType.Opportunity)
                menus.Cut = false;
            // As set in the project-detail branch, deleteEnabled stands for being the project
            // author, editEnabled for participant sharing and oppotunityEnabled for
            // AllowManageParticipants.
            bool deleteEnabled = true;
            bool editEnabled = true;
            bool oppotunityEnabled = true;
            // Each flag is cleared only when the panel lists a project's details; in every other
            // case all three stay true, and the gating below leaves the menus as they are.
            if (parentRelation == EntityRelationType.ProjectDetail)
                if (parentEntity != null)
                    if (parentEntity.EntityType == EntityType.Project)
                    {
                        // A parent of type Project is cast directly to ProjectItem.
                        ProjectItem projectItem = (ProjectItem)parentEntity;

                        if (projectItem.AuthorId != Global.Global.LoginUserId)
                            deleteEnabled = false;
                        if (!projectItem.ShareProjectParticipants)
                            editEnabled = false;
                        if (!projectItem.AllowManageParticipants)
                            oppotunityEnabled = false;
                    }

            // When the user is neither the project author nor in a project that shares
            // participants, this takes the true branch and leaves the item untouched; otherwise it
            // depends on AllowManageParticipants. For example, author=false and share=true means
            // manage=false hides New Email.
            menus.NewEmail = menus.NewEmail && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            menus.NewRecording = menus.NewRecording && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            menus.NewAppointment = menus.NewAppointment && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            menus.NewNote = menus.NewNote && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            menus.NewTask = menus.NewTask && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            menus.ShowSummary = menus.ShowSummary && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            // Add, Delete, Copy, Cut and Paste depend only on authorship: the author keeps them,
            // and anyone else needs AllowManageParticipants.
            menus.Add = menus.Add && (deleteEnabled ? true : oppotunityEnabled);
            // Edit and CopyEmailAddress follow the same rule as the New items rather than the
            // authorship rule; e.g. author with sharing off and manage off keeps Add but loses
            // Edit.
            menus.Edit = menus.Edit && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            menus.Delete = menus.Delete && (deleteEnabled ? true : oppotunityEnabled);
            menus.Copy = menus.Copy && (deleteEnabled ? true : oppotunityEnabled);
            menus.Cut = menus.Cut && (deleteEnabled ? true : oppotunityEnabled);
            menus.CopyEmailAddress = menus.CopyEmailAddress && (!deleteEnabled && !editEnabled ? true : oppotunityEnabled);
            // Example: a non-author with AllowManageParticipants on keeps Paste, while the same
            // user with it off loses Add, Delete, Copy, Cut and Paste.
            menus.Paste = menus.Paste && (deleteEnabled ? true : oppotunityEnabled);

            // Cleared for a project parent under any relation, unlike the project-detail flags
            // above.
            bool shareEnabled = true;
            if (parentEntity != null)
                if (parentEntity.EntityType == EntityType.Project)
                {
                    shareEnabled = false;
                }

            // Sharing to a project is never offered while the panel sits under a project, whatever
            // the relation.
            menus.ShareToProject = menus.ShareToProject ? shareEnabled : false;

            // when shown under a project, only allow new items for the tabs the project permits.
            if (parentEntity != null && parentEntity.EntityType == EntityType.Project)
            {
                // Runs for any relation under a project, after the project-detail gating, so under
                // project details an item must pass both checks.
                ProjectItem projectItem = (ProjectItem)parentEntity;
                if (projectItem != null)
                {
                    // The author can always create email; other users need participant sharing and
                    // the Email tab. This only narrows the feature flag; it never turns on an item
                    // that was already off.
                    bool canEmail = projectItem.AuthorId == Global.Global.LoginUserId ||
                        (projectItem.ShareProjectParticipants && projectItem.PermittedTabs.IsAllowed(TabsEnum.Email));

                    menus.NewEmail = !menus.NewEmail ? false : canEmail;

                    // Each New item is paired with its own permitted tab: Calendar for
                    // appointments, Note for notes, Recordings for recordings, Documents for
                    // letters and Task for tasks.
                    bool canAppointment = projectItem.AuthorId == Global.Global.LoginUserId ||
                        (projectItem.ShareProjectParticipants && projectItem.PermittedTabs.IsAllowed(TabsEnum.Calendar));

                    menus.NewAppointment = !menus.NewAppointment ? false : canAppointment;

                    bool canNote = projectItem.AuthorId == Global.Global.LoginUserId ||
                        (projectItem.ShareProjectParticipants && projectItem.PermittedTabs.IsAllowed(TabsEnum.Note));

                    menus.NewNote = !menus.NewNote ? false : canNote;

                    bool canRecord = projectItem.AuthorId == Global.Global.LoginUserId ||
                        (projectItem.ShareProjectParticipants && projectItem.PermittedTabs.IsAllowed(TabsEnum.Recordings));

                    menus.NewRecording = !menus.NewRecording ? false : canRecord;

                    // Here letters follow the Documents tab, whereas the quick-create list uses
                    // the Letter tab.
                    bool canLetter = projectItem.AuthorId == Global.Global.LoginUserId ||
                        (projectItem.ShareProjectParticipants && projectItem.PermittedTabs.IsAllowed(TabsEnum.Documents));

                    menus.NewLetter = !menus.NewLetter ? false : canLetter;

                    bool canTask = projectItem.AuthorId == Global.Global.LoginUserId ||
                        (projectItem.ShareProjectParticipants && projectItem.PermittedTabs.IsAllowed(TabsEnum.Task));

                    menus.NewTask = !menus.NewTask ? false : canTask;
                }
            }
            return menus;
        }
        /// <summary>
        /// A new map is built on each call: e-mails and contacts relate through CommonUsing and
        /// projects through ProjectHistory. A type missing from this map, or mapped to an empty
        /// list, is refused when dropped onto a company.
        /// </summary>
        protected override IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations()
        {
            IDictionary<EntityType, IList<EntityRelationType>> types = new Dictionary<EntityType, IList<EntityRelationType>>();
            types[EntityType.Email] = new List<EntityRelationType>(new EntityRelationType[] { EntityRelationType.CommonUsing });
            types[EntityType.Contact] = new List<EntityRelationType>(new EntityRelationType[] { EntityRelationType.CommonUsing });
            types[EntityType.Project] = new List<EntityRelationType>(new EntityRelationType[] { EntityRelationType.ProjectHistory });

            return types;
        }

        /// <summary>
        /// The default child pane shows contacts through CommonUsing, a pair that is also an entry
        /// of the relation map.
        /// </summary>
        public override EntityType ChildPanelDefaultEntityType
        {
            get { return EntityType.Contact; }
        }

        public override EntityRelationType ChildPanelDefaultRelationType
        {
            get { return EntityRelationType.CommonUsing; }
        }

        /// <summary>
        /// Returns item types rather than menu flags; the selection-count check comes before any
        /// other check, so zero or several selections skip all feature and project checks.
        /// </summary>
        protected override IList<ItemType> _GetPanelContentItems(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems)
        {
            IList<ItemType> types = new List<ItemType>();

            // Quick-create items are offered for exactly one selected company; zero or several
            // selections return an empty list.
            if (selectedItems.Length != 1)
                return types;

            // Read only by the relation checks in the non-project branch.
            bool isSystemEntity = selectedItems[0].IfSystem;
            bool isShareItem = false;
            if (parentEntity != null)
                if (parentEntity.EntityType == EntityType.Project)
                {
                    ProjectItem projectItem = (ProjectItem)parentEntity;
                    // ShareItems only affects the non-project branch below, which is reached only
                    // when the parent is not a project; isShareItem is therefore always false
                    // where it is read.
                    isShareItem = projectItem.ShareItems;
                }

            // EVENT is added here and again in the project branch, so under a project the list
            // holds it twice.
            types.Add(ItemType.EVENT);

            // Under a project the list depends on authorship; elsewhere it depends on features and
            // the parent relation.
            if (parentEntity != null && parentEntity.EntityType == EntityType.Project)
            {
                ProjectItem project = (ProjectItem)parentEntity;
                types.Add(ItemType.EVENT);

                // The author gets every item allowed by the licensed features; task and letter
                // items need no feature check.
                if (project.AuthorId == Global.Global.LoginUserId)
                {
                    if (Global.Global.IsEnabled(ClientFeatureType.CreateEmail))
                        types.Add(ItemType.EMAILMENU);

                    if (Global.Global.IsEnabled(ClientFeatureType.CreateOutgoingCall)
                        || Global.Global.IsEnabled(ClientFeatureType.CreateVoicemail))
                        types.Add(ItemType.RECORDINGMENU);

                    if (Global.Global.IsEnabled(ClientFeatureType.CreateAppointment))
                        types.Add(ItemType.CALENDARMENU);

                    if (Global.Global.IsEnabled(ClientFeatureType.CreateNote))
                        types.Add(ItemType.NOTEMENU);

                    types.Add(ItemType.TASK);
                    types.Add(ItemType.NEW_LETTER_BY_TEMPLATE);
                    types.Add(ItemType.NEW_LETTER_TEMPLATE);
                }
                else
                {
                    // A non-author needs the feature, participant sharing and the matching
                    // permitted tab for each item.
                    if (Global.Global.IsEnabled(ClientFeatureType.CreateEmail)
                        && project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.Email))
                        types.Add(ItemType.EMAILMENU);

                    if ((Global.Global.IsEnabled(ClientFeatureType.CreateOutgoingCall) || Global.Global.IsEnabled(ClientFeatureType.CreateVoicemail))
                        && project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.Recordings))
                        types.Add(ItemType.RECORDINGMENU);

                    if (Global.Global.IsEnabled(ClientFeatureType.CreateAppointment)
                        && project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.Calendar))
                        types.Add(ItemType.CALENDARMENU);

                    if (Global.Global.IsEnabled(ClientFeatureType.CreateNote)
                        && project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.Note))
                        types.Add(ItemType.NOTEMENU);

                    // Task and letter items need participant sharing and their tab but no feature;
                    // letters use the Letter tab and templates the LetterTemplates tab.
                    if (project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.Task))
                        types.Add(ItemType.TASK);

                    if (project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.Letter))
                        types.Add(ItemType.NEW_LETTER_BY_TEMPLATE);

                    if (project.ShareProjectParticipants
                        && project.PermittedTabs.IsAllowed(TabsEnum.LetterTemplates))
                        types.Add(ItemType.NEW_LETTER_TEMPLATE);
                }
            }
            else
            {
                // E-mail, recording and note items depend only on features, whatever the relation.
                if (Global.Global.IsEnabled(ClientFeatureType.CreateEmail))
                    types.Add(ItemType.EMAILMENU);

                // Fax, document, call and calendar items are offered outside project history;
                // under it they need a non-system company and isShareItem, which stays false in
                // this branch, so a project-history list without a project parent never gets them.
                if (Global.Global.IsEnabled(ClientFeatureType.CreateFax)
                    && (parentRelation != EntityRelationType.ProjectHistory || (!isSystemEntity && isShareItem)))
                    types.Add(ItemType.FAXMENU);

                if (Global.Global.IsEnabled(ClientFeatureType.CreateDocument)
                    && (parentRelation != EntityRelationType.ProjectHistory || (!isSystemEntity && isShareItem)))
                    types.Add(ItemType.DEPOT_DOCUMENTMENU);

                if (Global.Global.IsEnabled(ClientFeatureType.CreateOutgoingCall)
                    || Global.Global.IsEnabled(ClientFeatureType.CreateVoicemail))
                    types.Add(ItemType.RECORDINGMENU);

                if (Global.Global.IsEnabled(ClientFeatureType.CreateCall)
                    && (parentRelation != EntityRelationType.ProjectHistory || (!isSystemEntity && isShareItem)))
                    types.Add(ItemType.CALLMENU);

                if (Global.Global.IsEnabled(ClientFeatureType.CreateAppointment)
                    && (parentRelation != EntityRelationType.ProjectHistory || (!isSystemEntity && isShareItem)))
                    types.Add(ItemType.CALENDARMENU);

                if (Global.Global.IsEnabled(ClientFeatureType.CreateNote))
                    types.Add(ItemType.NOTEMENU);

                // Task and both letter items are always added here.
                types.Add(ItemType.TASK);
                types.Add(ItemType.NEW_LETTER_BY_TEMPLATE);
                types.Add(ItemType.NEW_LETTER_TEMPLATE);
            }
            return types;
        }

        /// <summary>
        /// Types are matched with ==, so a subclass of a listed drag type is not recognised and
        /// falls through to None. The only effects returned are Link and None.
        /// </summary>
        protected override System.Windows.Forms.DragDropEffects _GetDropEffect(object dropObj, IEntityItem destItem)
        {
            Type t = dropObj.GetType();

            if (t == typeof(PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems.EntityDragItem)
                || t == typeof(PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems.EntityFromProjectDragItem)
                || t == typeof(PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems.ProjectToEntityDragItem))
            {
                // All three accepted drag types are cast to EntityDragItem, so the two other types
                // must derive from it or the cast throws.
                Framework.Main.BusinessPanel.DragItems.EntityDragItem drag = (Framework.Main.BusinessPanel.DragItems.EntityDragItem)dropObj;
                // A null destItem means the drop lands on empty list space rather than on a
                // company.
                if (destItem == null)
                {
                    // A drop on empty space accepts only companies, which are linked into this
                    // list.
                    if (drag.EntityType != PanelEntityType)
                        return DragDropEffects.None;
                }
                else
                {
                    // A drop on a company accepts only entity types listed in ChildPanelRelations
                    // with at least one relation.
                    if (!ChildPanelRelations.ContainsKey(drag.EntityType) || ChildPanelRelations[drag.EntityType].Count == 0)
                        return DragDropEffects.None;
                }

                // Entity drags give Link on either target once these checks pass, even in project
                // history, unlike the other drag types.
                return DragDropEffects.Link;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Email.Action.EventArgs.NewEmailEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Email.Action.DragItems.EmailDragItem))
            {
                // Nothing is linked while the list shows project history.
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                // An EmailDragItem carries its e-mails; an empty array throws on args[0].
                Framework.Email.Action.EventArgs.NewEmailEventArgs[] args = dropObj as Framework.Email.Action.EventArgs.NewEmailEventArgs[]
                    ?? ((Framework.Email.Action.DragItems.EmailDragItem)dropObj).Emails;
                // A known email dropped on a company is refused, while the same email dropped on
                // empty space is linked.
                if (args[0].IsKnown && destItem != null)
                    return DragDropEffects.None;

                return DragDropEffects.Link;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Fax.Action.EventArgs.NewFaxEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Fax.Action.DragItems.FaxDragItem))
            {
                // The same pattern repeats for each remaining type: refused in project history,
                // otherwise linked only when dropped onto a company.
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                // Faxes, documents, recordings, calendar items, notes, scans, URLs, tasks and
                // opportunities are linked only when dropped onto a company.
                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Windows.DragItems.OleFileDragItem)
                || t == typeof(PELDEBEX.Client.Framework.Documents.DocumentDepot.EventArgs.DepotItem[])
                || t == typeof(PELDEBEX.Client.Framework.Documents.DocumentDepot.DragItems.DepotDocumentDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Recording.Action.EventArgs.NewRecordingEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Recording.Action.DragItems.RecordingDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Phone.Action.EventArgs.NewPhoneEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Phone.Action.DragItems.PhoneDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                // A PhoneDragItem carries no calls to check, so it is linked; a known call dropped
                // on a company is refused.
                Framework.Phone.Action.EventArgs.NewPhoneEventArgs[] args = dropObj as Framework.Phone.Action.EventArgs.NewPhoneEventArgs[];
                // For a PhoneDragItem the as cast yields null, so the IsKnown check is skipped and
                // the drop is linked.
                if (args != null && args[0].IsKnown && destItem != null)
                    return DragDropEffects.None;
                return DragDropEffects.Link;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Calendar.Action.EventArgs.NewCalendarEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Calendar.Action.DragItems.CalendarDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Note.Action.EventArgs.NewNoteEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Note.Action.DragItems.NoteDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Scan.LogPanel.EventArgs.NewScanEventArgs[])
                || t == typeof(PELDEBEX.Client.Framework.Scan.LogPanel.DragItems.ScanDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Windows.DragItems.UrlTextDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Generic.NewEventArgs<PELDEBEX.ServerCluster.Task.Task>[])
                || t == typeof(PELDEBEX.Client.Framework.Tasks.TaskDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            else if (t == typeof(PELDEBEX.Client.Framework.Generic.NewEventArgs<PELDEBEX.ServerCluster.Opportunity.Opportunity>[])
                || t == typeof(PELDEBEX.Client.Framework.Opportunity.Action.EventArgs.OpportunityDragItem))
            {
                if (ParentRelation == EntityRelationType.ProjectHistory) return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;
                return DragDropEffects.None;
            }
            // Any unlisted drag type is refused.
            return DragDropEffects.None;
        }
        #endregion

        #region IEntityProvider override methods

        /// <summary>
        /// The entity and relation are passed straight to CompanyDB, which chooses the companies
        /// returned.
        /// </summary>
        protected override IList<CompanyItem> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType)
        {
            return CompanyDB.CompaniesFromEntity(entityItem, relationType);
        }
        public override void DeleteItem(IEntityItem entity)
        {
            // Only the entity's id goes to CompanyDB, along with this panel.
            CompanyDB.Delete(this, entity.Id);
        }
        public override void EnableDisable(EntityType entityType, IList<Guid> ids, bool ifDisable)
        {
            // The ids and the disable flag go to CompanyDB together with this panel.
            CompanyDB.EnableDisable(this, ids, ifDisable);
        }
        #endregion

    }
}
