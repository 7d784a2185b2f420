/*
 * Holds the clinical history text of one case for binding.
 */
namespace MITANOR.Models
{
	using Privoto.Xamarin.Mvvm;
	using Entities;

	internal class HistoryModel : BaseModel
	{
		public int IdCase { get; set; }

		private string clinicalHistory;

		public string ClinicalHistory
		{
			set { SetProperty(ref clinicalHistory, value); }
			get { return clinicalHistory; }
		}
	}
}
