/*
 * The four kinds of remote input a technician sends: a pointer move, a mouse button press or
 * release, a wheel turn, and a key press or release.
 */
namespace RemoteSupport.Agent.Input
{
    internal enum InputKind
    {
        Move,
        Button,
        Wheel,
        Key,
    }
}
