/*
 * Holds the treatment cells for one case, plus a flag that can only be set from inside this
 * assembly.
 */
namespace MITANOR.Models
{
	using System.Collections.ObjectModel;
	using Privoto.Xamarin.Mvvm;
	using Entities;

	internal class DiagnosisModel : BaseModel
	{
		public int IdCase { get; set; }

		/// <summary>
		/// Starts as an empty collection, so readers see no cells instead of null.
		/// </summary>
		private ObservableCollection<TreatmentCellData> cells = new ObservableCollection<TreatmentCellData>();

		public ObservableCollection<TreatmentCellData> Cells
		{
			set { SetProperty(ref cells, value); }
			get { return cells; }
		}

		public bool Loaded { get; internal set; }
	}
}
