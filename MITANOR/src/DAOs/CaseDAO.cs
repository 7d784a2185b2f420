using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using MITANOR.Controls;
using MITANOR.Entities;
using MITANOR.Interfaces;
using MITANOR.Models;

namespace MITANOR.DAOs
{
	static class CaseDAO
	{		
		private static DataBase db = DataBase.Instance;

		/// <summary>
		/// Resolved once through DependencyService when the class is first used, so a platform
		/// implementation must already be registered by then.
		/// </summary>
		private static ISaveAndLoad fileIO  = DependencyService.Get<ISaveAndLoad>();
		/// <summary>
		/// Recipera las imagenes de un caso a partir de un tipo de imagen. 
		/// </summary>
		public static List<CaseImageItem> GetCaseImages(int idCase, string imageType)
		{	          
			List<CaseImageItem> caseImages = new List<CaseImageItem>();
			
			List<ImageItem> images = null;

			// ImageType.All is not queried directly; radiology images are listed first, then
			// pathology images.
			if (imageType == ImageType.All){
				images = db.GetImageItemsByType(idCase, ImageType.Radiology).ToList();
				images.AddRange(db.GetImageItemsByType(idCase, ImageType.Pathology));
			}
			else
				images = db.GetImageItemsByType(idCase, imageType).ToList();
			
			foreach (ImageItem image in images) {
				CaseImageItem item = new CaseImageItem(image);		
				item.CommentsSource = db.GetCommentItemsByImageId(item.Id).ToList();
				var imageMarkers = new List<ImageMarker>();
				foreach(MarkerItem markerItem in db.GetMarkerItemsByImageId(item.Id).ToList())
				{
					// Marker positions are stored as proportions of the image and narrowed to
					// float; every marker starts inactive.
					imageMarkers.Add(new ImageMarker{Title = markerItem.Title, ProportionalX = (float)markerItem.PositionX, ProportionalY = (float)markerItem.PositionY, Active = false});   
				}
				item.MarkersSource = imageMarkers;
				item.ImageDataPreview = ImageDAO.LoadMiniatureImage(item.Id);
				caseImages.Add(item);
			}

			// When more than one image was loaded, an extra item built from an empty ImageItem is
			// appended, so callers see N+1 entries; zero or one image gets no extra entry.
			if (caseImages.Count > 1)
				caseImages.Add(new CaseImageItem(new ImageItem()));

			return caseImages;
		}
		/// <summary>
		/// Recupera las paginas del caso mas recientemente agregado
		/// </summary>
		public static List<CarouselCaseItem> GetLatestPages()
		{		
			List<CaseItem> cases = db.GetCaseItems().ToList();
			// Multiplying by -1 reverses the comparison, so the most recently added case comes
			// first.
			cases.Sort((CaseItem x, CaseItem y) => x.AddDate.CompareTo(y.AddDate) * -1);

			List<CarouselCaseItem> pages = new List<CarouselCaseItem>();
			foreach (CaseItem item in cases)
			{
				ImageSource source = null;
				var imageData = ImageDAO.GetCaseBackgroundMiniature(item.IdCase);
				if (imageData != null)
					source = ImageSource.FromStream(() => new MemoryStream(imageData));

				CarouselCaseItem page = new CarouselCaseItem { Title = item.Title, IdCase = item.IdCase, CaseDescription = item.ClinicalHistory, ImageData = source };
				pages.Add(page);
			}	
			// Only the newest case is kept: at most one page, or an empty list when there are no
			// cases.
			int count = (pages.Count > 1) ? 1 : pages.Count;
			return pages.GetRange(0, count);
		}
		/// <summary>
		/// Recupera las imagenes de las paginas del carousel de un caso
		/// </summary>
		public static List<CarouselImageItem> GetCasePages(int idCase)
		{
			List<CarouselImageItem> pages = new List<CarouselImageItem>();
			List<ImageItem> imagesItems  = new List<ImageItem>();
			imagesItems.AddRange(db.GetImageItemsByType(idCase, ImageType.Radiology));
			imagesItems.AddRange(db.GetImageItemsByType(idCase, ImageType.Pathology));

			foreach(ImageItem image in imagesItems){	
				int id = image.IdImage;	
				ImageSource source = null;
				// The "m" suffix selects the stored file for this image id, e.g. id 42 loads
				// "42m"; a null result leaves ImageData null rather than failing.
				var imageData = fileIO.LoadImage(id.ToString() + "m");
				if (imageData != null)
					source = ImageSource.FromStream(() => new MemoryStream(imageData));

				CarouselImageItem page = new CarouselImageItem {ImageData = source, IdImage = id};
				pages.Add(page);
			}

			return pages;
		}
		/// <summary>
		/// Recipera la lista de los casos.
		/// </summary>
		public static IEnumerable<CaseItem> GetCases()
		{
			return db.GetCaseItems();
		}
		/// <summary>
		/// Recipera un caso en base al id pasado por parametro.
		/// </summary>
		public static CaseItem GetCase(int idCase)
		{
			return db.GetCaseItem(idCase);
		}
		/// <summary>
		/// Recipera la lista de casos para las celdas de CasesTable. 
		/// </summary>
		public static List<CaseCellData> GetCaseCells()
		{
			IEnumerable<CaseItem> casesResult = db.GetCaseItems();
			List<CaseCellData> cases = new List<CaseCellData>();
			foreach (CaseItem aCase in casesResult){
				// AddDate and LastChange are parsed with Convert.ToDateTime, so they must be in a
				// format the current culture accepts, or this throws.
				DateTime aDateTime = Convert.ToDateTime(aCase.AddDate);
				CaseCellData c = new CaseCellData(){ 
					IdCase = aCase.IdCase,
					Title = aCase.Title, 
					AddDate = aDateTime.ToString("dd'/'MM'/'yy"),
					LastChange = Convert.ToDateTime(aCase.LastChange)};
				cases.Add(c);
			}
			SortCases(cases);
			return cases;
		}
		/// <summary>
		/// Recipera la lista de casos en base al id del diagnostico pasado por parametro.
		/// </summary>
		public static List<CaseCellData> GetCaseCellsByDiagnosisId(int id)
		{
			IEnumerable<CaseItem> casesResult = db.GetCaseItemsByDiagnosisId(id);
			List<CaseCellData> cases = new List<CaseCellData>();
			foreach (CaseItem aCase in casesResult){
				DateTime aDateTime = Convert.ToDateTime(aCase.AddDate);
				CaseCellData c = new CaseCellData(){
					IdCase = aCase.IdCase,
					Title = aCase.Title, 
					AddDate = aDateTime.ToString("dd'/'MM'/'yy"),
					LastChange = Convert.ToDateTime(aCase.LastChange)};
				cases.Add(c);
			}
			SortCases(cases);

			return cases;
		}

		/// <summary>
		/// Ordena la lista de casos por su titulo.
		/// </summary>
		private static void SortCases(List<CaseCellData> cases){
			// Titles are compared by the text after their first space, parsed as an integer,
			// largest first: "Caso 12" sorts before "Caso 3". If either title has no space the
			// comparer returns -1, and a non-numeric suffix makes Convert.ToInt32 throw.
			cases.Sort(( CaseCellData x, CaseCellData y ) => {
					int a = x.Title.IndexOf(" ");
					if (a == -1)
						return -1;
					string parteNumerica = x.Title.Substring(a);
					int b = y.Title.IndexOf(" ");
					if (b == -1)
						return -1;
					return Convert.ToInt32(y.Title.Substring(b)).CompareTo(Convert.ToInt32(parteNumerica));
				});
		}

		/// <summary>
		/// Recipera la lista de casos favoritos para las celdas de FavouritesTable. 
		/// </summary>
		public static List<FavouritesCaseCellData> GetFavouritesCaseCells()
		{
			IEnumerable<CaseItem> casesResult = db.GetFavouritesCases();
			List<FavouritesCaseCellData> cases = new List<FavouritesCaseCellData>();
			foreach (CaseItem aCase in casesResult){
				FavouritesCaseCellData c = new FavouritesCaseCellData(){ 
					IdCase = aCase.IdCase,
					Title = aCase.Title 
				};
				cases.Add(c);
			}
			return cases;
		}
						
		/// <summary>
		/// Setea a wacthed al caso que tenga el id pasado por parametro. 
		/// </summary>
		public static void SetWatchedCase(int id)
		{
			db.SetWatchedCase(id);
		}

		/// <summary>
		/// Inserta y Elimina los items de los casos en la tabla CaseItem de la base de datos.
		/// </summary>
		public static void UpdateCaseItems(CaseData[] cItems)
		{
			// Items are applied in array order, so a delete and an insert for the same case take
			// effect in the order they arrive.
			foreach (CaseData item in cItems){
				if (item.IsDelete)
					db.DeleteCaseItem(item.IdCase);
				else
					db.InsertCaseItem(item.ToCaseItem());
			}
		}
	}
}
