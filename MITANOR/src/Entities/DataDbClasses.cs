/*
 * Wraps one SQLite connection as a process-wide singleton that creates the tables for cases,
 * diagnoses, images, comments, markers, the last-update stamp and app info, and exposes typed read
 * and write methods for each. Construction builds the tables, then wipes and rebuilds when the
 * AppInfo row is absent or flags a wipe. Reads and writes lock on the connection object, and list
 * queries materialise inside the lock. Case and diagnosis inserts overwrite a stored row only when
 * the incoming LastChange string sorts after it, and image saves keep the stored download flag.
 */
using System.Collections.Generic;
using System.Linq;
using MITANOR.Interfaces;
using SQLite;
using Xamarin.Forms;

namespace MITANOR.Entities
{
    /// <summary>
    /// Single-row table holding the last update stamp; both constructors pin Id to 1, so Insert and
    /// Update in UpdateLastUpdate always address the same row.
    /// </summary>
    public class LastUpdate
    {
        public LastUpdate()
        {
            Id = 1;
            UpdateDatetime = "";
        }

        public LastUpdate(string lastUpdate)
        {
            Id = 1;
            UpdateDatetime = lastUpdate;
        }

        [PrimaryKey]
        public int Id { get; set; }
        
        public string UpdateDatetime { get; set; }
    }

    /// <summary>
    /// Single-row table keyed by Id 1; a missing row or WipeAllData set to true makes the DataBase
    /// constructor wipe and rebuild the store.
    /// </summary>
    public class AppInfo
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool WipeAllData { get; set; }
    }

    internal class DataBase
    {
        /// <summary>
        /// Initialised once when the type is first used, which runs the constructor, and so any
        /// pending wipe, before the first query on Instance.
        /// </summary>
        public static DataBase Instance { get; } = new DataBase();
        
        /// <summary>
        /// The shared connection is also the lock object for every locked method below, so
        /// reassigning it in BuildDatabase changes the object that later calls lock on.
        /// </summary>
        private SQLiteConnection database;

        private DataBase()
        {
            // Tables must exist before CheckIfNeededAndWipeData runs, because it reads the AppInfo
            // table.
            BuildDatabase();
            CheckIfNeededAndWipeData();
        }

        private void BuildDatabase()
        {
            // Gets the connection from the platform ISQLite service; sqlite-net CreateTable
            // creates each table when missing or adds missing columns, and leaves existing rows in
            // place.
            database = DependencyService.Get<ISQLite>().GetConnection();

            database.CreateTable<CaseItem>();
            database.CreateTable<DiagnosisItem>();
            database.CreateTable<ImageItem>();
            database.CreateTable<CommentItem>();
            database.CreateTable<MarkerItem>();
            database.CreateTable<LastUpdate>();
            database.CreateTable<AppInfo>();
        }

        private void CheckIfNeededAndWipeData()
        {
            // A missing AppInfo row, as on a first start, counts as needing a wipe, so a fresh
            // store is wiped once before use.
            if (CheckIfWipeDataNeeded())
            {
                WipeData();
                // Rebuilds after the wipe so the connection and tables are ready again, then
                // writes AppInfo with WipeAllData false so later starts skip this branch.
                BuildDatabase();
                InsertAppinfo();
            }       
        }

        private void WipeData()
        {
            var saveAndLoad = DependencyService.Get<ISaveAndLoad>();
            saveAndLoad.DeleteAllData();
        }

        private bool CheckIfWipeDataNeeded()
        {
            var appinfo = GetAppInfo();

            return appinfo == null || appinfo.WipeAllData;
        }

        //----------------------------------------------------------------------------------------
        // Transactions
        //----------------------------------------------------------------------------------------

        public bool IsInTransaction => database.IsInTransaction;
        
        /// <summary>
        /// These transaction calls take no lock; each BeginTransaction needs a matching
        /// CommitTransaction or RollbackTransaction on this same connection.
        /// </summary>
        public void BeginTransaction()
        {
            database.BeginTransaction();
        }
        
        public void CommitTransaction()
        {
            database.Commit();
        }
        
        public void RollbackTransaction()
        {
            database.Rollback();
        }

        //----------------------------------------------------------------------------------------
        // Monitorization
        //----------------------------------------------------------------------------------------

        public string GetLastUpdate()
        {
            LastUpdate lastUpdate;
            
            lock (database)
            {
                // Reads row 1; when it is absent, the default LastUpdate below supplies an empty
                // string, so callers get "" rather than null before the first UpdateLastUpdate.
                lastUpdate = database.Table<LastUpdate>().FirstOrDefault(x => x.Id == 1);
            }

            if (lastUpdate == null)
            {
                lastUpdate = new LastUpdate();
            }

            return lastUpdate.UpdateDatetime;
        }

        public void UpdateLastUpdate(string lastUpdate)
        {
            lock (database)
            {
                // Inserts on the first call and updates afterwards; the new LastUpdate always has
                // Id 1, so Update replaces the one stored stamp.
                if (database.Find<LastUpdate>(1) == null)
                {
                    database.Insert(new LastUpdate(lastUpdate));
                }
                else
                {
                    database.Update(new LastUpdate(lastUpdate));
                }
            }
        }

        public AppInfo GetAppInfo()
        {
            lock (database)
            {
                // Returns null until row 1 is written, which CheckIfWipeDataNeeded treats as
                // needing a wipe.
                return database.Find<AppInfo>(1);
            }
        }

        public void InsertAppinfo()
        {
            lock (database)
            {
                var appinfo = new AppInfo {Id = 1, WipeAllData = false};
                // InsertOrReplace overwrites an existing row 1, which clears a pending wipe flag.
                database.InsertOrReplace(appinfo);
            }
        }

        //----------------------------------------------------------------------------------------
        // CommentItem
        //----------------------------------------------------------------------------------------

        public void InsertCommentItem(CommentItem item)
        {
            lock (database)
            {
               database.Insert(item); 
            }
        }
        
        public void UpdateCommentItem(CommentItem item)
        {
            lock (database)
            {
                database.Update(item);
            }
        }

        public CommentItem GetCommentItem(int id)
        {
            lock (database)
            {
                return database.Find<CommentItem>(id);
            }
        }

        public IEnumerable<CommentItem> GetCommentItemsByImageId(int id)
        {
            lock (database)
            {
                // ToList runs the query inside the lock.
                return database.Table<CommentItem>().Where(x => x.IdImage == id).ToList();
            }
        }
        
        public void DeleteCommentItem(CommentItem item)
        {
            lock (database)
            {
                database.Delete(item);
            }
        }

        //----------------------------------------------------------------------------------------
        // MarkerItem
        //----------------------------------------------------------------------------------------

        public void InsertMarkerItem(MarkerItem item)
        {
            // A null item is ignored and no row is written; UpdateMarkerItem follows the same
            // rule.
            if (item == null)
                return;
            
            lock (database)
            {
                database.Insert(item);
            }
        }

        public void UpdateMarkerItem(MarkerItem item)
        {
            if (item == null)
                return;

            lock (database)
            {
                database.Update(item);
            }
        }

        public MarkerItem GetMarkerItem(MarkerItem item)
        {
            lock (database)
            {
                // Identifies a marker by image id and exact position values, since MarkerData
                // carries no Id; the doubles compare exactly, so a position differing in any digit
                // finds no row, and the result is null when nothing matches.
                return database.Find<MarkerItem>(x => x.IdImage == item.IdImage && x.PositionX == item.PositionX && x.PositionY == item.PositionY);
            }
        }
        
        public IEnumerable<MarkerItem> GetMarkerItemsByImageId(int id)
        {
            lock (database)
            {
                // Run inside the lock like the comment query.
                return database.Table<MarkerItem>().Where(x => x.IdImage == id).ToList();
            }
        }

        //----------------------------------------------------------------------------------------
        // CaseItem
        //----------------------------------------------------------------------------------------

        public CaseItem GetCaseItem(int id)
        {
            lock (database)
            {
                return database.Find<CaseItem>(id);
            }
        }

        /// <summary>
        /// The first case whose IdDiagnosis is the id passed here; null when no case has it.
        /// </summary>
        public CaseItem GetCaseItemByDiagnosisId(int id)
        {
            lock (database)
            {
                return database.Find<CaseItem>(x => x.IdDiagnosis == id);
            }
        }

        public IEnumerable<CaseItem> GetFavouritesCases()
        {
            lock (database)
            {
                // Query returns a materialised list, so all rows are read while the lock is held,
                // as with GetCaseItems below.
                return database.Query<CaseItem>("SELECT * FROM [CaseItem] WHERE [IsFavourite] = '1'");
            }
        }

        public IEnumerable<CaseItem> GetCaseItems()
        {
            lock (database)
            {
                return database.Query<CaseItem>("SELECT * FROM [CaseItem]");
            }
        }

        public IEnumerable<CaseItem> GetCaseItemsByDiagnosisId(int id)
        {
            lock (database)
            {
                // Run inside the lock like the comment query.
                return database.Table<CaseItem>().Where(x => x.IdDiagnosis == id).ToList();
            }
        }

        public void InsertCaseItem(CaseItem item)
        {
            var possibleCase = GetCaseItem(item.IdCase);

            lock (database)
            {
                if (possibleCase == null)
                {
                    database.Insert(item);
                }
                else if (possibleCase.LastChange.CompareTo(item.LastChange) < 0)
                {
                    item.IsFavourite = possibleCase.IsFavourite;
                    database.Update(item);
                }
            }
        }

        public void SetFavouriteCase(int id)
        {
            lock (database)
            {
                // The id is an int, so the statement touches at most the row with that IdCase; an
                // unknown id changes nothing. The other two flag setters work the same way.
                database.Execute($"UPDATE [CaseItem] SET [IsFavourite] = '1' WHERE [IdCase] = '{id}'");
            }
        }

        public void SetNonFavouriteCase(int id)
        {
            lock (database)
            {
                database.Execute($"UPDATE [CaseItem] SET [IsFavourite] = '0' WHERE [IdCase] = '{id}'");
            }
        }

        public void SetWatchedCase(int id)
        {
            lock (database)
            {
                database.Execute($"UPDATE [CaseItem] SET [IsWatched] = '1' WHERE [IdCase] = '{id}'");
            }
        }

        public int DeleteCaseItem(int id)
        {
            lock (database)
            {
                // Returns the number of rows deleted: 1 when a case with that key existed, 0
                // otherwise; DeleteDiagnosisItem and DeleteImageItem return counts the same way.
                return database.Delete<CaseItem>(id);
            }
        }

        //----------------------------------------------------------------------------------------
        // DiagnosisItem
        //----------------------------------------------------------------------------------------

        public DiagnosisItem GetDiagnosisItem(int id)
        {
            lock (database)
            {
                return database.Find<DiagnosisItem>(id);
            }
        }

        public IEnumerable<DiagnosisItem> GetDiagnosisItems()
        {
            lock (database)
            {
                return database.Query<DiagnosisItem>("SELECT * FROM [DiagnosisItem] ORDER BY Title");
            }
        }

        public void InsertDiagnosisItem(DiagnosisItem item)
        {
            var possibleDiagnosis = GetDiagnosisItem(item.IdDiagnosis);

            lock (database)
            {
                if (possibleDiagnosis == null)
                {
                    database.Insert(item);
                }
                else if (possibleDiagnosis.LastChange.CompareTo(item.LastChange) < 0)
                {
                    database.Update(item);
                }
            }
        }

        public int DeleteDiagnosisItem(int id)
        {
            lock (database)
            {
                return database.Delete<DiagnosisItem>(id);
            }
        }

        //----------------------------------------------------------------------------------------
        // ImageItem
        //----------------------------------------------------------------------------------------

        public ImageItem GetImageItem(int id)
        {
            lock (database)
            {
                return database.Find<ImageItem>(id);
            }
        }
        
        public IEnumerable<ImageItem> GetImageItems()
        {
            lock (database)
            {
                return database.Table<ImageItem>().Select(i => i).ToList();
            }
        }

        public List<ImageItem> GetUndownloadedImageItems()
        {
            lock (database)
            {
                // Returns the rows whose flag is still 0, which SaveImageItem sets for an image id
                // not yet stored and SetImageDownloaded later changes to 1.
                return database.Query<ImageItem>("SELECT * FROM [ImageItem] WHERE [IsDownloaded] = '0'");
            }
        }

        public void SaveImageItem(ImageItem item)
        {
            if (item == null)
                return;
            
            var imageItem = GetImageItem(item.IdImage);
            // Keeps the stored download flag, so re-saving an image already marked 1 keeps it out
            // of GetUndownloadedImageItems; an id not yet stored starts at 0 whatever the incoming
            // item held.
            item.IsDownloaded = imageItem?.IsDownloaded ?? 0;
            
            lock (database)
            {
                // InsertOrReplace writes the whole row, so every column other than the download
                // flag takes the incoming values.
                database.InsertOrReplace(item);
            }
        }

        public IEnumerable<ImageItem> GetImageItems(int idCase)
        {
            lock (database)
            {
                // Descending text order on Type puts the ImageType values in the order radiology,
                // pathology, diagnosis.
                return database.Query<ImageItem>($"SELECT * FROM [ImageItem] WHERE [IdCase] = '{idCase}' ORDER BY [Type] desc");
            }
        }

        public IEnumerable<ImageItem> GetImageItemsByType(int idCase, string type)
        {
            lock (database)
            {
                // LIKE matches the type parameter case-insensitively for ASCII and treats % and _
                // in it as wildcards; in ascending ORDER BY, SQLite puts rows with a null
                // ImageOrder first.
                return database.Query<ImageItem>($"SELECT * FROM [ImageItem] WHERE [IdCase] = '{idCase}' AND [Type] LIKE ? ORDER BY [ImageOrder]", type);
            }
        }

        public List<int> GetImageIds()
        {
            lock (database)
            {
                var list = new List<int>();
                // Only the IdImage column is selected, so the other fields of each returned
                // ImageItem stay at their defaults and only the ids are kept.
                foreach (var c in database.Query<ImageItem>("SELECT [IdImage] FROM [ImageItem]"))
                {
                    list.Add(c.IdImage);
                }
                return list;
            }
        }

        public List<int> GetCaseImageIdByType(int idCase, string type)
        {
            lock (database)
            {
                var ids = new List<int>();
                // Uses the same LIKE match as GetImageItemsByType, but with no ordering and
                // reduced to the image ids.
                foreach (var imageItem in database.Query<ImageItem>($"SELECT * FROM [ImageItem] WHERE [IdCase] = '{idCase}' AND [Type] LIKE ?", type))
                {
                    ids.Add(imageItem.IdImage);
                }
                return ids;
            }
        }

        public void SetImageDownloaded(ImageItem item)
        {
            // The flag is set on the caller's object as well, then the whole row is written back
            // by its IdImage.
            item.IsDownloaded = 1;
            
            lock (database)
            {
                database.Update(item);
            }
        }

        public int DeleteImageItem(int id)
        {
            lock (database)
            {
                return database.Delete<ImageItem>(id);
            }
        }
    }
}
