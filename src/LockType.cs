/// <summary>
/// How a locked item can be unlocked for free.
/// </summary>
public enum LockType
{
    eVideoLock,
}
