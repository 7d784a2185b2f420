/*
 * Debounces taps. The first acquire sets an object's lock flag and succeeds, and while the flag is
 * set an acquire succeeds only after a quiet second. Each change to the struct is written back
 * because the property returns a copy.
 */
using System;

namespace Privoto.Xamarin.Interfaces
{
    public static class TapLockExtensions
    {
        private static DateTime _lastTappedTime = DateTime.Now;

        public static bool AcquireTapLock(this ITapLock obj)
        {
            try
            {
                var tapLockVars = obj.TapLockVars;
                bool last;
                if (!tapLockVars.Locked)
                {
                    tapLockVars.Locked = true;
                    obj.TapLockVars = tapLockVars;
                    last = true;
                }
                else
                {
                    // The timestamp is static, shared by every object and refreshed even on
                    // refusal: after a tap at 0s, taps at 0.5s and 1.2s both fail.
                    last = _lastTappedTime.AddSeconds(1) < DateTime.Now;
                }

                return last;
            }
            finally
            {
                _lastTappedTime = DateTime.Now;
            }
        }

        public static void ReleaseTapLock(this ITapLock obj)
        {
            var tapLockVars = obj.TapLockVars;
            tapLockVars.Locked = false;
            obj.TapLockVars = tapLockVars;
        }
    }
}
