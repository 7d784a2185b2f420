/*
 * Holds one case as parsed from JSON through the DataMember names, then flattens it into a
 * CaseItem row for the local SQLite store. ToCaseItem copies the scalar fields, joins Tags into
 * one comma-separated string and starts the row as neither favourite nor watched; IsDelete and
 * ImageList are not copied into the row.
 */
using System.Runtime.Serialization;
using SQLite;

namespace MITANOR.Entities
{
    [DataContract]
    public class CaseData
    {
        [DataMember(Name="id_case")]
        public int IdCase { get; set; }

        [DataMember(Name="is_deleted")]
        public bool IsDelete { get; set; }
        
        [DataMember(Name="title")]
        public string Title { get; set; }
        
        [DataMember(Name="add_date")]
        public string AddDate { get; set; }
        
        [DataMember(Name="clinical_history")]
        public string ClinicalHistory { get; set; }

        [DataMember(Name="learning_points")]
        public string LearningPoints { get; set; }
        
        [DataMember(Name="tags")] 
        public string[] Tags { get; set; }
        
        [DataMember(Name="treatment")]
        public string Treatment { get; set; }
        
        [DataMember(Name="last_change")]
        public string LastChange { get; set; }
        
        [DataMember(Name="id_diagnosis")]
        public int IdDiagnosis { get; set; }

        [DataMember(Name="image_list")]
        public ImageData[] ImageList { get; set; }

        /// <summary>
        /// Tags must be non-null here, because ArrayToString reads its Length; when
        /// DataBase.InsertCaseItem later updates a stored row from this item, it carries the stored
        /// favourite flag over the 0 set here.
        /// </summary>
        public CaseItem ToCaseItem()
        {
            return new CaseItem 
            {
                IdCase = IdCase,
                Title = Title,
                AddDate = AddDate,
                ClinicalHistory = ClinicalHistory,
                LearningPoints = LearningPoints,
                Treatment = Treatment,
                LastChange = LastChange,
                Tags = ArrayToString(Tags),
                IdDiagnosis = IdDiagnosis,
                IsFavourite = 0,
                IsWatched = 0
            };

        }

        /// <summary>
        /// Joins the elements with a comma between each pair and none at the ends: {"a","b","c"}
        /// gives "a,b,c", a one-element array gives that element alone and an empty array gives an
        /// empty string. Elements are not escaped, so a tag holding a comma cannot be told apart
        /// from two tags after joining.
        /// </summary>
        public string ArrayToString(string[] array)
        {
            string arrayString = "";
            for (var i = 0; i < array.Length; i++)
            {
                arrayString += array[i];
                // The separator is added only before the last index, which is what keeps a
                // trailing comma off the result.
                if (i < array.Length - 1)
                {
                    arrayString += ",";
                }
            }

            return arrayString;
        }
    }
}
