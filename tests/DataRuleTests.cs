/*
 * Tests of the data layer's rules and of a few app pages, run against the app's own database.
 * Cases use ids from 901 and diagnosis 900, and images and markers use ids from 9001, so the
 * synced content is not touched; WithCases and the finally blocks remove these rows afterwards.
 * The page tests capture console output with Phone.Printed and compare each printed line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MITANOR;
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Interfaces;
using MITANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>The data layer's rules, on rows of their own that each test removes again.</summary>
    public class DataRuleTests
    {
        public DataRuleTests() => Phone.Init();

        static DataBase Db => DataBase.Instance;

        /// <summary>
        /// Defaults give every case diagnosis 900, the same add date and empty tags, so each test
        /// varies only what it checks.
        /// </summary>
        static CaseItem NewCase(int id, string title, string lastChange, int idDiagnosis = 900, string addDate = "2026-01-01 10:00:00")
            => new CaseItem { IdCase = id, Title = title, AddDate = addDate, LastChange = lastChange, IdDiagnosis = idDiagnosis, Tags = "" };

        /// <summary>
        /// The rows are deleted in finally, so a failed assertion does not leave them for later
        /// tests.
        /// </summary>
        static void WithCases(IEnumerable<CaseItem> cases, Action test)
        {
            foreach (var item in cases) Db.InsertCaseItem(item);
            try { test(); }
            finally { foreach (var item in cases) Db.DeleteCaseItem(item.IdCase); }
        }

        [Fact]
        public void InsertUpdatesOnlyANewerCaseAndKeepsTheFavourite()
        {
            WithCases(new[] { NewCase(901, "Case 901", "2026-01-01 10:00:00") }, () =>
            {
                Db.SetFavouriteCase(901);
                // An older last_change is ignored, so the title stays "Case 901"; a newer one
                // replaces the row but keeps IsFavourite at 1.
                Db.InsertCaseItem(NewCase(901, "older", "2025-12-31 10:00:00"));
                Assert.Equal("Case 901", Db.GetCaseItem(901).Title);
                Db.InsertCaseItem(NewCase(901, "newer", "2026-01-02 10:00:00"));
                Assert.Equal(("newer", 1), (Db.GetCaseItem(901).Title, Db.GetCaseItem(901).IsFavourite));
            });
        }

        [Fact]
        public void CaseListSortsByTheNumberInTheTitleAndLatestIsTheNewestCase()
        {
            // Expected order 100, 12, 3 shows the sort uses the number in the title, highest
            // first, not text order; case 904's add date is the latest, so it alone is returned as
            // latest.
            var cases = new[] { NewCase(902, "Case 3", "2026-01-01 10:00:00"), NewCase(903, "Case 100", "2026-01-01 10:00:00"), NewCase(904, "Case 12", "2026-01-01 10:00:00", addDate: "2099-01-01 10:00:00") };
            WithCases(cases, () =>
            {
                Assert.Equal(new[] { "Case 100", "Case 12", "Case 3" }, CaseDAO.GetCaseCellsByDiagnosisId(900).Select(c => c.Title));
                Assert.Equal(904, CaseDAO.GetLatestPages().Single().IdCase);
                Assert.Equal(900, Db.GetCaseItemByDiagnosisId(900).IdDiagnosis);
            });
        }

        [Fact]
        public void CaseImagesGetAnExtraEntryPastOneImage()
        {
            // Saved out of ImageOrder on purpose: radiology comes back sorted as 9002 then 9001,
            // then the pathology image, then an entry with Id 0 added because there is more than
            // one image; pathology alone has one image and no extra entry.
            Db.SaveImageItem(new ImageItem { IdImage = 9001, IdCase = 905, Type = ImageType.Radiology, ImageOrder = 2 });
            Db.SaveImageItem(new ImageItem { IdImage = 9002, IdCase = 905, Type = ImageType.Radiology, ImageOrder = 1 });
            Db.SaveImageItem(new ImageItem { IdImage = 9003, IdCase = 905, Type = ImageType.Pathology, ImageOrder = 1 });
            try
            {
                Assert.Equal(new[] { 9002, 9001, 9003, 0 }, CaseDAO.GetCaseImages(905, ImageType.All).Select(i => i.Id));
                Assert.Equal(new[] { 9003 }, CaseDAO.GetCaseImages(905, ImageType.Pathology).Select(i => i.Id));
            }
            finally
            {
                // Removes the three images even when an assertion fails.
                ImageDAO.DeleteImageItems(new[] { 9001, 9002, 9003 });
            }
        }

        [Fact]
        public void ResyncedMarkerIsUpdatedNotAddedAgain()
        {
            // The second save changes only the title, so a single stored row titled "renamed"
            // shows that the save matched the existing marker instead of adding one.
            var marker = new MarkerData { IdImage = 9004, Title = "first", PositionX = 0.25, PositionY = 0.5 };
            try
            {
                ImageDAO.SaveMarkerItem(marker.ToItem());
                marker.Title = "renamed";
                ImageDAO.SaveMarkerItem(marker.ToItem());
                var stored = Db.GetMarkerItemsByImageId(9004).ToList();
                Assert.Equal("renamed", stored.Single().Title);
            }
            finally
            {
                // Markers are removed with SQL on a connection from ISQLite, which the using
                // statement disposes.
                using (var connection = DependencyService.Get<ISQLite>().GetConnection())
                    connection.Execute("DELETE FROM [MarkerItem] WHERE [IdImage] = ?", 9004);
            }
        }

        [Fact]
        public void InfoPagesOpenMapDiallerMailAndLinks()
        {
            // Each tap prints the address it would open; Printed captures the console, so the
            // lines follow the tap order.
            var output = Phone.Printed(() =>
            {
                var contact = new ContactUsView();
                foreach (var name in new[] { "Address", "PhoneNr", "Email1" })
                {
                    var label = contact.FindByName<Label>(name);
                    label.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(label);
                }
                var links = new UsefulLinksView().FindByName<Label>("Lbl3");
                links.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(links);
            });
            Assert.Equal(new[]
            {
                "open geo:0,0?q=1%20Example%20Road,%20Sampletown%20AB1%202CD()",
                "open tel:01234567890",
                "open mailto:enquiries@hospital.example",
                "open http://www.pathsoc.org/",
            }, output);
        }

        [Fact]
        public void HomeButtonClosesADialogueOnlyWhenOneIsOpen()
        {
            // With no dialogue open the button reports false; with two open, one click pops only
            // the top one and reports true.
            var app = new App { MainPage = new ContentPage() };
            Assert.False(app.HomeButtonClicked());
            app.MainPage.Navigation.PushModalAsync(new ContentPage()).Wait();
            app.MainPage.Navigation.PushModalAsync(new ContentPage()).Wait();
            Assert.True(app.HomeButtonClicked());
            Assert.Single(app.MainPage.Navigation.ModalStack);
        }
    }
}
