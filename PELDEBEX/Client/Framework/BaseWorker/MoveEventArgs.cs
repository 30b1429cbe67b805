using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Base
{
    /// <summary>A dragged item that can be copied or moved to another entity.</summary>
    public interface IBaseCopyItem { }
}

namespace PELDEBEX.Client.Framework.BaseWorker
{
    /// <summary>A row that a worker handles.</summary>
    public interface IBaseWorkerArgs { }

    /// <summary>Dragged rows to move from one entity to another.</summary>
    public class MoveEventArgs<TDragItem, TEventArgs> : System.EventArgs
    {
        public MoveEventArgs(TDragItem dragItem, TEventArgs[] args, IEntityItem moveToEntity, EntityBase moveFromEntity, string moduleName)
        {
            DragItem = dragItem;
            Args = args;
            MoveToEntity = moveToEntity;
            MoveFromEntity = moveFromEntity;
            ModuleName = moduleName;
        }

        public TDragItem DragItem { get; private set; }
        public TEventArgs[] Args { get; private set; }
        public IEntityItem MoveToEntity { get; private set; }
        public EntityBase MoveFromEntity { get; private set; }
        public string ModuleName { get; private set; }
    }
}
