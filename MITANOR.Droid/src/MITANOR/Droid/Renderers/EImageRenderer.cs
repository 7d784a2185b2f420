using Android.Content;
using Android.Graphics;
using MITANOR.Controls;
using MITANOR.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(EImage), typeof(EImageRenderer))]
namespace MITANOR.Droid.Renderers
{
    class EImageRenderer : ImageRenderer
    {
        public new EImage Element => (EImage) base.Element;
        public EImageRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Drops the view's reference to the shown bitmap once it leaves the window; it runs
            // after the base detach, while Control is still set.
            Control.SetImageBitmap(null);
        }

        public static int CalculateInSampleSize(Bitmap bitmap, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float width = bitmap.Width;
            float height = bitmap.Height;

            double inSampleSize = 1;
            if (width > reqWidth || height > reqHeight)
            {

                // Example: a 4000x3000 bitmap with 500x500 requested gives halves of 2000 wide and
                // 1500 high, and the loop stops at 4 because 1500/4 is not above 500. The result
                // is always a power of two, at least 1.
                var heightRatio = (int)(height / 2);
                var widthRatio = (int)(width / 2);

                // Keep doubling the sample size while both halved dimensions stay above the requested ones.
                while (heightRatio / inSampleSize > reqHeight
                       && widthRatio / inSampleSize > reqWidth)
                {

                    inSampleSize *= 2;
                }
            }

            return (int)inSampleSize;
        }

        public Bitmap LoadScaledDownBitmapForDisplay(byte[] data, int reqWidth, int reqHeight)
        {
            // Always returns null; callers must handle it.
            return null;
        }
    }
}
