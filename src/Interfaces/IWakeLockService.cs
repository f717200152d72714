namespace FENRATRA
{
    /// <summary>
    /// Keeps the phone awake during a long sync; the platform implements it.
    /// </summary>
    public interface IWakeLockService
    {
        void WakeLock();
    }
}
