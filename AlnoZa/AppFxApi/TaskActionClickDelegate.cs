using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>An action asked for one task: the item it belongs to and the task's id.</summary>
    public delegate void TaskActionClickDelegate(DliItem item, ulong itemId);
}
