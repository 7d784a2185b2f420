/*
 * Maps the server's reply, by its data-contract member names, onto the update time string, the
 * case and diagnosis data, and the ids of the images to remove.
 */
using System.Runtime.Serialization;

namespace MITANOR.Entities
{
	/// <summary>
	/// The content server's reply to api/GetCases.
	/// </summary>
	[DataContract]
	public class Rootobject
	{
		[DataMember(Name = "update_datetime")]
		public string UpdateDatetime { get; set; }

		[DataMember(Name = "case_list")]
		public CaseData[] CaseList { get; set; }

		[DataMember(Name = "diagnosis_list")]
		public DiagnosisData[] DiagnosisList { get; set; }

		[DataMember(Name = "images_to_remove")]
		public int[] ImagesToRemove { get; set; }
	}
}
