/*
 * Holds the zoom view's state: the case images and which one is selected, a marker toggle with its
 * icon, and a notes mode. Turning notes on hides and disables markers, and turning it off restores
 * them. HideMarkers saves the marker state in the two Last properties before changing it and reads
 * it back afterwards. Setting DrawMarkers needs CurrentImage to be non-null, so Images and a valid
 * SelectedIndex must come first.
 */
namespace MITANOR.Models
{
	using Entities;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Privoto.Xamarin.Mvvm;

	internal class ZoomModel : BaseModel
	{
		public const string MARKER_ENABLED_PLUS = "ic_celblue.png";
		public const string MARKER_ENABLED_CROSS = "ic_xblue.png";
		public const string MARKER_DISABLED_PLUS = "ic_celgrey.png";
		public const string MARKER_DISABLED_CROSS = "ic_xgrey.png";
		public const string SHOW_NOTES = "View Notes";
		public const string HIDE_NOTES = "Done";

		/// <summary>
		/// Flips between SHOW_NOTES and HIDE_NOTES whenever ShowNotes changes.
		/// </summary>
		private string notesName = SHOW_NOTES;

		public string NotesName
		{
			get { return notesName; }
			set { SetProperty(ref notesName, value); }
		}

		public int ImageId { get; set; }

		public int CaseId { get; set; }

		public string ImageType { get; set; }

		private List<CaseImageItem> images;

		public List<CaseImageItem> Images
		{
			get { return images; }
			set { SetProperty(ref images, value); }
		}

		private CaseImageItem currentImage;

		public CaseImageItem CurrentImage
		{
			get { return currentImage; }
			set { SetProperty(ref currentImage, value); }
		}

		public int PreviousIndex { get; set; }

		private int selectedIndex;

		public int SelectedIndex
		{
			get { return selectedIndex; }
			// The index is always stored, but CurrentImage changes only when the index is in
			// range. With three images, setting 3 stores 3 and leaves the previous CurrentImage in
			// place.
			set 
			{ 
				SetProperty(ref selectedIndex, value);
				if (Images != null && value >= 0 && value < Images.Count)
				{
					CurrentImage = Images[value];
				}
			}
		}

		private int startIndex = -1;

		public int StartIndex
		{
			get { return startIndex; }
			set { SetProperty(ref startIndex, value); }
		}

		private bool drawMarkers;

		public bool DrawMarkers
		{
			// The icon changes only while markers are neither disabled nor hidden, so a disabled
			// state keeps the grey icon. A null CurrentImage throws here.
			set
			{
				SetProperty(ref drawMarkers, value);
				if (!MarkersDisabled && !HideMarkers)
				{
					MarkerIconName = value ? MARKER_ENABLED_CROSS : MARKER_ENABLED_PLUS;
				}
				CurrentImage.DrawMarkers = value;
			}
			get { return drawMarkers; }
		}

		private string markerIconName = MARKER_ENABLED_PLUS;

		public string MarkerIconName
		{
			get { return markerIconName; }
			set { SetProperty(ref markerIconName, value); }
		}

		private bool markersDisabled;

		public bool MarkersDisabled
		{
			get { return markersDisabled; }
			// Resets the icon to a plus, grey or blue, even when markers were being drawn.
			set 
			{ 
				SetProperty(ref markersDisabled, value);
				MarkerIconName = value ? MARKER_DISABLED_PLUS : MARKER_ENABLED_PLUS;
			}
		}

		private bool showNotes;

		public bool ShowNotes
		{
			set
			{
				// Acts only when the value really changes, so setting the same value twice does
				// not repeat the save and restore in HideMarkers.
				if (SetProperty(ref showNotes, value))
				{
					NotesName = value ? HIDE_NOTES : SHOW_NOTES;
					HideMarkers = value;
				}
			}
			get { return showNotes; }
		}

		private bool hideMarkers;

		public bool HideMarkers
		{
			get { return hideMarkers; }
			// The order matters. Markers are disabled before drawing is switched off, so the
			// DrawMarkers setter leaves the grey plus in place. With drawing on and markers
			// enabled, hiding saves true and false. Unhiding then sets the icon to a blue plus and
			// then a blue cross.
			set 
			{ 
				SetProperty(ref hideMarkers, value);
				if (value)
				{
					LastMarkerVisibility = DrawMarkers;
					LastMarkerAvailability = MarkersDisabled;
					MarkersDisabled = true;
					DrawMarkers = false;
				}
				else
				{
					MarkersDisabled = LastMarkerAvailability;
					DrawMarkers = LastMarkerVisibility;
				}
			}
		}

		/// <summary>
		/// Snapshot of DrawMarkers and MarkersDisabled taken when markers are hidden and restored
		/// when they are shown again.
		/// </summary>
		public bool LastMarkerVisibility { get; set; }

		public bool LastMarkerAvailability { get; set; }

		private bool preloader;

		public bool Preloader
		{
			set { SetProperty(ref preloader, value); }
			get { return preloader; }
		}
	}
}
