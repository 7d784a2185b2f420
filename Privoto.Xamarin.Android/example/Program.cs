// Example of the library: a page whose renderer is a BasePageRenderer opens a BaseActivity on the
// Android stand-in, its view model sees it appear and disappear, and BitmapFactoryHelper decodes
// the image named on the command line.
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Privoto.Xamarin.Android;
using Privoto.Xamarin.Android.Extensions;
using Privoto.Xamarin.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Example.ExamplePage), typeof(Example.ExamplePageRenderer))]

namespace Example
{
    public class ExampleViewModel : BaseViewModel
    {
        public override void OnAppearing() => Console.WriteLine("view model: appeared");
        public override void OnDisappearing() => Console.WriteLine("view model: disappeared");
    }

    public class ExampleActivity : BaseActivity<ExampleViewModel> { }

    public class ExamplePage : ContentPage { }

    public class ExamplePageRenderer : BasePageRenderer<ExampleActivity>
    {
        public ExamplePageRenderer(Context context) : base(context) { }
    }

    public class HostActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            LoadApplication(new Xamarin.Forms.Application { MainPage = new ExamplePage() });
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            // Must come before Launch: once a main looper exists, LoadApplication hooks Refresh to
            // its Idle event, and BeginInvokeOnMainThread posts work to its queue instead of
            // running it inline.
            Looper.PrepareMainLooper();
            // Launch runs HostActivity's OnCreate at once, so Forms.Init and LoadApplication have
            // already run by the next line. ExamplePage has then got its renderer, an
            // ExamplePageRenderer registered through the ExportRenderer attribute, and the next
            // line prints the top of the activity stack.
            Activity.Launch(typeof(HostActivity));
            Console.WriteLine("on screen: " + Activity.Current.GetType().Name);
            // Finish takes the top activity off the stack and starts and resumes the one below it,
            // which the next line names.
            Activity.Current.Finish();
            Console.WriteLine("on screen: " + Activity.Current.GetType().Name);

            // The image path is the first command-line argument, and a null bitmap is reported as
            // no image.
            var bytes = File.ReadAllBytes(args[0]);
            var bitmap = BitmapFactoryHelper.DecodeByteArraySafe(bytes, 0, bytes.Length);
            Console.WriteLine(bitmap == null
                ? $"{Path.GetFileName(args[0])} is no image"
                : $"decoded {Path.GetFileName(args[0])}: {bitmap.Width}x{bitmap.Height}");
        }
    }
}
