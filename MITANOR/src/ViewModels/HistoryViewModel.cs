/*
 * Reads the clinical history text of the case in IdCase on a background thread and stores it in
 * the model before the base update runs.
 */
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;
using System.Net.Http;
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using MITANOR.Entities;

namespace MITANOR.ViewModels
{
    class HistoryViewModel : BaseMITANORViewModel<HistoryModel>
    {
        /// <summary>
        /// Must be set before UpdateModel, which looks the case up by this id.
        /// </summary>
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

        public HistoryViewModel()
        {
        }

        public override async Task UpdateModel()
        {
            await Task.Run(() =>
            {
                Model.ClinicalHistory = CaseDAO.GetCase(IdCase).ClinicalHistory;
            });

            await base.UpdateModel();
        }

    }
}
