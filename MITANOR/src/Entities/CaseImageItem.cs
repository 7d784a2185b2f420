/*
 * Holds one case image for the zoomed view: its full and preview bytes, the marker and comment
 * lists drawn over it, and a flag for showing markers. Each property is set through SetProperty.
 * ZoomModel writes its own DrawMarkers value into the DrawMarkers flag of its current image.
 */
namespace MITANOR.Entities
{
	using System.Collections.Generic;
	using Privoto.Xamarin.Mvvm;
	using Controls;

	internal class CaseImageItem : BaseModel
	{
		/// <summary>
		/// Only the id is copied from the ImageItem, so every other property starts out null or
		/// false until it is set. A null item throws a NullReferenceException.
		/// </summary>
		public CaseImageItem(ImageItem item)
		{
			Id = item.IdImage;
		}

		public int Id { get; set; }

		private byte[] imageData;

        public byte[] ImageData
		{
			get { return imageData; }
			set { SetProperty(ref imageData, value); }
		}

		private bool drawMarkers;

		public bool DrawMarkers
		{
			get { return drawMarkers; }
			set { SetProperty(ref drawMarkers, value); }
		}

		private List<ImageMarker> markersSource;

		public List<ImageMarker> MarkersSource
		{
			set { SetProperty(ref markersSource, value); }
			get { return markersSource; }
		}

		private List<CommentItem> commentsSource;

		public List<CommentItem> CommentsSource
		{
			set { SetProperty(ref commentsSource, value); }
			get { return commentsSource; }
		}

		private byte[] imageDataPreview;

		public byte[] ImageDataPreview
		{
			get { return imageDataPreview; }
			set { SetProperty(ref imageDataPreview, value); }
		}
	}
}
