using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Email.LogPanel;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Email.Action
{
    /// <summary>
    /// What the client does with e-mails beyond listing them: it announces the e-mails that reach the
    /// login user's log while the client runs (Email.Action.EventKeys.NewEmail, each once), alerts the
    /// user to them, and makes a contact or company from the sender of an unknown e-mail (populate), to which the
    /// e-mail is then linked and known.
    /// </summary>
    [Module("Email.Action.Modules.EmailAction", InstantiateOnRegistration = true)]
    public class EmailAction : BaseClass
    {
        private readonly IClientImpl m_server = ServerProvider.Server;
        private readonly HashSet<Guid> m_announced = new HashSet<Guid>();
        private readonly Timer m_newEmailTimer = new Timer { Interval = 2000 };
        private DateTime m_since = DateTime.UtcNow;

        public override void RegisterHandlers()
        {
            AddSupportedAction("Email.Action.SupportedKeys.Associate", OnAssociate);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Email.Action.EventKeys.NewEmail", OnNewEmail);
            foreach (EmailUser email in m_server.EmailDB.ReadAll(Global.Global.LoginUserId, PELDEBEX.Library.FormLibrary.Constants.SqlMinimumDateTime))
                m_announced.Add(email.Id);
            m_newEmailTimer.Tick += delegate { AnnounceNewEmails(); };
            m_newEmailTimer.Start();
        }

        protected override void DisposeModule()
        {
            m_newEmailTimer.Dispose();
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Email.Action.EventKeys.NewEmail", OnNewEmail);
        }

        /// <summary>Raises NewEmail with the e-mails of the login user's log not announced before (rows changed in the last minute are read again).</summary>
        private void AnnounceNewEmails()
        {
            DateTime now = DateTime.UtcNow;
            List<NewEmailEventArgs> emails = new List<NewEmailEventArgs>();
            foreach (EmailUser email in m_server.EmailDB.ReadAll(Global.Global.LoginUserId, m_since))
            {
                if (m_announced.Add(email.Id))
                    emails.Add(new NewEmailEventArgs(email.ItemNewDirection, email.ItemNewIsKnown, new ServerCluster.Email.Email(email), email.ItemNewIsRead, email.ItemNewTimestamp));
            }
            m_since = now.AddMinutes(-1);
            if (emails.Count > 0)
                ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Email.Action.EventKeys.NewEmail", this, new NewEmailEventArgsList(emails));
        }

        /// <summary>One new e-mail alerts with its sender and subject (a click opens it); several alert with their count.</summary>
        private System.EventArgs OnNewEmail(string key, object sender, System.EventArgs e)
        {
            NewEmailEventArgsList list = e as NewEmailEventArgsList;
            if (list == null || list.ArgsList.Count == 0 || Global.Global.FrmMain == null)
                return null;
            EmailAlerter alerter = list.ArgsList.Count == 1 ? new EmailAlerter(Global.Global.FrmMain, list.ArgsList[0])
                : new EmailAlerter(Global.Global.FrmMain, list.ArgsList.Count);
            alerter.Show();
            return null;
        }

        /// <summary>Populate: asks for the contact and company to make from the first e-mail's sender, makes them and links the e-mails.</summary>
        private System.EventArgs OnAssociate(string key, object sender, System.EventArgs e)
        {
            AssociateEventArgs args = (AssociateEventArgs)e;
            if (args.Emails == null || args.Emails.Count == 0)
                return null;
            ServerCluster.Email.Email email = args.Emails[0].Email;
            string name = string.IsNullOrEmpty(email.FromName) ? string.Empty : email.FromName.Trim('"', ' ');
            int space = name.LastIndexOf(' ');
            string address = email.From ?? string.Empty;
            string domain = address.Contains("@") ? address.Substring(address.IndexOf('@') + 1).Split('.')[0] : string.Empty;
            using (frmUnknown form = new frmUnknown(address, email.Subject, space < 0 ? name : name.Substring(0, space),
                space < 0 ? string.Empty : name.Substring(space + 1), domain, false, false, false))
            {
                if (form.ShowDialog(Global.Global.FrmMain) != DialogResult.OK)
                    return null;
                EntityBase entity = Populate(form);
                if (entity == null)
                    return null;
                foreach (NewEmailEventArgs item in args.Emails)
                {
                    m_server.ItemRelationDB.Insert(new ItemRelation(entity.EntityType, entity.Id, ItemType.Email, item.ItemId, item.ItemDirection));
                    item.IsKnown = true;
                    m_server.ItemNewDB.Update(new ItemNew(Global.Global.LoginUserId, ItemType.Email, item.ItemId, item.ItemDirection, true, item.IsRead));
                }
                ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Default.EventKeys.ItemUpdated", this,
                    new ItemUpdatedEventArgs<NewEmailEventArgs>(args.Emails, ItemUpdatedType.Knowledge));
                return null;
            }
        }

        /// <summary>Makes the company and the contact that the form asks for (the contact in the company); the e-mail address goes to the contact, else the company.</summary>
        private EntityBase Populate(frmUnknown form)
        {
            EntityBase company = null, contact = null;
            if (form.IfCompanyValid)
                company = Save(EntityType.Company, new Company { CompanyName = form.CompanyName, OwnerId = Global.Global.LoginUserId, CreatedOn = DateTime.UtcNow, ModifiedOn = DateTime.UtcNow },
                    form.IfContactValid ? null : form);
            if (form.IfContactValid)
                contact = Save(EntityType.Contact, new Contact { FirstName = form.FirstName, LastName = form.LastName, OwnerId = Global.Global.LoginUserId, DateAdded = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow }, form);
            if (company != null && contact != null)
                m_server.EntityRelationDB.Insert(company, contact, EntityRelationType.CommonUsing);
            return contact ?? company;
        }

        private EntityBase Save(EntityType type, ObjectBase entity, frmUnknown form)
        {
            EntityDetail detail = new EntityDetail { EntityType = type, Entity = entity };
            if (form != null && form.IfEmailAddressValid)
                detail.Emails.Add(new EmailAddress { Address = form.EmailAddress, IsDefault = true });
            return new EntityBase(type, m_server.EntityDB.Save(detail));
        }
    }
}
