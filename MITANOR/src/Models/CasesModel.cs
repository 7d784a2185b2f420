namespace MITANOR.Models
{
	using System;
	using System.Collections.Generic;
	using Privoto.Xamarin.Mvvm;

	/// <summary>
	/// State for a list of cases, all of them or those of one diagnosis.
	/// </summary>
	internal class CasesModel : BaseModel
	{
		public int IdDiagnosis { get; set; }

		private List<CaseCellData> caseCells = new List<CaseCellData>();

		public List<CaseCellData> CaseCells
		{
			get { return caseCells; }
			set { SetProperty(ref caseCells, value); }
		}
	}

	/// <summary>
	/// One row in a case list.
	/// </summary>
	public class CaseCellData
	{
		public int IdCase { get; set; }

		public string Title { get; set; }

		public string AddDate { get; set; }

		public DateTime LastChange { get; set; }
	}
}
