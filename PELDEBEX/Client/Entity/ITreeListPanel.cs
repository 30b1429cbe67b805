/*
 * Defines two contracts for an entity tree. One is the panel, which loads items under a root and a
 * parent entity, reacts to a click by item tag, and raises open and double-click events carrying
 * entities together with their parent. The other is a host that supplies the item tree, drag data,
 * check state and button updates.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Crownwood.DotNetMagic.Controls;
using System.ComponentModel;
using PELDEBEX.Client.Framework.Business;

using PELDEBEX.ServerCluster.Common;


namespace PELDEBEX.Client.Entity
{
    public delegate void TreeListMultiEntityEventHandler(ITreeListPanel sender,
                                   IEntityItem[] entities, IEntityItem parentEntity);

    public interface ITreeListPanel
    {
        void LoadItems(IEntityItem rootEntity, IEntityItem parentEntity);
        void ClickItem(object itemTag);
        event TreeListMultiEntityEventHandler OpenEntities;
        event TreeListMultiEntityEventHandler DoubleClickEntity;
    }

    public interface ITreeViewParent
    {
        IItemTree _LoadItems(IEntityItem parentEntity, EntityRelationType parentRelation);
        DataObject _DragItem(object sender, StartDragEventArgs e);
        IEntityItem[] _CheckItems(IEntityItem parentEntity, out bool ifCheck, out bool ifEnabled);
        void _SetButtons(bool ifRaiseEvent);
    }
}
