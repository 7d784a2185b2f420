using System.IO;
using Android.Content.Res;
using Android.Graphics;
using MITANOR.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(MITANOR.Droid.Services.ImageResizer_Android))]
namespace MITANOR.Droid.Services
{
	/// <summary>
	/// Scales an image to the width of the screen, keeping its aspect ratio, as JPEG.
	/// </summary>
	public class ImageResizer_Android : IImageResizer
	{
		public byte[] ResizeImageToScreen(byte[] imageData)
		{
			var bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
			int width = Resources.System.DisplayMetrics.WidthPixels;
			int height = (int)((long)bitmap.Height * width / bitmap.Width);
			var resized = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
			using (var stream = new MemoryStream())
			{
				resized.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
				return stream.ToArray();
			}
		}
	}
}
