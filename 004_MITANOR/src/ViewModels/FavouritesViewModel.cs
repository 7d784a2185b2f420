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

                // IsNotEmpty is only ever set to true here, never reset, so it keeps a true value
                // from an earlier load.
                if (Model.FavouritesCases.Count() > 0)
                {
                    Model.IsNotEmpty = true;
                }
            });

            await base.UpdateModel();
        }
    }
}
