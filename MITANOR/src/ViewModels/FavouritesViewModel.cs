/*
 * Loads the favourite case cells on a worker thread and sets IsNotEmpty from whether any came
 * back, then runs the base update once the model holds the new list.
 */
using System.Linq;
using MITANOR.Interfaces;
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;

namespace MITANOR.ViewModels
{
    class FavouritesViewModel : BaseMITANORViewModel<FavouritesModel>
    {
        public FavouritesViewModel()
        {
        }
                                
        public override async Task UpdateModel()
        {
            await Task.Run(() =>
            {
                Model.FavouritesCases = CaseDAO.GetFavouritesCaseCells();

                if (Model.FavouritesCases.Count() > 0)
                {
                    Model.IsNotEmpty = true;
                }
                else
                {
                    Model.IsNotEmpty = false;
                }
            });

            // This runs only after the worker task has set both FavouritesCases and IsNotEmpty.
            await base.UpdateModel();
        }
    }
}
