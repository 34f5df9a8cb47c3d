/*
 * Lists tick placement options; Inside and Outside are aliases that share the values of Incoming
 * and Outgoing.
 */
namespace ChartViewer.Components.DependentAxis
{
    public enum TickOrientation
    {
        None,
        LeftTicks,
        RightTicks,
        NoTicks,
        Incoming,
        Inside = Incoming,
        Outgoing,
        Outside = Outgoing
    }
}
