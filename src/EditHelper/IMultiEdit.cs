namespace TALDEZA.TaldeTro.EditHelper
{
    /// <summary>
    /// An item that a multi-edit can change; while BlockUpdates is set its changes do not mark
    /// the design dirty.
    /// </summary>
    public interface IMultiEditTarget
    {
        bool BlockUpdates { get; set; }
    }

    /// <summary>
    /// An edit of one or more items whose shared values are written back by Apply.
    /// </summary>
    public interface IMultiEdit
    {
        void Apply();
    }

    /// <summary>
    /// The edit of one or more pieces of hardware.
    /// </summary>
    public interface IMultiEditBase : IMultiEdit
    {
    }
}
