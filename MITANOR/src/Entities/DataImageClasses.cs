/*
 * Defines the ImageItem table row, the ImageData JSON shape with its nested comments and markers,
 * and fixed lowercase type strings. ToImageItem links the image to its case, stamps the image id
 * onto each nested comment and marker so they belong to it, and starts the row as not downloaded.
 */
using System.Runtime.Serialization;
using SQLite;

namespace MITANOR.Entities
{
    public class ImageType
    {
        public static string Radiology => "radiology";
        public static string Pathology => "pathology";
        public static string Diagnosis => "diagnosis";
        public static string All => "all";
    }
    
    public class ImageItem
    {
        [PrimaryKey]
        public int IdImage { get; set; }
        
        public int IdCase { get; set; }
        
        public string Type { get; set; }
        
        /// <summary>
        /// 0 for not downloaded and 1 once DataBase.SetImageDownloaded has run;
        /// DataBase.SaveImageItem keeps the stored value.
        /// </summary>
        public int IsDownloaded { get; set; }
        
        public int? ImageOrder { get; set; } 
    }

    /// <summary>
    /// Json data used for parsing image input.
    /// </summary>
    [DataContract]
    public class ImageData
    {
        [DataMember(Name="id_image")]
        public int IdImage { get; set; }
        
        [DataMember(Name="type")]
        public string Type { get; set; }
        
        [DataMember(Name="comment_list")]
        public CommentData[] CommentList { get; set; }
        
        [DataMember(Name="markers_list")]
        public MarkerData[] MarkersList { get; set; }
        
        [DataMember(Name="order")]
        public int? Order { get; set; }

        //----------------------------------------------------------------------------------------
        // Conversions
        //----------------------------------------------------------------------------------------

        public ImageItem ToImageItem(int idCase)
        {
            // CommentList and MarkersList must both be non-null, since they are iterated without
            // checks; the loops change the parsed objects in place.
            foreach(var comment in CommentList)
            {
                comment.IdImage = IdImage;
            }

            foreach (var marker in MarkersList)
            {
                marker.IdImage = IdImage;
            }

            return new ImageItem
            {
                IdCase = idCase,
                IdImage = IdImage,
                IsDownloaded = 0,
                Type = Type,
                ImageOrder = Order
            };
        }
    }
}
