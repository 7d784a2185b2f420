/*
 * Holds the learning points text of one case for binding.
 */
namespace MITANOR.Models
{
	using Privoto.Xamarin.Mvvm;
	using Entities;

	internal class LearningModel : BaseModel
	{
		public int IdCase { get; set; }

		private string learningPoints;

		public string LearningPoints
		{
			set { SetProperty(ref learningPoints, value); }
			get { return learningPoints; }
		}
	}
}
