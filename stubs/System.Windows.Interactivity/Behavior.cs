// Stand-in for the Blend SDK's System.Windows.Interactivity: behaviours attached to an element
// through the Interaction.Behaviors collection (set in XAML), called OnAttached when added and
// OnDetaching when removed.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Interaction.GetBehaviors creates an element's collection on first read; adding or removing
    /// items calls Attach or Detach, which set AssociatedObject around the OnAttached and
    /// OnDetaching hooks.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type _associatedType;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectInternal { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            // Only the type is checked: this stub attaches a behaviour already attached to another
            // element again, where the Blend SDK throws.
            if (!_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(GetType().Name + " can only be attached to a " + _associatedType.Name + ".");
            AssociatedObjectInternal = dependencyObject;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            AssociatedObjectInternal = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected T AssociatedObject => (T)AssociatedObjectInternal;
    }

    /// <summary>The behaviours of one element; attaching happens as they are added.</summary>
    public sealed class BehaviorCollection : ObservableCollection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            foreach (var behavior in e.OldItems?.Cast<Behavior>() ?? Enumerable.Empty<Behavior>())
                behavior.Detach();
            foreach (var behavior in e.NewItems?.Cast<Behavior>() ?? Enumerable.Empty<Behavior>())
                behavior.Attach(_owner);
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }

    public static class Interaction
    {
        // The "Shadow" name keeps XAML from setting the collection directly: it is read through
        // GetBehaviors and filled item by item.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
