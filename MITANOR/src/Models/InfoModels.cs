namespace MITANOR.Models
{
	using Privoto.Xamarin.Mvvm;

	// The info pages show fixed text, so their models hold nothing to bind.

	internal class AboutUsModel : BaseModel
	{
	}

	internal class ContactUsModel : BaseModel
	{
	}

	internal class FindUsModel : BaseModel
	{
	}

	internal class ReferPatientModel : BaseModel
	{
	}

	internal class UsefulLinksModel : BaseModel
	{
	}
}
