/*
 * Holds a case title and a carousel of its images. Assigning Pages also moves the current page
 * back to the first item.
 */
namespace MITANOR.Models
{
	using System.Collections.Generic;
	using System.Linq;
	using Privoto.Xamarin.Mvvm;
	using Entities;

	internal class CaseModel : BaseModel
	{
		public int IdCase { get; set; }

		private string title;

		public string Title
		{
			set { SetProperty(ref title, value); }
			get { return title; }
		}

		private CarouselImageItem currentPage;

		public CarouselImageItem CurrentPage
		{
			get { return this.currentPage; }
			set { SetProperty(ref currentPage, value); }
		}

		private IEnumerable<CarouselImageItem> pages = new List<CarouselImageItem>();

		public IEnumerable<CarouselImageItem> Pages
		{
			get
			{
				return this.pages;
			}
			// Pages must not be set to null, because FirstOrDefault then throws. An empty sequence
			// leaves CurrentPage null. A lazy query is enumerated again on each read.
			set
			{
				SetProperty(ref pages, value);
				this.CurrentPage = Pages.FirstOrDefault();
			}
		}

		private bool preloader;

		public bool Preloader
		{
			get { return preloader; }
			set { SetProperty(ref preloader, value); }
		}
	}

	/// <summary>
	/// Pairs an image id with a source ready for display.
	/// </summary>
	public class CarouselImageItem
	{
		public int IdImage { get; set; }

		public Xamarin.Forms.ImageSource ImageData { get; set; }
	}
}
