/*
 * Marks objects that hold the lock flag used to debounce repeated taps.
 */
namespace Privoto.Xamarin.Interfaces
{
    public interface ITapLock
    {
        TapLockVars TapLockVars { get; set; }
    }

    public struct TapLockVars
    {
        public bool Locked;
    }
}
