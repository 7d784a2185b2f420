/*
 * Saves and loads image bytes as .jpg files in the app's personal folder, named after the image,
 * and deletes all of them together with the database file.
 */
using System;
using System.IO;
using MITANOR.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(MITANOR.Droid.Services.SaveAndLoad_Android))]
namespace MITANOR.Droid.Services
{
	/// <summary>
	/// Image files in the app's personal folder, named by the image's name.
	/// </summary>
	public class SaveAndLoad_Android : ISaveAndLoad
	{
		private static string Folder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

		private static string ImagePath(string name) => Path.Combine(Folder, name + ".jpg");

		public void SaveImage(string name, byte[] data)
		{
			File.WriteAllBytes(ImagePath(name), data);
		}

		public byte[] LoadImage(string name)
		{
			var path = ImagePath(name);
			// A name that was never saved gives null instead of throwing.
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public void DeleteAllData()
		{
			// Only .jpg files directly in the folder are deleted, not those in its subfolders.
			foreach (var image in Directory.GetFiles(Folder, "*.jpg"))
			{
				File.Delete(image);
			}
			File.Delete(SQLite_Android.FilePath);
		}
	}
}
