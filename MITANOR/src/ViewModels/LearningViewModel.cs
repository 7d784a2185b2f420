/*
 * Loads the learning points of the case in IdCase into the model on a background thread, then runs
 * the base update; IdCase must be set first.
 */
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;

namespace MITANOR.ViewModels
{
    class LearningViewModel : BaseMITANORViewModel<LearningModel>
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

        public LearningViewModel()
        {
        }

        public override async Task UpdateModel()
        {
            await Task.Run(() =>
            {
                Model.LearningPoints = CaseDAO.GetCase(IdCase).LearningPoints;
            });

            await base.UpdateModel();
        }

    }
}
