/*
 * Loads one case's title and pages on a background thread, marks the case as watched, and clears
 * the preloader flag once loading is done, before the base update runs.
 */
using System;
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;

namespace MITANOR.ViewModels
{
    class CaseViewModel : BaseMITANORViewModel<CaseModel>
    {
        public int IdCase
        {
            get
            {
                return Model.IdCase;
            }
            set
            {
                Model.IdCase = value;
            }
        }

        public CaseViewModel()
        {
            Model.Preloader = true;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

        public override async Task UpdateModel()
        {
            await Task.Run(() =>
            {
                Model.Title = CaseDAO.GetCase(IdCase).Title;
                Model.Pages = CaseDAO.GetCasePages(IdCase);
                // Runs on every UpdateModel call, so each reload marks the case watched again.
                CaseDAO.SetWatchedCase(IdCase);
                Model.Preloader = false;
            });

            await base.UpdateModel();
        }
    }
}
