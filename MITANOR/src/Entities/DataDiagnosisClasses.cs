/*
 * Pairs the DiagnosisItem table row with the DiagnosisData JSON shape it is parsed from.
 * ToDiagnosisItem copies id, title, LastChange and AddDate; IsDeleted stays behind because the row
 * has no such column.
 */
using System.Runtime.Serialization;
using SQLite;

namespace MITANOR.Entities
{
    /// <summary>
    /// A table representing the diagnosis structure.
    /// </summary>
    public class DiagnosisItem
    {
        [PrimaryKey]
        public int IdDiagnosis { get; set; }
        
        public string Title { get; set; }
        
        public string LastChange { get; set; }
        
        public string AddDate { get; set; }
    }

    /// <summary>
    /// Json data used for parsing diagnosis input.
    /// </summary>
    [DataContract]
    public class DiagnosisData
    {
        [DataMember(Name="id_diagnosis")]
        public int IdDiagnosis { get; set; }
        
        [DataMember(Name="title")]
        public string Title { get; set; }
        
        [DataMember(Name="last_change")]
        public string LastChange { get; set; }
        
        [DataMember(Name="add_date")]
        public string AddDate { get; set; }
        
        [DataMember(Name="is_deleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The copied LastChange is the value that DataBase.InsertDiagnosisItem compares against
        /// the stored row to decide whether this diagnosis replaces it.
        /// </summary>
        public DiagnosisItem ToDiagnosisItem()
        {
            return new DiagnosisItem
            {
                IdDiagnosis = IdDiagnosis,
                Title = Title,
                LastChange = LastChange,
                AddDate = AddDate,
            };
        }
    }
}
