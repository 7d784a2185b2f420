/*
 * Diagnosis list under the hamburger icon. Choosing a diagnosis loads its case cells from CaseDAO
 * and opens either that single case directly or a CasesView filtered to the diagnosis.
 */
using MITANOR.DAOs;
using MITANOR.Models;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MITANOR.Views
{
	public partial class DiagnosesView : BaseMITANORView
    {
        public DiagnosesView()
            : base(new DiagnosesViewModel())
        {
            InitializeComponent();
        }

		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_hamburger.png");
			base.OnAppearing();
		}

		protected override void OnBackNavigate()
		{
			ChangeActionBarIcon("ic_hamburger.png");
			base.OnBackNavigate ();
		}

		async private void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
			// Disable additional selections
			if(diagnosesList.SelectedItem != null && CanNavigate())
			{
				var idDiagnosis = (diagnosesList.SelectedItem as DiagnosisCellData).IdDiagnosis;

				// Clear selected item
				diagnosesList.SelectedItem = null;

				// The count decides the route: 1 opens CaseView for that case, while 0 or several
				// open CasesView for the diagnosis.
				List<CaseCellData> cellData = CaseDAO.GetCaseCellsByDiagnosisId(idDiagnosis);

				// If there is only one case, forward the user directly to that case
				if (cellData.Count == 1)
				{
					CaseView caseView = new CaseView(cellData[0].IdCase);
					await Navigation.PushAsync(caseView, false);
				}
				else
				{
					CasesView casesView = new CasesView(idDiagnosis);
					await Navigation.PushAsync(casesView, false);
				}
			}
		}
	}
}
