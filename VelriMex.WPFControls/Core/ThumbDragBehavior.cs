/*
 * Base class for attachable behaviors on a Thumb. Attaching subscribes the Thumb's three drag
 * events to abstract handlers, and detaching unsubscribes them, so a subclass only supplies what
 * happens at drag start, on each movement step and at drag end. A DragOperation dependency
 * property lets markup pick an operation for those handlers to apply.
 */
namespace VelriMex.WPFControls.Core
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interactivity;

    public abstract class ThumbDragBehavior : Behavior<Thumb>
    {
        /// <summary>
        /// Defaults to ThumbDragOperation.Move when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty DragOperationProperty = DependencyProperty.Register("DragOperation", typeof(ThumbDragOperation), typeof(ThumbDragBehavior), new FrameworkPropertyMetadata(ThumbDragOperation.Move));

        public ThumbDragOperation DragOperation
        {
            get { return (ThumbDragOperation)this.GetValue(DragOperationProperty); }
            set { SetValue(DragOperationProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragStarted += OnDragStarted;
            AssociatedObject.DragDelta += OnDragDelta;
            AssociatedObject.DragCompleted += OnDragCompleted;
        }

        /// <summary>
        /// Removing the same handlers that OnAttached added stops the Thumb's events from calling
        /// into this behavior once it is detached.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragStarted -= OnDragStarted;
            AssociatedObject.DragDelta -= OnDragDelta;
            AssociatedObject.DragCompleted -= OnDragCompleted;
        }

        protected abstract void OnDragStarted(object sender, DragStartedEventArgs e);

        protected abstract void OnDragDelta(object sender, DragDeltaEventArgs e);

        protected abstract void OnDragCompleted(object sender, DragCompletedEventArgs e);
    }
}
