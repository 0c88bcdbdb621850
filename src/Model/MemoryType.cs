namespace FalconDemo.Model
{
    /// <summary>
    /// The memory areas that the read memory commands of the main window can read.
    /// </summary>
    public enum MemoryType
    {
        Normal,
        User,
        LineCouplerSlave,
        RoutingTable
    }
}
