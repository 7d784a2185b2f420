using System.Collections.Generic;
using System.Threading.Tasks;
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Interfaces;
using MITANOR.Models;
using MITANOR.Mvvm;
using Xamarin.Forms;

namespace MITANOR.ViewModels
{
    class ZoomViewModel : BaseMITANORViewModel<ZoomModel>
    {
        private ISaveAndLoad fileIO = DependencyService.Get<ISaveAndLoad>();

        public ZoomViewModel()
        {
            Model.Preloader = true;
        }

        /// <summary>
        /// Loads the case's images of the type and shows the one the page was opened with.
        /// </summary>
        public override async Task UpdateModel()
        {
            List<CaseImageItem> images = null;
            await Task.Run(() =>
            {
                images = CaseDAO.GetCaseImages(Model.CaseId, Model.ImageType);
            });

            int index = images.FindIndex(image => image.Id == Model.ImageId);
            Model.Images = images;
            Model.StartIndex = index;
            Model.PreviousIndex = index;
            Model.SelectedIndex = index;
            ShowImage(index);
            Model.Preloader = false;

            await base.UpdateModel();
        }

        /// <summary>
        /// The pager moved to another image (e: its index): the previous image's full data is
        /// released and the new one's loaded.
        /// </summary>
        public void UpdateImages(object e)
        {
            int index = (int)e;
            if (Model.Images == null || index == Model.PreviousIndex)
                return;

            if (Model.PreviousIndex >= 0 && Model.PreviousIndex < Model.Images.Count)
                Model.Images[Model.PreviousIndex].ImageData = null;

            Model.PreviousIndex = index;
            Model.SelectedIndex = index;
            ShowImage(index);
        }

        /// <summary>
        /// Shows or hides the markers, unless the image has none.
        /// </summary>
        public void MarkerTapped()
        {
            if (!Model.MarkersDisabled)
                Model.DrawMarkers = !Model.DrawMarkers;
        }

        /// <summary>
        /// Loads the image's full data; markers are disabled on an image without any, and keep
        /// their shown state on one that has them. While notes are shown that state is kept to be
        /// restored when they close.
        /// </summary>
        private void ShowImage(int index)
        {
            if (index < 0 || index >= Model.Images.Count)
                return;

            var image = Model.Images[index];
            image.ImageData = fileIO.LoadImage(image.Id.ToString());
            bool noMarkers = (image.MarkersSource?.Count ?? 0) == 0;
            if (Model.HideMarkers)
            {
                Model.LastMarkerAvailability = noMarkers;
                Model.LastMarkerVisibility = Model.LastMarkerVisibility && !noMarkers;
            }
            else
            {
                Model.MarkersDisabled = noMarkers;
                Model.DrawMarkers = Model.DrawMarkers && !noMarkers;
            }
        }
    }
}
