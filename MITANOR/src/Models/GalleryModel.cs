/*
 * Holds a case's image list as tuples of an int and a byte array, along with a type string.
 */
namespace MITANOR.Models
{
	using Privoto.Xamarin.Mvvm;
	using System;
	using System.Collections.Generic;

	internal class GalleryModel : BaseModel
	{
		public int IdCase { get; set; }

		public string ImgType { get; set; }

		public bool Loaded { get; set; }

		private List<Tuple<int, byte[]>> images = new List<Tuple<int, byte[]>>();

		public List<Tuple<int, byte[]>> Images
		{
			set { SetProperty(ref images, value); }
			get { return images; }
		}
	}
}
