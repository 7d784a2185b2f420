/*
 * Tests of the shared, non-platform code. They check that each page builds from its XAML, that
 * ZoomModel keeps its marker, notes and icon state in step, that LatestModel's empty flags follow
 * its pages, that CaseData converts to a row, and that the root page's menu swaps and caches
 * detail pages. xUnit creates a new instance for each fact, so the constructor's setup runs before
 * every test and no state carries over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using MITANOR;
using MITANOR.Controls;
using MITANOR.Entities;
using MITANOR.Models;
using MITANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class SharedPartTests
    {
        /// <summary>
        /// Phone.Init runs before the App is created, so each page built in a test has an
        /// application in place.
        /// </summary>
        public SharedPartTests()
        {
            Phone.Init();
            new App();
        }

        [Fact]
        public void EveryViewButLaunchBuildsFromItsXaml()
        {
            // The assertions below look pages up by position: 2 is CasesView(), 12 is
            // LearningView, 16 is TabbedView and 18 is ZoomView. Inserting or reordering entries
            // breaks those lookups.
            var pages = new Page[]
            {
                new AboutUsView(), new CaseView(3), new CasesView(), new CasesView(1), new ContactUsView(),
                new DiagnosesView(), new DiagnosisView(3), new FavouritesView(), new FindUsView(),
                new GalleryView(3, ImageType.Radiology), new HistoryView(3), new LatestView(), new LearningView(3),
                new MITANOR.Views.MenuPage(), new ReferPatientView(), new SearchView(), new TabbedView(),
                new UsefulLinksView(), new ZoomView(3, 1, ImageType.All),
            };
            // FindByName resolves an x:Name from the loaded XAML, so each check shows that the
            // named element exists and has the expected control type.
            Assert.IsType<ZoomImage>(pages[18].FindByName<object>("ZoomImage"));
            Assert.IsType<ListView>(pages[2].FindByName<object>("casesList"));
            Assert.IsType<WebView>(pages[12].FindByName<object>("web"));
            // Both the order and the titles of the tabs are checked.
            Assert.Equal(new[] { "Latest", "Cases", "Diagnoses" }, ((TabbedView)pages[16]).Children.Select(p => p.Title));
        }

        /// <summary>
        /// Images is set before SelectedIndex, so index 0 refers to an existing entry and
        /// CurrentImage is not null in the marker tests.
        /// </summary>
        static ZoomModel ZoomModelWithImage()
        {
            var model = new ZoomModel { Images = new List<CaseImageItem> { new CaseImageItem(new ImageItem { IdImage = 1 }) } };
            model.SelectedIndex = 0;
            return model;
        }

        [Fact]
        public void NotesHideTheMarkersAndDoneRestoresThem()
        {
            var model = ZoomModelWithImage();
            model.DrawMarkers = true;
            Assert.Equal(ZoomModel.MARKER_ENABLED_CROSS, model.MarkerIconName);
            Assert.True(model.CurrentImage.DrawMarkers);

            // Opening notes turns marker drawing off on both the model and the current image. It
            // also disables the marker button, which switches the icon to the grey plus.
            model.ShowNotes = true;
            Assert.Equal((false, true, ZoomModel.HIDE_NOTES), (model.DrawMarkers, model.MarkersDisabled, model.NotesName));
            Assert.Equal(ZoomModel.MARKER_DISABLED_PLUS, model.MarkerIconName);
            Assert.False(model.CurrentImage.DrawMarkers);

            // Closing notes brings back the earlier DrawMarkers value of true, so the icon returns
            // to the enabled cross.
            model.ShowNotes = false;
            Assert.Equal((true, false, ZoomModel.SHOW_NOTES), (model.DrawMarkers, model.MarkersDisabled, model.NotesName));
            Assert.Equal(ZoomModel.MARKER_ENABLED_CROSS, model.MarkerIconName);
        }

        [Fact]
        public void DisabledMarkersKeepTheGreyIcon()
        {
            var model = ZoomModelWithImage();
            model.MarkersDisabled = true;
            // While markers are disabled, setting DrawMarkers does not take effect, so the icon
            // stays the grey plus.
            model.DrawMarkers = true;
            Assert.Equal(ZoomModel.MARKER_DISABLED_PLUS, model.MarkerIconName);
            // Once re-enabled, the icon is the plus rather than the cross, which shows that
            // drawing stayed off.
            model.MarkersDisabled = false;
            Assert.Equal(ZoomModel.MARKER_ENABLED_PLUS, model.MarkerIconName);
        }

        [Fact]
        public void LatestModelFlagsFollowItsPages()
        {
            // A new model has no pages, so IsEmpty and IsNotEmpty start as true and false.
            var model = new LatestModel();
            Assert.Equal((true, false), (model.IsEmpty, model.IsNotEmpty));
            var pages = new[] { new CarouselCaseItem { IdCase = 25 }, new CarouselCaseItem { IdCase = 12 } };
            // Setting Pages makes the first page current and flips both flags.
            model.Pages = pages;
            Assert.Same(pages[0], model.CurrentPage);
            Assert.Equal((false, true), (model.IsEmpty, model.IsNotEmpty));
            // An empty array clears CurrentPage to null rather than keeping the old page.
            model.Pages = new CarouselCaseItem[0];
            Assert.Null(model.CurrentPage);
            Assert.Equal((true, false), (model.IsEmpty, model.IsNotEmpty));
        }

        [Fact]
        public void CaseDataBecomesAFreshRow()
        {
            // ToCaseItem joins the tags with commas, so {"bone","knee"} becomes "bone,knee". The
            // other fields are copied across unchanged.
            var item = new CaseData { IdCase = 3, Title = "Case 3", Tags = new[] { "bone", "knee" }, LastChange = "2026-01-10 12:00:00", IdDiagnosis = 1 }.ToCaseItem();
            Assert.Equal((3, "Case 3", "bone,knee", "2026-01-10 12:00:00", 1), (item.IdCase, item.Title, item.Tags, item.LastChange, item.IdDiagnosis));
            // A converted row always starts as neither favourite nor watched.
            Assert.Equal((0, 0), (item.IsFavourite, item.IsWatched));
            // An empty tag array becomes an empty string.
            Assert.Equal("", new CaseData().ArrayToString(new string[0]));
        }

        [Fact]
        public void MenuOpensTheTargetPageAndReusesACachedOne()
        {
            var root = new RootPage();
            var menu = ((MITANOR.Views.MenuPage)root.Flyout).Menu;
            var entries = ((IEnumerable<MITANOR.Views.MenuItem>)menu.ItemsSource).ToList();
            // The first detail page is kept so the test can later check that Home brings back this
            // same instance.
            var home = root.Detail;

            // Selecting an entry replaces Detail with a NavigationPage rooted at the target view.
            // It also clears the selection, so the same entry can be chosen again.
            menu.SelectedItem = entries.Single(e => e.Title == "About us");
            var about = (NavigationPage)root.Detail;
            Assert.IsType<AboutUsView>(about.RootPage);
            Assert.Null(menu.SelectedItem);

            // Going back to Home and then to About us yields the earlier instances, so each
            // entry's page is created once and reused.
            menu.SelectedItem = entries.Single(e => e.Title == "Home");
            Assert.Same(home, root.Detail);
            menu.SelectedItem = entries.Single(e => e.Title == "About us");
            Assert.Same(about, root.Detail);
            Assert.Equal(6, entries.Count);
        }
    }
}
