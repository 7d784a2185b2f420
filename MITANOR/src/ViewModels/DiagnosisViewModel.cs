/*
 * Loads the diagnosis cells of one case on a background thread and opens a zoom page when an image
 * cell is tapped.
 */
using System;
using System.Threading.Tasks;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.DAOs;
using Xamarin.Forms;
using MITANOR.Entities;
using MITANOR.Views;
using MITANOR.Interfaces;

namespace MITANOR.ViewModels
{
    class DiagnosisViewModel : BaseMITANORViewModel<DiagnosisModel>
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

        public DiagnosisViewModel()
        {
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
                Model.Cells = DiagnosisDAO.GetDiagnosisCells(IdCase);
            });

            // Set after the background load returns, so Loaded turns true only once Cells is
            // filled.
            Model.Loaded = true;

            await base.UpdateModel();
        }

        /// <summary>
        /// Ignores values that are not TreatmentCellData and cells that are not images; an image
        /// cell pushes a ZoomView for this case, without animation.
        /// </summary>
        internal async Task ItemSelected(object value)
        {
            var data = value as TreatmentCellData;
            if (data != null)
            {
                if (data.IsImage)
                {
                    await Navigation.PushAsync(
                        new ZoomView(IdCase, data.IdImage, ImageType.Diagnosis), false);
                }
            }
        }
    }
}
