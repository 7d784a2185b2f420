/*
 * Tests of the Android and MVVM library pieces: base activities that forward their lifecycle to a
 * view model, a page renderer that launches its own activity, bitmap decoding that returns null on
 * bytes that are not an image, and base views whose view models carry navigation commands. Each
 * constructor calls Phone.Init, which does nothing itself but forces Phone's static constructor to
 * run once per process, so Forms is initialised and the content server is running before any test
 * body starts. Tests that launch activities finish every one of them before returning.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Privoto.Xamarin.Android;
using Privoto.Xamarin.Android.Extensions;
using Privoto.Xamarin.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Counts lifecycle calls so a test can check that each appearance was matched by a
    /// disappearance.
    /// </summary>
    public class CountingViewModel : BaseViewModel
    {
        public int Appeared, Disappeared;
        public override void OnAppearing() => Appeared++;
        public override void OnDisappearing() => Disappeared++;
    }

    /// <summary>
    /// Passes a view model to the untyped base; the static field lets the test read that model
    /// after the activity has finished.
    /// </summary>
    public class PlainActivity : BaseActivity
    {
        public static CountingViewModel Given = new CountingViewModel();
        public PlainActivity() : base(Given) { }
    }

    /// <summary>
    /// Leaves creating the view model to the generic base; Model exposes the protected ViewModel so
    /// the test can reach the instance the base made.
    /// </summary>
    public class TypedActivity : BaseActivity<CountingViewModel>
    {
        public CountingViewModel Model => ViewModel;
    }

    /// <summary>
    /// Gives the generic base an explicit instance, covering the typed base when it is handed a
    /// model rather than making one.
    /// </summary>
    public class GivenTypedActivity : BaseActivity<CountingViewModel>
    {
        public static CountingViewModel Given = new CountingViewModel();
        public GivenTypedActivity() : base(Given) { }
    }

    /// <summary>
    /// Typed on TypedActivity, which is the activity type the test expects to be launched when an
    /// element is set.
    /// </summary>
    public class TypedPageRenderer : BasePageRenderer<TypedActivity>
    {
        public TypedPageRenderer(Context context) : base(context) { }
    }

    public class AndroidLibraryTests
    {
        /// <summary>
        /// Forces Phone's one-time setup before any test in this class runs.
        /// </summary>
        public AndroidLibraryTests() => Phone.Init();

        [Fact]
        public void ActivityStartAndStopReachTheViewModel()
        {
            // Covers the untyped base, the typed base that makes its own model, and the typed base
            // that is given one.
            var plain = Activity.Launch(typeof(PlainActivity));
            var typed = (TypedActivity)Activity.Launch(typeof(TypedActivity));
            var given = Activity.Launch(typeof(GivenTypedActivity));
            given.Finish();
            typed.Finish();
            plain.Finish();
            // Every model must have appeared at least once and have disappeared exactly as often
            // as it appeared.
            foreach (var model in new[] { PlainActivity.Given, typed.Model, GivenTypedActivity.Given })
            {
                Assert.True(model.Appeared >= 1);
                Assert.Equal(model.Appeared, model.Disappeared);
            }
        }

        [Fact]
        public void PageRendererStartsItsActivityOnAttachOnly()
        {
            var host = Activity.Launch(typeof(PlainActivity));
            // The host activity is the renderer's Context; setting a page is what must launch the
            // TypedActivity on top of it.
            var renderer = new TypedPageRenderer(host);
            renderer.SetElement(new ContentPage());
            Assert.IsType<TypedActivity>(Activity.Current);
            Activity.Current.Finish();
            // Detaching with null must not start another activity, so after the launched one
            // finished, the host is current again.
            renderer.SetElement(null);
            Assert.Same(host, Activity.Current);
            host.Finish();
        }

        [Fact]
        public void BitmapHelperDecodesImagesAndGivesNullForOtherBytes()
        {
            var stream = new MemoryStream();
            // Encodes a real 40 by 30 JPEG in memory so both the synchronous and the asynchronous
            // decoder can be checked against known dimensions.
            Bitmap.CreateBitmap(40, 30, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
            var jpeg = stream.ToArray();
            var decoded = BitmapFactoryHelper.DecodeByteArraySafe(jpeg, 0, jpeg.Length);
            Assert.Equal((40, 30), (decoded.Width, decoded.Height));
            decoded = BitmapFactoryHelper.DecodeByteArrayAsyncSafe(jpeg, 0, jpeg.Length).Result;
            Assert.Equal((40, 30), (decoded.Width, decoded.Height));
            // Four bytes that form no image: both helpers must give null rather than throw.
            var text = new byte[] { 1, 2, 3, 4 };
            Assert.Null(BitmapFactoryHelper.DecodeByteArraySafe(text, 0, text.Length));
            Assert.Null(BitmapFactoryHelper.DecodeByteArrayAsyncSafe(text, 0, text.Length).Result);
        }

        [Fact]
        public void BaseViewBindsAndForwardsAppearing()
        {
            var model = new CountingViewModel();
            // The constructor makes the model the BindingContext and shares the view's Navigation
            // with it, which is what lets the model's commands navigate.
            var view = new BaseView(model);
            Assert.Same(model, view.BindingContext);
            Assert.Same(view.Navigation, model.Navigation);
            // Each simulated page event must reach the model exactly once, giving (1, 1).
            view.SendAppearing();
            view.SendDisappearing();
            Assert.Equal((1, 1), (model.Appeared, model.Disappeared));
        }

        [Fact]
        public void NavigateBackPopsAndHomeLeavesTheFirstPage()
        {
            // Four views, each with its own model; pages[1] to pages[3] are pushed, so the stack
            // depth starts at 4.
            var pages = Enumerable.Range(0, 4).Select(_ => new BaseView(new CountingViewModel())).ToArray();
            var navigation = new NavigationPage(pages[0]);
            foreach (var page in pages.Skip(1))
                navigation.PushAsync(page).Wait();
            ((BaseViewModel)pages[3].ViewModel).NavigateBack.Execute(null);
            // NavigateBack from the top page pops one, so the depth goes from 4 to 3.
            Assert.Equal(3, navigation.StackDepth);
            ((BaseViewModel)pages[2].ViewModel).NavigateBackHome.Execute(null);
            // NavigateBackHome from pages[2] pops all the way to the root, leaving only pages[0].
            Assert.Same(pages[0], navigation.Navigation.NavigationStack.Single());

            // On the phone's main thread, where the platform's pop ends: the main thread stays
            // free to end it.
            navigation.PushAsync(pages[1]).Wait();
            ((INavigationPageController)navigation).PopRequested += (sender, e) =>
            {
                // Replaces the pop's completion task with one finished later on the main thread,
                // so the pop only ends if NavigateBack leaves that thread free rather than
                // blocking it while it waits.
                var popped = new TaskCompletionSource<bool>();
                e.Task = popped.Task;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => popped.SetResult(true));
            };
            // A worker thread becomes the phone's main thread through PrepareLooper; OnMainThread
            // then runs the command there and drains the looper until it is idle.
            var mainThread = Task.Run(() =>
            {
                Phone.PrepareLooper();
                Phone.OnMainThread(() => ((BaseViewModel)pages[1].ViewModel).NavigateBack.Execute(null));
            });
            // The five-second limit turns a blocked main thread into a failed assertion instead of
            // a hung test run.
            Assert.True(mainThread.Wait(5000));
            // pages[1] was pushed onto the root again, giving depth 2; a completed pop leaves 1.
            Assert.Equal(1, navigation.StackDepth);
        }
    }
}
