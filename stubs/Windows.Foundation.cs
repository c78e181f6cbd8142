// Stands in for the Windows Runtime delegate Windows.Foundation.TypedEventHandler, which the
// toast notification events use and which is not served for net48 on these machines.
namespace Windows.Foundation
{
    /// <summary>
    /// Event handler that receives a typed sender and typed event data.
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
