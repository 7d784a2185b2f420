using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using MITANOR.Entities;
using MITANOR.Interfaces;

namespace MITANOR.DAOs
{
	static class ImageDAO
	{
		private static DataBase db = DataBase.Instance;

		private static ISaveAndLoad fileIO = DependencyService.Get<ISaveAndLoad>();

		public static void SaveImageItem(ImageItem item)
		{
			db.SaveImageItem(item);
		}

		public static void RemoveExistingComments(int idImage)
		{
			foreach (var comment in db.GetCommentItemsByImageId(idImage).ToList())
			{
				db.DeleteCommentItem(comment);
			}
		}

		public static void SaveCommentItem(CommentItem item)
		{
			if (db.GetCommentItem(item.IdComment) == null)
				db.InsertCommentItem(item);
			else
				db.UpdateCommentItem(item);
		}

		/// <summary>
		/// Updates the stored marker at the same image and position, else inserts it, so a resync
		/// adds no second row.
		/// </summary>
		public static void SaveMarkerItem(MarkerItem item)
		{
			var stored = db.GetMarkerItem(item);
			if (stored == null)
			{
				db.InsertMarkerItem(item);
			}
			else
			{
				item.Id = stored.Id;
				db.UpdateMarkerItem(item);
			}
		}

		public static void DeleteImageItems(int[] ids)
		{
			foreach (var id in ids)
			{
				db.DeleteImageItem(id);
			}
		}

		public static List<ImageItem> GetUndownloadedImageItems()
		{
			return db.GetUndownloadedImageItems();
		}

		public static void SetImageDownloaded(ImageItem item)
		{
			db.SetImageDownloaded(item);
		}

		/// <summary>
		/// The copy resized to the screen, saved under the id with an "m" suffix.
		/// </summary>
		public static byte[] LoadMiniatureImage(int idImage)
		{
			return fileIO.LoadImage(idImage.ToString() + "m");
		}

		/// <summary>
		/// The miniature of the case's first image; null when the case has none.
		/// </summary>
		public static byte[] GetCaseBackgroundMiniature(int idCase)
		{
			var image = db.GetImageItems(idCase).FirstOrDefault();
			return image == null ? null : LoadMiniatureImage(image.IdImage);
		}
	}
}
