namespace MITANOR.Models
{
	using System.Collections.Generic;
	using Privoto.Xamarin.Mvvm;

	/// <summary>
	/// State for the list of favourite cases.
	/// </summary>
	internal class FavouritesModel : BaseModel
	{
		private List<FavouritesCaseCellData> favouritesCases = new List<FavouritesCaseCellData>();

		public List<FavouritesCaseCellData> FavouritesCases
		{
			get { return favouritesCases; }
			set { SetProperty(ref favouritesCases, value); }
		}

		private bool isNotEmpty;

		public bool IsNotEmpty
		{
			get { return isNotEmpty; }
			set { SetProperty(ref isNotEmpty, value); }
		}
	}

	/// <summary>
	/// One row in the favourites list.
	/// </summary>
	public class FavouritesCaseCellData
	{
		public int IdCase { get; set; }

		public string Title { get; set; }
	}
}
