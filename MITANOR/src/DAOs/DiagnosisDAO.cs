using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using MITANOR.Entities;
using MITANOR.Models;

namespace MITANOR.DAOs
{
	static class DiagnosisDAO
	{
		private static DataBase db = DataBase.Instance;

		/// <summary>
		/// Removes the deleted diagnoses and stores the others.
		/// </summary>
		public static void UpdateDiagnosisItems(DiagnosisData[] items)
		{
			foreach (DiagnosisData item in items)
			{
				if (item.IsDeleted)
					db.DeleteDiagnosisItem(item.IdDiagnosis);
				else
					db.InsertDiagnosisItem(item.ToDiagnosisItem());
			}
		}

		/// <summary>
		/// All diagnoses, in title order.
		/// </summary>
		public static List<DiagnosisCellData> GetDiagnosesCells()
		{
			return db.GetDiagnosisItems()
				.Select(d => new DiagnosisCellData { IdDiagnosis = d.IdDiagnosis, Title = d.Title })
				.ToList();
		}

		/// <summary>
		/// The rows of a case's diagnosis page: its diagnosis and its treatment, then one row per
		/// diagnosis image.
		/// </summary>
		public static ObservableCollection<TreatmentCellData> GetDiagnosisCells(int idCase)
		{
			var caseItem = db.GetCaseItem(idCase);
			var cells = new ObservableCollection<TreatmentCellData>
			{
				new TreatmentCellData { IsTitle = true, Diagnosis = db.GetDiagnosisItem(caseItem.IdDiagnosis)?.Title },
				new TreatmentCellData { IsTitle = true, Treatment = caseItem.Treatment },
			};

			foreach (var image in db.GetImageItemsByType(idCase, ImageType.Diagnosis))
			{
				var data = ImageDAO.LoadMiniatureImage(image.IdImage);
				cells.Add(new TreatmentCellData
				{
					IsImage = true,
					IdImage = image.IdImage,
					ImageSource = data == null ? null : ImageSource.FromStream(() => new MemoryStream(data)),
				});
			}

			return cells;
		}
	}
}
