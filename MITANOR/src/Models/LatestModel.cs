/*
 * Drives the carousel of recent cases. Assigning Pages resets CurrentPage to the first case and
 * sets two opposite flags that say whether the list has any items.
 */
namespace MITANOR.Models
{
	using System;
	using System.Collections.Generic;
	using Privoto.Xamarin.Mvvm;
	using Entities;
	using System.Linq;

	internal class LatestModel : BaseModel
	{
		public bool Loaded { get; set; }

		private CarouselCaseItem currentPage;

		public CarouselCaseItem CurrentPage
		{
			get { return this.currentPage; }
			set { this.SetProperty(ref currentPage, value); }
		}

		private IEnumerable<CarouselCaseItem> pages = new List<CarouselCaseItem>();

		public IEnumerable<CarouselCaseItem> Pages
		{
			get
			{
				return this.pages;
			}
			// The sequence is enumerated twice, once for FirstOrDefault and once for Count, and
			// null throws. Setting three cases gives IsEmpty false and IsNotEmpty true. Setting
			// none gives IsEmpty true, IsNotEmpty false and CurrentPage null.
			set
			{
				this.SetProperty(ref pages, value);
				this.CurrentPage = Pages.FirstOrDefault();
				if (Pages.Count() > 0)
				{
					this.IsEmpty = false;
					this.IsNotEmpty = true;
				}
				else
				{
					this.IsEmpty = true;
					this.IsNotEmpty = false;
				}
			}
		}

		/// <summary>
		/// These start opposite, empty and not-not-empty, which matches the empty initial list.
		/// Setting either flag directly can break that pairing.
		/// </summary>
		private bool isEmpty = true;

		public bool IsEmpty
		{
			get { return isEmpty; }
			set { this.SetProperty(ref isEmpty, value); }
		}

		private bool isNotEmpty;

		public bool IsNotEmpty
		{
			get { return isNotEmpty; }
			set { this.SetProperty(ref isNotEmpty, value); }
		}

		private bool preloader;

		public bool Preloader
		{
			get { return preloader; }
			set { SetProperty(ref preloader, value); }
		}
	}

	public class CarouselCaseItem
	{
		public int IdCase { get; set; }

		public string Title { get; set; }

		public string CaseDescription { get; set; }

		public Xamarin.Forms.ImageSource ImageData { get; set; }
	}
}
