/*
 * CommentItem is the SQLite row for a comment. CommentData is its serialized form with snake_case
 * member names, and ToItem turns one into the other.
 */
namespace MITANOR.Entities
{
	using SQLite;
	using System.Runtime.Serialization;

	public class CommentItem
	{
		[PrimaryKey]
		public int IdComment { get; set; }

		public int IdImage { get; set; }

		public string Text { get; set; }
	}

	[DataContract]
	public class CommentData
	{
		[DataMember(Name = "id_comment")]
		public int IdComment { get; set; }

		[DataMember(Name = "id_image")]
		public int IdImage { get; set; }

		[DataMember(Name = "text")]
		public string Text { get; set; }

		/// <summary>
		/// Copies all three fields into a new row object and keeps no link back to this one.
		/// </summary>
		public CommentItem ToItem()
		{
			return new CommentItem() { IdImage = IdImage, IdComment = IdComment, Text = Text };
		}
	}
}
