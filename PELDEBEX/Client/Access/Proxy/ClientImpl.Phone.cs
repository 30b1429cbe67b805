using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.BinaryFile;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Property;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;
using PhoneRecord = PELDEBEX.ServerCluster.Phone.Phone;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial interface IClientImpl
    {
        PhoneDB PhoneDB { get; }
        PhoneNumberDB PhoneNumberDB { get; }
        CommentDB CommentDB { get; }
    }

    public partial class ClientImpl
    {
        private readonly PhoneDB m_phoneDB = new PhoneDB();
        private readonly PhoneNumberDB m_phoneNumberDB = new PhoneNumberDB();
        private readonly CommentDB m_commentDB = new CommentDB();

        public PhoneDB PhoneDB { get { return m_phoneDB; } }
        public PhoneNumberDB PhoneNumberDB { get { return m_phoneNumberDB; } }
        public CommentDB CommentDB { get { return m_commentDB; } }
    }

    /// <summary>The calls of the server cluster (PhoneOps and the Phone rows).</summary>
    public class PhoneDB
    {
        /// <summary>Points the call at a new comment and returns the call as stored.</summary>
        public PhoneRecord UpdateComment(Guid phoneId, Guid commentId)
        {
            using (DbAccess access = DbAccess.NewAccess())
            {
                PhoneRecord phone = EntityDao<PhoneRecord>.Read(access, phoneId);
                phone.CommentId = commentId;
                EntityDao<PhoneRecord>.Update(access, phone);
                return EntityDao<PhoneRecord>.Read(access, phoneId);
            }
        }

        /// <summary>Stores a new call in the login user's phone log, linked to the entity when there is one; returns the call as stored.</summary>
        public PhoneRecord Insert(PhoneRecord phone, EntityBase entity)
        {
            using (DbAccess access = DbAccess.NewAccess())
            {
                Guid id = PhoneOps.Insert(access, new PhoneLong { Phone = phone, Direction = phone.Direction, ItemEntities = entity == null ? null : new List<EntityBase> { entity } },
                    new ItemNew(Global.Global.LoginUserId, ItemType.Phone, Guid.Empty, phone.Direction, entity != null, true));
                return EntityDao<PhoneRecord>.Read(access, id);
            }
        }

        /// <summary>Sets when the call started and ended (and so its duration); returns the call as stored.</summary>
        public PhoneRecord UpdateTimes(Guid phoneId, DateTime startTime, DateTime endTime)
        {
            using (DbAccess access = DbAccess.NewAccess())
            {
                PhoneRecord phone = EntityDao<PhoneRecord>.Read(access, phoneId);
                phone.StartTime = startTime;
                phone.EndTime = endTime;
                phone.Duration = (int)(endTime - startTime).TotalSeconds;
                EntityDao<PhoneRecord>.Update(access, phone);
                return EntityDao<PhoneRecord>.Read(access, phoneId);
            }
        }
    }

    /// <summary>The phone numbers of contacts and companies.</summary>
    public class PhoneNumberDB
    {
        public IList<PhoneNumber> ReadAll(EntityBase entity)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@entityId", entity.Id);
            using (DbAccess access = DbAccess.NewAccess())
                return EntityDao<PhoneNumber>.LoadAll(access, "SELECT * FROM PhoneNumber WHERE CVentityId=@entityId AND CVisRemoved=0", parameters);
        }

        /// <summary>
        /// The contacts and companies, owned by the user or shared with the user and not removed, that have a
        /// phone number of the same area code and number digits, of the same country code or with none on one side.
        /// </summary>
        public IList<EntityBase> FindCallers(Guid userId, PhoneNumber number)
        {
            string[] digits = Digits(number);
            List<EntityBase> callers = new List<EntityBase>();
            using (DbAccess access = DbAccess.NewAccess())
            {
                foreach (PhoneNumber found in EntityDao<PhoneNumber>.LoadAll(access, "SELECT * FROM PhoneNumber WHERE CVisRemoved=0", new Parameters()))
                {
                    string[] other = Digits(found);
                    // with a country code on both sides the codes are the same too
                    if (digits[0].Length == 0 || (digits[0] != digits[1] && other[0] != other[1]
                        ? digits[0] != other[0] || digits[1] != other[1] : !other.Intersect(digits).Any()))
                        continue;
                    Contact contact = EntityDao<Contact>.Read(access, found.EntityId);
                    Company company = contact == null ? EntityDao<Company>.Read(access, found.EntityId) : null;
                    ObjectBase entity = (ObjectBase)contact ?? company;
                    if (entity == null || entity.IsRemoved)
                        continue;
                    EntityType type = contact != null ? EntityType.Contact : EntityType.Company;
                    Guid owner = contact != null ? contact.OwnerId : company.OwnerId;
                    if (owner == userId || EntitySharing.SharedUsers(access, type, found.EntityId).Contains(userId))
                        callers.Add(new EntityBase(type, found.EntityId));
                }
            }
            return callers;
        }

        /// <summary>The digits of the number without and with its country code.</summary>
        private static string[] Digits(PhoneNumber number)
        {
            string local = new string((number.AreaCode + number.Number).Where(char.IsDigit).ToArray());
            return new[] { local, new string((number.CountryCode ?? string.Empty).Where(char.IsDigit).ToArray()) + local };
        }
    }

    /// <summary>Comments of items, kept as files of the depot.</summary>
    public class CommentDB
    {
        public HtmlTextItem GetComment(Guid id)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return new HtmlTextItem(CommentOps.Read(access, id));
        }

        /// <summary>Stores the comment as a new file and returns its id.</summary>
        public Guid SetComment(HtmlTextItem comment, string text)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return CommentOps.Insert(access, comment.HtmlText ?? string.Empty);
        }
    }
}
