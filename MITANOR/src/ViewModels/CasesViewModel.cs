/*
 * Fills the case list model with all cases, or only those of one diagnosis, depending on the id
 * given to the constructor.
 */
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;

namespace MITANOR.ViewModels
{
    class CasesViewModel : BaseMITANORViewModel<CasesModel>
    {             
        public CasesViewModel(int idDiagnosis = -1)
        {
            this.Model.IdDiagnosis = idDiagnosis;
        }

        public override async Task UpdateModel()
        {
            await Task.Run(() =>
            {
                // -1, the constructor default, means no diagnosis filter, so every case cell is
                // loaded.
                if (Model.IdDiagnosis == -1)
                {
                    Model.CaseCells = CaseDAO.GetCaseCells();
                }
                else
                {
                    Model.CaseCells = CaseDAO.GetCaseCellsByDiagnosisId(Model.IdDiagnosis);
                }
            });

            await base.UpdateModel();
        }        
    }
}
