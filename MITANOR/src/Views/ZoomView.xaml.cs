/*
 * Code-behind for the zoom page: it builds a ZoomViewModel holding the case, image and image type,
 * and forwards image changes and toolbar taps to it.
 */
using System;
using Xamarin.Forms;
using MITANOR.ViewModels;

namespace MITANOR.Views
{
    public partial class ZoomView : Mvvm.BaseMITANORView
    {
        public ZoomView(int caseId, int imageId, string imageType)
            : base(new ZoomViewModel())
        {
            this.InitializeComponent();

            (ViewModel as ZoomViewModel).Model.CaseId = caseId;
            (ViewModel as ZoomViewModel).Model.ImageId = imageId;
            (ViewModel as ZoomViewModel).Model.ImageType = imageType;

            // Each selection change on ZoomImage is passed on to UpdateImages with its event
            // argument.
            ZoomImage.SelectedIndexChanged += ZoomView_SelectedIndexChanged;
        }

        void ZoomView_SelectedIndexChanged(object sender, object e)
        {
            (ViewModel as ZoomViewModel).UpdateImages(e);
        }

        void ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clears the selection right away, so a tapped comment does not stay selected.
            CommentsList.SelectedItem = null;
        }

        void ToolbarItemClicked(object sender, EventArgs e)
        {
            // Both toolbar items share this handler, and the sender tells the notes toggle apart
            // from the marker action.
            if (sender == ViewNotes)
            {
                (ViewModel as ZoomViewModel).Model.ShowNotes = !(ViewModel as ZoomViewModel).Model.ShowNotes;
            }
            else if (sender == ShowMarkers)
            {
                (ViewModel as ZoomViewModel).MarkerTapped();
            }
        }
    }
}
