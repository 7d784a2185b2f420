/*
 * Loads the diagnosis cells into the model on a background thread, then lets the base class finish
 * the update.
 */
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;

namespace MITANOR.ViewModels
{
    class DiagnosesViewModel : BaseMITANORViewModel<DiagnosesModel>
    {
        public DiagnosesViewModel()
        {
        }
                        
        public override async Task UpdateModel()
        {
            await Task.Run(() =>
            {
                this.Model.DiagnosisCells = DiagnosisDAO.GetDiagnosesCells();
            });

            await base.UpdateModel();
        }     
    }
}
