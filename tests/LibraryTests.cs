/*
 * Unit tests of the IoC container, of the property-change base model and of the tap lock, none of
 * which start the app. The assembly attribute turns off parallel runs for every test class in the
 * assembly, because the tests share static state: Phone's server and folders, the database, the
 * static view models, and Console.Out, which Printed swaps out.
 */
using System;
using System.Collections.Generic;
using LightIoC;
using Privoto.Xamarin.Interfaces;
using Privoto.Xamarin.Mvvm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LightIoCTests
    {
        interface IService { }
        class ServiceA : IService { }
        class ServiceB : IService { }

        [Fact]
        public void LifestylesKeysAndOrder()
        {
            // Two unkeyed registrations exist for IService, and resolving gives the first,
            // ServiceA, fresh on each call since it is transient; ServiceB is a singleton;
            // ServiceA is registered only under a key, so an unkeyed resolve throws, and so does
            // resolving ServiceB under a key it was never given.
            var container = new Container();
            container.Register(Component.For<IService>().Use<ServiceA>().LifestyleTransient());
            container.Register(Component.For<IService>().Use<ServiceB>());
            container.Register(Component.For<ServiceB>().Use<ServiceB>().LifestyleSingleton());
            container.Register(Component.For<ServiceA>().Use<ServiceA>("keyed"));

            var first = container.Resolve<IService>();
            Assert.IsType<ServiceA>(first);
            Assert.NotSame(first, container.Resolve<IService>());
            Assert.Same(container.Resolve<ServiceB>(), container.Resolve<ServiceB>());
            Assert.NotNull(container.Resolve<ServiceA>("keyed"));
            Assert.Throws<Exception>(() => container.Resolve<ServiceA>());
            Assert.Throws<Exception>(() => container.Resolve<ServiceB>("keyed"));
        }
    }

    public class BindableBaseTests
    {
        class Model : BaseModel
        {
            string name;
            /// <summary>
            /// Changed holds SetProperty's result for the latest assignment.
            /// </summary>
            public string Name { get => name; set => Changed = SetProperty(ref name, value); }
            public bool Changed;
        }

        [Fact]
        public void RaisesOnlyOnChange()
        {
            var model = new Model();
            var raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            model.Name = "a";
            Assert.True(model.Changed);
            // Assigning the same value makes SetProperty return false and raise nothing, so only
            // one "Name" is recorded.
            model.Name = "a";
            Assert.False(model.Changed);
            Assert.Equal(new[] { "Name" }, raised);
        }
    }

    public class TapLockTests
    {
        class Tappable : ITapLock { public TapLockVars TapLockVars { get; set; } }

        [Fact]
        public void SecondTapWithinASecondIsRefused()
        {
            var page = new Tappable();
            // A second acquire while the lock is held is refused; releasing it allows the next
            // acquire at once.
            Assert.True(page.AcquireTapLock());
            Assert.False(page.AcquireTapLock());
            page.ReleaseTapLock();
            Assert.True(page.AcquireTapLock());
        }
    }
}
