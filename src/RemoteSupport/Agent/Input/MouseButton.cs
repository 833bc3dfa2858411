/*
 * The mouse buttons a technician can press remotely.
 */
namespace RemoteSupport.Agent.Input
{
    internal enum MouseButton
    {
        Left,
        Right,
        Middle,
    }
}
