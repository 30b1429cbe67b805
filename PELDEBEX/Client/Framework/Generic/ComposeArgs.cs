using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Generic
{
    /// <summary>The commands that editor modules of every item type take.</summary>
    public enum StandardKeys
    {
        Compose
    }

    /// <summary>A new item to compose: its subject and body, the entities it belongs to and how.</summary>
    public class ComposeArgs : System.EventArgs
    {
        public ComposeArgs(string subject, string body, IList<EntityBase> entities, IList<EntityBase> parents, EntityRelationType relationType)
        {
            Subject = subject; Body = body; Entities = entities; Parents = parents; RelationType = relationType;
        }

        public string Subject { get; private set; }
        public string Body { get; private set; }
        public IList<EntityBase> Entities { get; private set; }
        public IList<EntityBase> Parents { get; private set; }
        public EntityRelationType RelationType { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Opportunity.Editor.EventArgs
{
    /// <summary>A new opportunity to compose from an item: its title, entities and the item it comes from.</summary>
    public class ComposeNewOpportunityArgs : System.EventArgs
    {
        public ComposeNewOpportunityArgs(string title, IList<EntityBase> entities, IList<EntityBase> parents, EntityRelationType relationType, System.EventArgs source)
        {
            Title = title; Entities = entities; Parents = parents; RelationType = relationType; Source = source;
        }

        public string Title { get; private set; }
        public IList<EntityBase> Entities { get; private set; }
        public IList<EntityBase> Parents { get; private set; }
        public EntityRelationType RelationType { get; private set; }
        public System.EventArgs Source { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Calendar.Main.EventArgs
{
    /// <summary>Show the calendar item again as stored.</summary>
    public class RefreshCalendarEventArgs : System.EventArgs
    {
        public RefreshCalendarEventArgs(IObjectBase calendar) { Calendar = calendar; }

        public IObjectBase Calendar { get; private set; }
    }
}
