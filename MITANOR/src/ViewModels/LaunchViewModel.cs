/*
 * Checks connectivity, posts the stored last-update marker to the content server, and deserializes
 * the reply into rootObject. A background task then writes cases, images, comments, markers,
 * diagnoses and image removals to the local database in one transaction, and downloads the images
 * the database lists as not downloaded, up to eight at a time, counting progress in the model.
 * When offline, or when the request fails, it waits briefly and treats the launch as complete. The
 * shared cts lets leaving the page stop every step, and the root page opens only once
 * downloadCompleted is true.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Interfaces;
using MITANOR.Models;
using Xamarin.Forms;
using Privoto.Xamarin.Mvvm;
using System.Text;
using System.Threading;
using System.Collections.Generic;

namespace MITANOR.ViewModels
{
    class LaunchViewModel : BaseViewModel<LaunchModel>
    {
        #region "private fields"        
        // The content server's address; the MITANOR_CMS_URL setting replaces it.
        private static readonly string adres = Environment.GetEnvironmentVariable("MITANOR_CMS_URL") ?? "https://cms.hospital.example/";

        /// <summary>
        /// The server reply from LoadContent, read by UpdateDataBase; null after a failed request.
        /// </summary>
        private Rootobject rootObject;
        /// <summary>
        /// True when nothing needed downloading, when the parallel download ran to completion, or
        /// when offline; Launch shows the root page only then.
        /// </summary>
        private bool downloadCompleted;
        #endregion

        #region "properties"
        /// <summary>
        /// Must be assigned before Launch ends, because a completed launch calls ShowRootPage on
        /// it.
        /// </summary>
        public App App { get; set; }
        #endregion

        #region "private objects"
        private DataBase db = DataBase.Instance;
        // The timeout is set here, as it can't be changed once the client sent a request.
        private HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        /// <summary>
        /// Platform services resolved through the Xamarin DependencyService when the view model is
        /// created.
        /// </summary>
        IImageResizer resizer = DependencyService.Get<IImageResizer>();
        ISaveAndLoad fileIO = DependencyService.Get<ISaveAndLoad>();
        INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();

        CancellationTokenSource cts = new CancellationTokenSource();
        #endregion

        public LaunchViewModel()
        {
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // A fresh token source, since the last disappearing cancelled the one before.
            cts = new CancellationTokenSource();
            await Launch();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cancelling stops both the database update and the download loop; rolling back
            // discards a partly written update, so the last-update marker stays as it was and the
            // next launch asks again.
            cts.Cancel();
            if (DataBase.Instance.IsInTransaction)
            {
                DataBase.Instance.RollbackTransaction();
            }
        }

        public async Task Launch()
        {
            networkConnection.CheckNetworkConnection();

            Model.IsIndicatorRunning = true;
            bool connected = networkConnection.IsConnected;

            if (connected)
            {
                // A failed request makes connected false, so the offline branch below runs and the
                // root page still opens without an update.
                connected = await LoadContent();
            }

            if (connected)
            {
                await Task.Run(() =>
                {                    
                    UpdateDataBase();
                    // UpdateDataBase has already rolled back when cancelled, so images are not
                    // fetched for data that was discarded.
                    if (cts.IsCancellationRequested)
                    {
                        return;
                    }
                    LoadImages();
                });
            }
            else
            {
                // A short pause before the root page opens, with downloadCompleted forced true so
                // the stored data is shown.
                await Task.Delay(500);
                downloadCompleted = true;
            }

            Model.ProgressbarVisibility = false;
            
            if (downloadCompleted)
            {
                this.App.ShowRootPage();
            }
            Model.IsIndicatorRunning = false;
        }

        /// <summary>
        /// Returns false and clears rootObject when the server can't be reached, the request times
        /// out, or the status is not a success; JSON parsing runs on a worker thread.
        /// </summary>
        private async Task<bool> LoadContent()
        {            
            HttpClient client = new HttpClient();
            string lastUpdate = db.GetLastUpdate();
            string jsonPostData = CreateRequestJson(lastUpdate);
            HttpResponseMessage response = null;
            try
            {
                response = await client.PostAsync(adres + "api/GetCases", new StringContent(jsonPostData, Encoding.UTF8));
            }
            // An unreachable server or a request that timed out leaves no response.
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            if (response != null && response.IsSuccessStatusCode)
            {
                string responseBody = await response.Content.ReadAsStringAsync();
                rootObject = await Task.Run(() => JsonConvert.DeserializeObject<Rootobject>(responseBody));
                return true;
            }
            else
            {
                rootObject = null;
                return false;
            }
        }

        /// <summary>
        /// With a stored marker v it builds {"format": "html", "last_update": "v"}; with null or
        /// empty it builds {"format": "html"}.
        /// </summary>
        private string CreateRequestJson(string lastUpdate)
        {
            string jsonData = "{\"format\": \"html\"";
            if (!String.IsNullOrEmpty(lastUpdate))
            {
                jsonData += ", \"last_update\": \"" + lastUpdate + "\"}";
            }
            else
            {
                jsonData += "}";
            }
            return jsonData;
        }        

        /// <summary>
        /// All writes share one transaction; lists the server left out as null are skipped.
        /// </summary>
        private void UpdateDataBase()
        {            
            DataBase.Instance.BeginTransaction();
            if (rootObject.CaseList != null)
            {
                CaseDAO.UpdateCaseItems(rootObject.CaseList);
                foreach (var caseObj in rootObject.CaseList)
                {
                    foreach (var image in caseObj.ImageList)
                    {
                        if (cts.IsCancellationRequested)
                        {
                            DataBase.Instance.RollbackTransaction();
                            return;
                        }
                        ImageDAO.SaveImageItem(image.ToImageItem(caseObj.IdCase));
                        // Old comments are removed before the new ones are saved, so a repeated
                        // update replaces the comments instead of duplicating them.
                        ImageDAO.RemoveExistingComments(image.IdImage);
                        foreach (var comment in image.CommentList)
                        {
                            ImageDAO.SaveCommentItem(comment.ToItem());
                        }

                        foreach (var marker in image.MarkersList)
                        {
                            ImageDAO.SaveMarkerItem(marker.ToItem());
                        }
                    }
                }
            }

            if (rootObject.DiagnosisList != null)
            {
                DiagnosisDAO.UpdateDiagnosisItems(rootObject.DiagnosisList);
            }

            if (rootObject.ImagesToRemove != null)
            {
                ImageDAO.DeleteImageItems(rootObject.ImagesToRemove);
            }

            // The server's UpdateDatetime is stored and then sent as last_update on the next
            // launch.
            db.UpdateLastUpdate(rootObject.UpdateDatetime);

            // OnDisappearing may already have rolled back, so commit only if the transaction is
            // still open.
            if (DataBase.Instance.IsInTransaction)
            {
                DataBase.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Saves the full image under its id and the resized copy under the id plus "m", for
        /// example 42 and 42m. It does this only when both byte arrays are non-empty; otherwise the
        /// item is not marked downloaded and progress is not counted.
        /// </summary>
        private async Task LoadImage(ImageItem pImageItem)
        {
            int id = pImageItem.IdImage;
            byte[] imageData = await DownloadImage(id);
            byte[] resizedData = ResizeImage(imageData);
            if (imageData != null && imageData.Length != 0 && resizedData != null && resizedData.Length != 0)
            {
                fileIO.SaveImage(id.ToString(), imageData);
                fileIO.SaveImage(id.ToString() + "m", resizedData);
                ImageDAO.SetImageDownloaded(pImageItem);
                // Up to eight workers increment the counter at once, so the update is serialized
                // on Model.
                lock (Model)
                {
                    Model.CurrentImage += 1;
                }
            }
        }

        private void LoadImages()
        {
            // An empty list completes the launch at once, without showing the progress bar.
            var imagesToDownload = ImageDAO.GetUndownloadedImageItems();
            Model.ImagesToDownload = imagesToDownload.Count;
            if (imagesToDownload.Count == 0)
            {
                downloadCompleted = true;
                return;
            }
            if (Model.ImagesToDownload > 0)
            {
                Model.ProgressbarVisibility = true;
            }
            DownloadImages(imagesToDownload);
        }

        private void DownloadImages(List<ImageItem> imageItemList)
        {
            // Replaces the shared token source, so a later OnDisappearing cancels this loop.
            cts = new CancellationTokenSource();
            ParallelOptions po = new ParallelOptions();
            po.CancellationToken = cts.Token;
            // At most eight images are in flight, and each worker blocks on its own LoadImage.
            po.MaxDegreeOfParallelism = 8;
            try
            {
                var result = Parallel.For(0, imageItemList.Count, po, (i) =>
                {
                    if (cts.IsCancellationRequested)
                    {
                        return;
                    }
                    var item = imageItemList[i];
                    LoadImage(item).Wait();
                });
                // A cancelled token makes Parallel.For throw OperationCanceledException; it is
                // caught with downloadCompleted unchanged, so the root page is not shown.
                downloadCompleted = result.IsCompleted;
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Uses the shared client with its five-minute timeout; id 42 requests adres +
        /// "api/Uploads/42.jpeg". Any failure is reported to Insights and yields null.
        /// </summary>
        private async Task<byte[]> DownloadImage(int idImage)
        {
            try
            {
                return await client.GetByteArrayAsync(adres + "api/Uploads/" + idImage.ToString() + ".jpeg");
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                return null;
            }
        }

        /// <summary>
        /// A null input, or any resizer exception, gives null, which LoadImage treats as a failed
        /// download.
        /// </summary>
        private byte[] ResizeImage(byte[] imageData)
        {
            try
            {
                if (imageData == null)
                {
                    return null;
                }
                return resizer.ResizeImageToScreen(imageData);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                return null;
            }
        }
    }
}
