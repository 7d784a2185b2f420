/*
 * Decodes a byte range into an Android Bitmap, retrying once if the first decode throws. Before
 * the retry it runs both the .NET and Java garbage collectors and pauses. The async and blocking
 * versions differ only in how they pause.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Java.Lang;

namespace Privoto.Xamarin.Android.Extensions
{
	public static class BitmapFactoryHelper
	{
        public static async Task<Bitmap> DecodeByteArrayAsyncSafe(byte[] data, int offset, int length)
        {
            try
            {
                return await BitmapFactory.DecodeByteArrayAsync(data, offset, length);
            }
            catch (System.Exception)
            {
                System.GC.Collect();
                JavaSystem.Gc();
                // The pause gives the collectors time to work before the single retry.
                await Task.Delay(300);
                try
                {
                    return await BitmapFactory.DecodeByteArrayAsync(data, offset, length);
                }
                catch
                {
                }
            }
            // Reached only when the retry also threw, so callers must handle null.
            return null;
        }

        public static Bitmap DecodeByteArraySafe(byte[] data, int offset, int length)
        {
            try
            {
                return BitmapFactory.DecodeByteArray(data, offset, length);
            }
            catch (System.Exception)
            {
                System.GC.Collect();
                JavaSystem.Gc();
                // Blocks the calling thread for 100 ms, unlike the async version's 300 ms
                // non-blocking delay.
                System.Threading.Thread.Sleep(100);
                try
                {
                    return BitmapFactory.DecodeByteArray(data, offset, length);
                }
                catch
                {   
                }
            }
            return null;
        }
    }
}
