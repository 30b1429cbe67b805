using System;
using PELDEBEX.ServerCluster.Common;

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
    }
}
