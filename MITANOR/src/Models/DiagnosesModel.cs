namespace MITANOR.Models
{
	using System.Collections.Generic;
	using Privoto.Xamarin.Mvvm;

	/// <summary>
	/// State for the list of diagnoses.
	/// </summary>
	internal class DiagnosesModel : BaseModel
	{
		private List<DiagnosisCellData> diagnosisCells = new List<DiagnosisCellData>();

		public List<DiagnosisCellData> DiagnosisCells
		{
			get { return diagnosisCells; }
			set { SetProperty(ref diagnosisCells, value); }
		}
	}

	/// <summary>
	/// One row in the diagnoses list.
	/// </summary>
	public class DiagnosisCellData
	{
		public int IdDiagnosis { get; set; }

		public string Title { get; set; }
	}
}
