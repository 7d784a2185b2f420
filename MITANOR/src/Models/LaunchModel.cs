namespace MITANOR.Models
{
	using Privoto.Xamarin.Mvvm;

	/// <summary>
	/// State for the launch screen: the busy indicator and the image download progress.
	/// </summary>
	internal class LaunchModel : BaseModel
	{
		private bool isIndicatorRunning;

		public bool IsIndicatorRunning
		{
			get { return isIndicatorRunning; }
			set { SetProperty(ref isIndicatorRunning, value); }
		}

		private bool progressbarVisibility;

		public bool ProgressbarVisibility
		{
			get { return progressbarVisibility; }
			set { SetProperty(ref progressbarVisibility, value); }
		}

		private int imagesToDownload;

		public int ImagesToDownload
		{
			get { return imagesToDownload; }
			set { SetProperty(ref imagesToDownload, value); UpdateProgress(); }
		}

		private int currentImage;

		public int CurrentImage
		{
			get { return currentImage; }
			set { SetProperty(ref currentImage, value); UpdateProgress(); }
		}

		private double progress;

		/// <summary>
		/// The share of the images downloaded, 0 to 1, for the progress bar.
		/// </summary>
		public double Progress
		{
			get { return progress; }
			private set { SetProperty(ref progress, value); }
		}

		private void UpdateProgress()
		{
			Progress = ImagesToDownload == 0 ? 0 : (double)CurrentImage / ImagesToDownload;
		}
	}
}
