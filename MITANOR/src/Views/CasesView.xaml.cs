/*
 * List of cases: either all of them, marked by the id -1, or those of one diagnosis. Only the
 * filtered form shows the back arrow. Selecting a row opens that case after trimming the
 * navigation stack.
 */
using MITANOR.Models;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using MITANOR.Controls;

namespace MITANOR.Views
{
	public partial class CasesView : BaseMITANORView
    {
        public CasesView()
            : base (new CasesViewModel(-1))
        {
            InitializeComponent();
		}

		public CasesView (int idDiagnosis)
			: base (new CasesViewModel (idDiagnosis))
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			if ((ViewModel as CasesViewModel).Model.IdDiagnosis != -1)
			{
				ChangeActionBarIcon("ic_arrow.png");
			}

			base.OnAppearing();
		}

		protected override void OnBackNavigate()
		{
			if ((ViewModel as CasesViewModel).Model.IdDiagnosis != -1)
			{	
				ChangeActionBarIcon("ic_arrow.png");
			}

			base.OnBackNavigate ();
		}

		async private void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
			// Disable additional selections
			if(casesList.SelectedItem != null && CanNavigate())
			{
				// The id is read before the selection is cleared. Clearing raises ItemSelected
				// again with nothing selected, which the null check turns away.
				var idCase = (casesList.SelectedItem as CaseCellData).IdCase;

				// Clear selected item
				casesList.SelectedItem = null;

				// Remove any previously added CaseViews
				while (Navigation.NavigationStack.Count > 2)
				{
					// Keeps only the first and the top page, e.g. [A, B, C, D] becomes [A, D]
					// before the case is pushed.
					Page page = Navigation.NavigationStack[1];
					Navigation.RemovePage(page);
				}

				CaseView caseView = new CaseView(idCase);
				await Navigation.PushAsync(caseView, false);
			}
        }
	}
}
