using System;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Framework.Business
{
    /// <summary>An entity (contact, company, project, category, user) as the client shows it.</summary>
    public interface IEntityItem
    {
        Guid Id { get; }

        EntityType EntityType { get; }

        string Name { get; }

        /// <summary>The entity as the server names it.</summary>
        EntityBase Entity { get; }

        Guid OwnerId { get; }

        /// <summary>A system entity (a user's own contact, the local company).</summary>
        bool IfSystem { get; }

        /// <summary>The entity that a system entry stands for (used under a Service parent).</summary>
        Guid SystemId { get; }

        string Skype { get; }
        string Facebook { get; }
        string Twitter { get; }
        string LinkedIn { get; }
        string GooglePlus { get; }
        PostAddress PostAddress { get; }
        string Website { get; }
    }
}
