/*
 * Loads the latest pages on a worker thread, with the model's Preloader flag raised while they
 * load and Loaded set once they are in.
 */
using System.Threading.Tasks;
using MITANOR.DAOs;
using MITANOR.Interfaces;
using MITANOR.Models;
using MITANOR.Mvvm;

namespace MITANOR.ViewModels
{
    class LatestViewModel : BaseMITANORViewModel<LatestModel>, ILatestViewModel
    {
        public override async Task UpdateModel()
        {
            Model.Preloader = true;
            await Task.Run(() =>
            {
                Model.Pages = CaseDAO.GetLatestPages();
            });
            Model.Loaded = true;
            Model.Preloader = false;

            await base.UpdateModel();
        }
    }
}
