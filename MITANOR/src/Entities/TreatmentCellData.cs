/*
 * Plain data for one treatment cell, with no change notification. A cell can be flagged as an
 * image or as a title.
 */
namespace MITANOR.Entities
{
	using Xamarin.Forms;

	internal class TreatmentCellData
	{
		public int IdImage { get; set; }

		private bool isImage;

		public bool IsImage
		{
			get { return isImage; }
			set { isImage = value; }
		}

		private bool isTitle;

		public bool IsTitle
		{
			get { return isTitle; }
			set { isTitle = value; }
		}
		
		/// <summary>
		/// Starts as an empty string, so a cell that never sets it binds to no text instead of
		/// null.
		/// </summary>
		private string diagnosis = "";

		public string Diagnosis
		{
			get { return diagnosis; }
			set { diagnosis = value; }
		}

		private string treatment = "";

		public string Treatment
		{
			get { return treatment; }
			set { treatment = value; }
		}

		private ImageSource imageSource;

		public ImageSource ImageSource
		{
			get { return imageSource; }
			set { imageSource = value; }
		}

		public int ImageHeight { get; set; }
	}
}
