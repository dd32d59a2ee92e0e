// Stand-in for System.Windows.Interactivity (the Blend SDK's behaviors), which no package registry here serves.
// It holds only what VelriMex.WPFControls calls: Behavior<T> with AssociatedObject, OnAttached and OnDetaching,
// plus the means to attach a behavior to its element: Attach/Detach in code, or Interaction.Behaviors in XAML.
using System;
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A behavior that can be attached to one element at a time.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        internal Behavior()
        {
        }

        public abstract void Attach(DependencyObject dependencyObject);

        public abstract void Detach();
    }

    /// <summary>
    /// A behavior for elements of type T: OnAttached runs once AssociatedObject is set,
    /// OnDetaching runs while AssociatedObject is still set.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public override void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.AssociatedObject)
                return;
            if (this.AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another element.");
            if (!(dependencyObject is T))
                throw new InvalidOperationException(string.Format("The behavior can only be attached to a {0}.", typeof(T).Name));

            this.AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public override void Detach()
        {
            if (this.AssociatedObject == null)
                return;

            OnDetaching();
            this.AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// The behaviors of one element: adding a behavior attaches it, removing it detaches it.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            item.Attach(this.owner);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            item.Attach(this.owner);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Behavior behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }

    /// <summary>
    /// The attached Interaction.Behaviors collection, e.g.
    /// &lt;i:Interaction.Behaviors&gt;&lt;local:MyBehavior /&gt;&lt;/i:Interaction.Behaviors&gt;
    /// </summary>
    public static class Interaction
    {
        // Registered under another name so that XAML always goes through GetBehaviors, which creates the collection.
        private static readonly DependencyProperty BehaviorCollectionProperty = DependencyProperty.RegisterAttached(
            "BehaviorCollection", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorCollectionProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorCollectionProperty, behaviors);
            }
            return behaviors;
        }
    }
}
