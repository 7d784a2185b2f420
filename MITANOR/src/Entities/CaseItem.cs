/*
 * Row type for the SQLite case table, keyed on IdCase, with a helper that splits comma-separated
 * text.
 */
namespace MITANOR.Entities
{
	using System;
	using SQLite;

	public class CaseItem
	{
        public CaseItem()
        {
        }

        [PrimaryKey]
        public int IdCase { get; set; }

        public string Title { get; set; }

		public string AddDate { get; set; }

		public string ClinicalHistory { get; set; }

		public string LearningPoints { get; set; }

		public string Treatment { get; set; }

        public string LastChange { get; set; }

        public string Tags { get; set; }

        public int IdDiagnosis { get; set; }

        public int IsFavourite { get; set; }

        public int IsWatched { get; set; }

        /// <summary>
        /// Splits on bare commas and keeps any spaces, so "a, b" gives "a" and " b". A null
        /// argument throws.
        /// </summary>
        public static string[] StringToArray(string str)
        {
            return str.Split(',');
        }
    }
}
