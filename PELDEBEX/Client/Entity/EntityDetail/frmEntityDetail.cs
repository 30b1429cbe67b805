/*
 * Edits one business entity in a scrolling column of name boxes and sub-editors. Each subclass
 * passes its entity type, its action-key prefix and its name fields. It also supplies the
 * accessors that read and write the names and the comment on its own entity class. The New and
 * Load actions both end in Show, which stores the EntityDetail in m_detail and copies it into the
 * editors. Save copies the editors back into that same object, saves it through EntityDB and shows
 * the reloaded copy, so Save needs Show to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// The detail window of a contact, company, category or project: its names and the editors of its
    /// phones, e-mails, addresses, photo, business cards, comment, custom fields and social network
    /// handles. It loads the entity through the Access layer ("...SupportedKeys.Load&lt;Type&gt;") or starts a
    /// new one ("...SupportedKeys.New&lt;Type&gt;"), and Save writes it back.
    /// </summary>
    public abstract class frmEntityDetail : BaseForm
    {
        /// <summary>
        /// Used to load the entity, to fetch its custom field metadata and to set the type of a new
        /// detail.
        /// </summary>
        private readonly EntityType m_type;
        /// <summary>
        /// The action-key prefix, ending in a dot; RegisterHandlers appends New or Load and the
        /// type name cut out of it.
        /// </summary>
        private readonly string m_keys;
        private readonly FlowLayoutPanel m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        /// <summary>
        /// Maps each name field to its text box; Show reads its first key for the window title.
        /// </summary>
        private readonly Dictionary<string, TextEdit> m_names = new Dictionary<string, TextEdit>();
        private readonly CtrlPhones m_ctrlPhones = new CtrlPhones { Name = "m_ctrlPhones" };
        private readonly CtrlEmails m_ctrlEmails = new CtrlEmails { Name = "m_ctrlEmails" };
        private readonly CtrlAddresses m_ctrlAddresses = new CtrlAddresses { Name = "m_ctrlAddresses" };
        private readonly CtrlPhoto m_ctrlPhoto = new CtrlPhoto { Name = "m_ctrlPhoto" };
        private readonly CtrlBusinessCards m_ctrlBusinessCards = new CtrlBusinessCards { Name = "m_ctrlBusinessCards" };
        private readonly CtrlComment m_ctrlComment = new CtrlComment { Name = "m_ctrlComment" };
        private readonly CtrlCustomFields m_ctrlCustomFields = new CtrlCustomFields { Name = "m_ctrlCustomFields" };
        private readonly CtrlSocialNetwork m_ctrlSocialNetwork = new CtrlSocialNetwork { Name = "m_ctrlSocialNetwork" };
        private readonly SimpleButton m_cmdSave = new SimpleButton { Name = "m_cmdSave", Text = "Save", Dock = DockStyle.Bottom };
        /// <summary>
        /// Null until the first Show, and replaced by every Show, including the one that follows a
        /// save.
        /// </summary>
        private EntityDetail m_detail;

        /// <summary>
        /// Each name field gets a label and a text box. Show needs at least one field, because it
        /// reads the first. A repeated field name overwrites its dictionary entry, so only the
        /// later box is read, although both are shown.
        /// </summary>
        protected frmEntityDetail(EntityType type, string keys, params string[] nameFields)
        {
            m_type = type;
            m_keys = keys;
            Size = new System.Drawing.Size(800, 700);
            foreach (string field in nameFields)
            {
                m_panel.Controls.Add(new LabelControl { Text = field + ":", AutoSize = true });
                m_panel.Controls.Add(m_names[field] = new TextEdit { Name = "m_txt" + field, Width = 400 });
            }
            // All editors share one width, narrower than the 800 wide form.
            Control[] editors = { m_ctrlPhones, m_ctrlEmails, m_ctrlAddresses, m_ctrlPhoto, m_ctrlBusinessCards, m_ctrlComment, m_ctrlCustomFields, m_ctrlSocialNetwork };
            foreach (Control editor in editors)
            {
                editor.Width = 760;
                m_panel.Controls.Add(editor);
            }
            // The four list editors report the height they need and are resized to it; the photo,
            // comment, custom field and social network editors keep their own height.
            m_ctrlPhones.DesiredHeightChanged += (s, h) => m_ctrlPhones.Height = h;
            m_ctrlEmails.DesiredHeightChanged += (s, h) => m_ctrlEmails.Height = h;
            m_ctrlAddresses.DesiredHeightChanged += (s, h) => m_ctrlAddresses.Height = h;
            m_ctrlBusinessCards.DesiredHeightChanged += (s, h) => m_ctrlBusinessCards.Height = h;
            // The button does not use the id that Save returns.
            m_cmdSave.Click += (s, e) => Save();
            // The panel is added before the button, so the button docks to the bottom first and
            // the panel fills the rest.
            Controls.Add(m_panel);
            Controls.Add(m_cmdSave);
        }

        /// <summary>The entity as last loaded or saved.</summary>
        public EntityDetail Detail { get { return m_detail; } }

        /// <summary>Raised after each save.</summary>
        public event EventHandler Saved;

        /// <summary>
        /// Example: for the prefix "Entity.ContactDetail.SupportedKeys." the name is the text
        /// between "Entity." and "Detail.", which is "Contact". That gives the keys
        /// "Entity.ContactDetail.SupportedKeys.NewContact" and
        /// "Entity.ContactDetail.SupportedKeys.LoadContact". A prefix without "Detail." makes
        /// IndexOf return -1, and Substring then throws.
        /// </summary>
        public override void RegisterHandlers()
        {
            // the key names the type in its own spelling: an alias of the enum value may print instead
            string name = m_keys.Substring("Entity.".Length, m_keys.IndexOf("Detail.") - "Entity.".Length);
            AddSupportedAction(m_keys + "New" + name, (key, sender, e) => { Show(NewDetail()); return null; });
            AddSupportedAction(m_keys + "Load" + name, (key, sender, e) =>
            {
                // The event data must be a LoadFormArgs. Only the entity's Id is used, and the
                // detail is read fresh from the server. When Load returns null, a blank new entity
                // is shown instead.
                EntityBase entity = ((LoadFormArgs)e).Entity;
                Show(ServerProvider.Server.EntityDB.Load(m_type, entity.Id) ?? NewDetail());
                return null;
            });
        }

        /// <summary>
        /// The field argument is always one of the names passed to the constructor.
        /// </summary>
        protected abstract ObjectBase NewEntity();
        protected abstract string GetName(ObjectBase entity, string field);
        protected abstract void SetName(ObjectBase entity, string field, string value);
        protected abstract string GetComment(ObjectBase entity);
        protected abstract void SetComment(ObjectBase entity, string comment);

        /// <summary>The custom fields' record of a new entity (none for categories).</summary>
        protected virtual ObjectExtension NewExtension() { return null; }

        /// <summary>
        /// A new detail holds only its type, a fresh entity and an empty IM account; its other
        /// parts stay as EntityDetail creates them.
        /// </summary>
        private EntityDetail NewDetail()
        {
            return new EntityDetail { EntityType = m_type, Entity = NewEntity(), IMAccount = new IMAccount() };
        }

        /// <summary>
        /// Custom fields are shown only when there is an extension, either the stored one or a new
        /// one from NewExtension. For a category with none stored, both are null and the editor is
        /// hidden. A new extension lives only in the editor until Save copies it into the detail.
        /// </summary>
        private void Show(EntityDetail detail)
        {
            m_detail = detail;
            Text = GetName(detail.Entity, m_names.Keys.First());
            foreach (var name in m_names)
                name.Value.Text = GetName(detail.Entity, name.Key);
            m_ctrlPhones.Data = detail.Phones;
            m_ctrlEmails.Data = detail.Emails;
            m_ctrlAddresses.Data = detail.Addresses;
            m_ctrlPhoto.Data = detail.Photo;
            m_ctrlBusinessCards.Data = detail.BusinessCards;
            m_ctrlComment.Data = GetComment(detail.Entity);
            ObjectExtension extension = detail.Extension ?? NewExtension();
            m_ctrlCustomFields.Visible = extension != null;
            if (extension != null)
                m_ctrlCustomFields.Data = new CustomFieldsData { Metadatas = ServerProvider.Server.EntityDB.Metadatas(m_type), Extension = extension };
            // A missing IM account shows as empty handles, and the detail's own account stays null
            // until Save.
            IMAccount im = detail.IMAccount ?? new IMAccount();
            m_ctrlSocialNetwork.Data = new SocialNetworkData { Skype = im.Skype, Facebook = im.Facebook, Twitter = im.Twitter, LinkedIn = im.LinkedIn, GooglePlus = im.GooglePlus };
        }

        /// <summary>Writes the editors' values to the entity and saves it with its details.</summary>
        public Guid Save()
        {
            // Names are trimmed before they are written. The subclasses' SetName also stamps the
            // modified date, so every save updates it.
            foreach (var name in m_names)
                SetName(m_detail.Entity, name.Key, name.Value.Text.Trim());
            SetComment(m_detail.Entity, m_ctrlComment.Data);
            m_detail.Phones = m_ctrlPhones.Data;
            m_detail.Emails = m_ctrlEmails.Data;
            m_detail.Addresses = m_ctrlAddresses.Data;
            m_detail.Photo = m_ctrlPhoto.Data;
            m_detail.BusinessCards = m_ctrlBusinessCards.Data;
            // A hidden custom field editor leaves the detail's Extension as it was.
            if (m_ctrlCustomFields.Visible)
                m_detail.Extension = m_ctrlCustomFields.Data.Extension;
            SocialNetworkData social = m_ctrlSocialNetwork.Data;
            // An existing IM account is updated in place, which keeps any of its fields that the
            // social network editor does not cover.
            IMAccount im = m_detail.IMAccount ?? new IMAccount();
            im.Skype = social.Skype;
            im.Facebook = social.Facebook;
            im.Twitter = social.Twitter;
            im.LinkedIn = social.LinkedIn;
            im.GooglePlus = social.GooglePlus;
            m_detail.IMAccount = im;
            // The form then shows the copy reloaded by the returned id, so Detail reflects what
            // was stored. Saved is raised only after that reload.
            Guid id = ServerProvider.Server.EntityDB.Save(m_detail);
            Show(ServerProvider.Server.EntityDB.Load(m_type, id));
            if (Saved != null) Saved(this, EventArgs.Empty);
            return id;
        }
    }

    /// <summary>
    /// A contact has three name fields, so its window title shows the first name.
    /// </summary>
    [Module("Entity.ContactDetail.Modules.frmContact")]
    public class frmContact : frmEntityDetail
    {
        public frmContact() : base(EntityType.Contact, "Entity.ContactDetail.SupportedKeys.", "FirstName", "LastName", "JobTitle") { }

        /// <summary>
        /// A new contact belongs to the logged-in user and carries the current time as both its
        /// added and modified dates.
        /// </summary>
        protected override ObjectBase NewEntity() { return new Contact { OwnerId = Global.Global.LoginUserId, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now }; }
        protected override ObjectExtension NewExtension() { return new ContactExtension(); }
        protected override string GetComment(ObjectBase entity) { return ((Contact)entity).Comment; }
        protected override void SetComment(ObjectBase entity, string comment) { ((Contact)entity).Comment = comment; }

        protected override string GetName(ObjectBase entity, string field)
        {
            Contact c = (Contact)entity;
            // Any field other than FirstName and LastName reads the job title.
            return field == "FirstName" ? c.FirstName : field == "LastName" ? c.LastName : c.JobTitle;
        }

        protected override void SetName(ObjectBase entity, string field, string value)
        {
            Contact c = (Contact)entity;
            if (field == "FirstName") c.FirstName = value;
            else if (field == "LastName") c.LastName = value;
            else c.JobTitle = value;
            // The modified date is stamped on each call, even when the value is unchanged.
            c.LastModifiedDate = DateTime.Now;
        }
    }

    /// <summary>
    /// A company has one name field, so GetName and SetName ignore the field argument.
    /// </summary>
    [Module("Entity.CompanyDetail.Modules.frmCompany")]
    public class frmCompany : frmEntityDetail
    {
        public frmCompany() : base(EntityType.Company, "Entity.CompanyDetail.SupportedKeys.", "CompanyName") { }

        protected override ObjectBase NewEntity() { return new Company { OwnerId = Global.Global.LoginUserId, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now }; }
        protected override ObjectExtension NewExtension() { return new CompanyExtension(); }
        protected override string GetName(ObjectBase entity, string field) { return ((Company)entity).CompanyName; }
        protected override void SetName(ObjectBase entity, string field, string value) { ((Company)entity).CompanyName = value; ((Company)entity).ModifiedOn = DateTime.Now; }
        protected override string GetComment(ObjectBase entity) { return ((Company)entity).Comment; }
        protected override void SetComment(ObjectBase entity, string comment) { ((Company)entity).Comment = comment; }
    }

    /// <summary>
    /// Without a NewExtension override, a new category gets no custom fields editor.
    /// </summary>
    [Module("Entity.CategoryDetail.Modules.frmCategory")]
    public class frmCategory : frmEntityDetail
    {
        public frmCategory() : base(EntityType.Category, "Entity.CategoryDetail.SupportedKeys.", "Name") { }

        protected override ObjectBase NewEntity() { return new Category { OwnerId = Global.Global.LoginUserId, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now }; }
        protected override string GetName(ObjectBase entity, string field) { return ((Category)entity).Name; }
        protected override void SetName(ObjectBase entity, string field, string value) { ((Category)entity).Name = value; ((Category)entity).ModifiedOn = DateTime.Now; }
        protected override string GetComment(ObjectBase entity) { return ((Category)entity).Comment; }
        protected override void SetComment(ObjectBase entity, string comment) { ((Category)entity).Comment = comment; }
    }

    /// <summary>
    /// A new project starts and falls due on the current day.
    /// </summary>
    [Module("Entity.ProjectDetail.Modules.frmProject")]
    public class frmProject : frmEntityDetail
    {
        public frmProject() : base(EntityType.Project, "Entity.ProjectDetail.SupportedKeys.", "Name") { }

        protected override ObjectBase NewEntity() { return new Project { OwnerId = Global.Global.LoginUserId, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now, StartDate = DateTime.Today, DueDate = DateTime.Today }; }
        protected override ObjectExtension NewExtension() { return new ProjectExtension(); }
        protected override string GetName(ObjectBase entity, string field) { return ((Project)entity).Name; }
        protected override void SetName(ObjectBase entity, string field, string value) { ((Project)entity).Name = value; ((Project)entity).ModifiedOn = DateTime.Now; }
        protected override string GetComment(ObjectBase entity) { return ((Project)entity).Comment; }
        protected override void SetComment(ObjectBase entity, string comment) { ((Project)entity).Comment = comment; }
    }
}
