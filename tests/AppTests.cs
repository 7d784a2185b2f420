/*
 * End-to-end tests that start the app, drive its screens with text commands and check both what
 * the screen prints and what the database stores. OnPhone brackets each test with a start and a
 * finish on the main thread; Show appends a "show" command so the printed lines describe the final
 * screen, and Rows keeps only list rows. EditContent rewrites the JSON files that the content
 * server reads, so the next resume or launch-page sync picks up the changes. State outlives a test
 * because the database is shared, so favourite flags, server content and the stored last-update
 * time are put back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.Graphics;
using Android.Net;
using MITANOR;
using MITANOR.Controls;
using MITANOR.DAOs;
using MITANOR.Droid;
using MITANOR.Entities;
using MITANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class AppTests
    {
        public AppTests() => Phone.Init();

        /// <summary>
        /// Used directly to set up state and to check what the app stored, alongside the commands.
        /// </summary>
        static DataBase Db => DataBase.Instance;

        /// <summary>
        /// Loads the case content and the removed-images array, lets the caller edit both in place,
        /// and writes both back to the folder the server was started with.
        /// </summary>
        static void EditContent(Action<JsonNode, JsonArray> edit)
        {
            var cases = JsonNode.Parse(File.ReadAllText(Phone.ContentFile("cases.json")));
            var removed = JsonNode.Parse(File.ReadAllText(Phone.ContentFile("removed_images.json"))).AsArray();
            edit(cases, removed);
            File.WriteAllText(Phone.ContentFile("cases.json"), cases.ToJsonString());
            File.WriteAllText(Phone.ContentFile("removed_images.json"), removed.ToJsonString());
        }

        /// <summary>
        /// Single throws when the id is missing or repeated, so a wrong id fails the test at the
        /// edit rather than later.
        /// </summary>
        static JsonNode Case(JsonNode content, int id) => content["case_list"].AsArray().Single(c => (int)c["id_case"] == id);

        /// <summary>A resume syncs at the launch view, then returns to the same root page.</summary>
        static void Resume(MainActivity activity)
        {
            // The same page object must be the main page after the resume, not a rebuilt one.
            var root = MainActivity.App.MainPage;
            Phone.OnMainThread(() =>
            {
                Android.App.Activity.SendToBackground();
                Android.App.Activity.BringToForeground();
            });
            Assert.Same(root, MainActivity.App.MainPage);
        }

        /// <summary>Starts the app, runs the test on it through the phone, and closes the app.</summary>
        static void OnPhone(Action test)
        {
            var activity = Phone.Start();
            try
            {
                test();
            }
            finally
            {
                // Finishing on the main thread even after a failure means the next Phone.Start
                // begins with the app closed.
                Phone.OnMainThread(activity.Finish);
            }
        }

        /// <summary>The screen after the commands.</summary>
        static string[] Show(params string[] commands) => Phone.Run(commands.Append("show").ToArray());

        /// <summary>
        /// Keeps only lines printed as list rows, dropping the page, toolbar and other screen
        /// lines.
        /// </summary>
        static string[] Rows(params string[] commands) => Show(commands).Where(line => line.StartsWith("row: ")).ToArray();

        [Fact]
        public void SearchListsTheCasesWhoseTitleOrTagHoldsTheTextAndOpensTheChosenOne()
        {
            OnPhone(() =>
            {
                // "BONE" matches in any letter case; the second type command replaces the text
                // rather than appending, since "SE 25" on its own lists Case 25; "femur" appears
                // only in an image comment, so nothing is listed for it.
                Assert.Equal(new[] { "row: Case 3", "row: Case 12" }, Rows("tap Search", "type BONE"));
                Assert.Equal(new[] { "row: Case 25" }, Rows("type SE 25"));
                Assert.Empty(Rows("type femur"));
                Assert.Equal("page: CaseView \"Case 3\"", Show("type KNEE", "tap Case 3")[0]);
            });
        }

        [Fact]
        public void FavouriteItemTogglesTheStoredFlagAndFavouritesListsExactlyThose()
        {
            OnPhone(() =>
            {
                try
                {
                    // The selected icon shows right after the tap, and the stored flag becomes 1.
                    Assert.Contains("toolbar: Search | Favourite (ic_favourite_selected.png)", Show("tap Cases", "tap Case 12", "tap Favourite"));
                    Assert.Equal(1, Db.GetCaseItem(12).IsFavourite);
                    Phone.Run("back", "tap Case 3");
                    // Set elsewhere since the page opened: the item unsets it.
                    Db.SetFavouriteCase(3);
                    // Case 3 was marked in the database after its page opened, so the tap must act
                    // on the stored flag and unset it instead of flipping the state the page had
                    // when it opened.
                    Assert.Contains("toolbar: Search | Favourite (ic_favourite.png)", Show("tap Favourite"));
                    Assert.Equal(0, Db.GetCaseItem(3).IsFavourite);
                    // Favourites then lists exactly the cases still flagged, which is case 12
                    // alone.
                    Assert.Equal(new[] { "row: Case 12" }, Rows("back", "tap Favourites"));
                }
                finally
                {
                    // Both flags are cleared even when an assertion fails, because the database
                    // carries them into later tests.
                    Db.SetNonFavouriteCase(3);
                    Db.SetNonFavouriteCase(12);
                }
            });
        }

        [Fact]
        public void DiagnosisListsItsCasesInTheCaseListsOrderOrOpensItsOnlyCase()
        {
            OnPhone(() =>
            {
                // Osteosarcoma has two cases, so a list opens, ordered as the case list orders
                // them (12 before 3); Lipoma has one, so its case opens directly.
                var screen = Show("tap Diagnoses", "tap Osteosarcoma");
                Assert.Equal("page: CasesView \"Cases\"", screen[0]);
                Assert.Equal(new[] { "row: Case 12 · 15/01/26", "row: Case 3 · 02/11/25" }, screen.Where(line => line.StartsWith("row: ")));
                Assert.Equal("page: CaseView \"Case 25\"", Show("back", "tap Lipoma")[0]);
            });
        }

        [Fact]
        public void ActionBarShowsTheArrowOnAPushedCaseAndTheMenuIconBack()
        {
            OnPhone(() =>
            {
                // A case pushed from the list shows the back arrow, and going back restores the
                // menu icon.
                Assert.Contains("action bar icon: ic_arrow", Show("tap Cases", "tap Case 3"));
                Assert.Contains("action bar icon: ic_hamburger", Show("back"));
            });
        }

        [Fact]
        public void GalleryTileAndCarouselOpenTheZoomPageOnTheirImageAndSwipesTurnIt()
        {
            OnPhone(() =>
            {
                // Case 3's radiology gallery holds 3 images, and tapping the second opens zoom on
                // image 2 of 3.
                Assert.Contains(Show("tap Cases", "tap Case 3", "tap Radiology", "tap image 2"), line => line.StartsWith("zoom image: 2 of 3, full image"));
                // Two backs return to the case page; one swipe moves the carousel to its second of
                // four entries, and each later swipe turns the zoom page by one.
                Assert.Contains(Show("back", "back", "swipe left", "tap carousel"), line => line.StartsWith("zoom image: 2 of 4, full image"));
                Assert.Contains(Show("swipe left"), line => line.StartsWith("zoom image: 3 of 4, full image"));
                Assert.Contains(Show("swipe right"), line => line.StartsWith("zoom image: 2 of 4, full image"));
            });
        }

        [Fact]
        public void SyncsAtStartAndResumeAndStartsOffline()
        {
            var activity = Phone.Start();
            try
            {
                // First sync: everything stored, images saved full and resized to the screen.
                Assert.IsType<RootPage>(MainActivity.App.MainPage);
                // The first sync stores all three cases and both diagnoses and downloads every
                // image.
                Assert.Equal(new[] { 3, 12, 25 }, Db.GetCaseItems().Select(c => c.IdCase).OrderBy(id => id));
                Assert.Equal(new[] { "Lipoma", "Osteosarcoma" }, Db.GetDiagnosisItems().Select(d => d.Title));
                Assert.Empty(Db.GetUndownloadedImageItems());
                Assert.Equal(2, Db.GetMarkerItemsByImageId(1).Count());
                Assert.Equal("Lateral view of the distal femur.", Db.GetCommentItemsByImageId(1).Single().Text);
                Assert.Equal("2026-03-01 08:00:00", Db.GetLastUpdate());
                var full = File.ReadAllBytes(Phone.PhoneFile("2.jpg"));
                var small = File.ReadAllBytes(Phone.PhoneFile("2m.jpg"));
                // The full copy keeps its own 600-pixel width, while the "m" copy is resized to
                // the screen that Phone.Start created, 720 by 960 here.
                Assert.Equal(600, BitmapFactory.DecodeByteArray(full, 0, full.Length).Width);
                Assert.Equal((720, 960), (BitmapFactory.DecodeByteArray(small, 0, small.Length).Width, BitmapFactory.DecodeByteArray(small, 0, small.Length).Height));

                // Second sync: only what changed since, and a favourite survives its case's update.
                Db.SetFavouriteCase(12);
                // Case 3 gets a new title without a newer last_change, so an incremental sync must
                // skip it; cases 12 and 25 change with newer times, and image 2 is listed as
                // removed.
                EditContent((content, removed) =>
                {
                    Case(content, 3)["title"] = "Case 3 not sent";
                    Case(content, 12)["treatment"] = "Updated treatment.";
                    Case(content, 12)["last_change"] = "2026-04-01 08:00:00";
                    Case(content, 25)["is_deleted"] = true;
                    Case(content, 25)["last_change"] = "2026-04-01 08:00:00";
                    removed.Add(new JsonObject { ["id_image"] = 2, ["removed"] = "2026-04-01 08:00:00" });
                });
                Resume(activity);
                Assert.Null(Db.GetCaseItem(25));
                Assert.Null(Db.GetImageItem(2));
                // The title stays "Case 3" because its last_change was not advanced.
                Assert.Equal("Case 3", Db.GetCaseItem(3).Title);
                // The treatment update arrives, and the favourite flag set before it survives as
                // 1.
                Assert.Equal(("Updated treatment.", 1), (Db.GetCaseItem(12).Treatment, Db.GetCaseItem(12).IsFavourite));

                // Offline: the root page with what is stored; back online, the change arrives.
                EditContent((content, removed) =>
                {
                    Case(content, 3)["is_deleted"] = true;
                    Case(content, 3)["last_change"] = "2026-05-01 08:00:00";
                });
                // With the network reported as unavailable, the resume shows the root without
                // syncing, so the pending deletion of case 3 does not arrive.
                ConnectivityManager.NetworkAvailable = false;
                Resume(activity);
                Assert.NotNull(Db.GetCaseItem(3));
                // Online, but the server can't be reached: the same.
                ConnectivityManager.NetworkAvailable = true;
                // Network reported as available but the server is stopped: the sync must fail
                // quietly and still return to the root page.
                Phone.StopServer();
                try
                {
                    Resume(activity);
                }
                finally
                {
                    // Restarted in finally so later steps and later tests have a server to reach.
                    Phone.StartServer();
                }
                Assert.NotNull(Db.GetCaseItem(3));
                Resume(activity);
                // Once the server is reachable again, the deletion of case 3 arrives.
                Assert.Null(Db.GetCaseItem(3));

                // A launch page shown again after it went syncs again, images and all.
                var launch = new LaunchView(MainActivity.App);
                EditContent((content, removed) =>
                {
                    Case(content, 3)["is_deleted"] = false;
                    Case(content, 3)["title"] = "Case 3";
                    Case(content, 3)["last_change"] = "2026-06-01 08:00:00";
                });
                Phone.OnMainThread(() => MainActivity.App.MainPage = launch);
                // Case 3 comes back with its images, and all of them are downloaded during this
                // sync.
                Assert.Empty(Db.GetUndownloadedImageItems());
                EditContent((content, removed) =>
                {
                    Case(content, 12)["treatment"] = "Second update.";
                    Case(content, 12)["last_change"] = "2026-07-01 08:00:00";
                });
                Phone.OnMainThread(() => MainActivity.App.MainPage = launch);
                // The second showing of the same page object syncs again and then hands over to
                // the root page.
                Assert.IsType<RootPage>(MainActivity.App.MainPage);
                Assert.Equal("Second update.", Db.GetCaseItem(12).Treatment);
            }
            finally
            {
                // The next start syncs the repository's content in full again.
                ConnectivityManager.NetworkAvailable = true;
                Phone.RestoreContent();
                Db.UpdateLastUpdate(null);
                // Case 12's flag is cleared here as well, because it survives resyncs.
                Db.SetNonFavouriteCase(12);
                Phone.OnMainThread(activity.Finish);
            }
        }
    }
}
