/*
 * Sets up the container the way the programs do. Types marked with the Component attribute are
 * registered by RegisterAllApplicationComponents and resolved through the IResolver taken from the
 * container. Clock is a singleton under IClock. Recorder is transient and needs both an IClock and
 * a PropertyBag passed as serializationInfo. GaugeEditor is found as the concrete Editor for
 * Gauge.
 */
using Talrarel.Framework.Ioc;
using Talrarel.Globals.Persistence;
using Unity;
using Xunit;

namespace Talrarel.Tests
{
    public interface IClock { }

    [Component(Lifestyle.Singleton, typeof(IClock))]
    public class Clock : IClock { }

    public interface INotRegistered { }

    [Component]
    public class Recorder : IPropertyBagSerializable
    {
        public Recorder(IClock clock, PropertyBag serializationInfo)
        {
            Clock = clock;
            Name = serializationInfo.GetString("Name");
        }

        public IClock Clock { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Writes back the same Name key the constructor reads, which the round trip in the test
        /// depends on.
        /// </summary>
        public PropertyBag Serialize()
        {
            var bag = new PropertyBag();
            bag.AddValue("Name", Name);
            return bag;
        }
    }

    public abstract class Editor<T> { }
    public class Gauge { }
    public class GaugeEditor : Editor<Gauge> { }

    public class IocTests
    {
        [Fact]
        public void ComponentsAreRegisteredAndResolvedAsTheProgramsSetThemUp()
        {
            var container = new UnityContainer();
            container.RegisterAllApplicationComponents();
            var resolver = container.Resolve<IResolver>();
            Assert.Same(resolver, container.Resolve<IResolver>());

            // Singleton under its interface; transient class built with the bag as serializationInfo.
            Assert.Same(resolver.Resolve<IClock>(), resolver.Resolve<IClock>());
            var bag = new PropertyBag();
            bag.AddValue("Name", "R1");
            // The bag is sent through its text form first, so Name comes back as a saved file
            // would give it.
            var recorder = resolver.Resolve<Recorder>(PropertyBag.DeserializeFromString(bag.SerializeToString()));
            Assert.Equal("R1", recorder.Name);
            Assert.Same(resolver.Resolve<IClock>(), recorder.Clock);

            // Saved with its type and rebuilt through the container.
            var saved = PropertyBagExtensions.SerializeObjectWithTypeInfo(recorder).SerializeToString();
            // The type info saved with the bag lets the resolver pick Recorder and pass the bag to
            // its constructor, which gives a new instance with the same Name.
            var copy = (Recorder)PropertyBag.DeserializeFromString(saved).TryResolveObjectWithTypeInfo(resolver);
            Assert.NotSame(recorder, copy);
            Assert.Equal("R1", copy.Name);

            Assert.IsType<GaugeEditor>(resolver.ResolveConcreteImplementation(typeof(Editor<>), typeof(Gauge)));
            // Where nothing matches, the Try forms return null.
            Assert.Null(resolver.TryResolveConcreteImplementation(typeof(Editor<>), typeof(string)));
            Assert.Null(resolver.TryResolve(typeof(INotRegistered)));
        }
    }
}
