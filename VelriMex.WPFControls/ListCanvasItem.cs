using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelriMex.WPFControls
{
    /// <summary>
    /// The item container of a ListCanvas. Its template holds the thumbs that move and resize the item
    /// (each thumb's Tag is a ThumbDragOperation) and the TransformDecorator that shows where the item goes while dragging.
    /// </summary>
    [TemplatePart(Name = PART_TransformDecorator, Type = typeof(AdornedControl))]
    public class ListCanvasItem : ListBoxItem
    {
        private const string PART_TransformDecorator = "PART_TransformDecorator";

        /// <summary>
        /// AddOwner reuses the Thumb routed events, so drag events bubbling from the thumbs in the
        /// template can be handled under ListCanvasItem.
        /// </summary>
        public static readonly RoutedEvent DragStartedEvent = Thumb.DragStartedEvent.AddOwner(typeof(ListCanvasItem));
        public static readonly RoutedEvent DragDeltaEvent = Thumb.DragDeltaEvent.AddOwner(typeof(ListCanvasItem));
        public static readonly RoutedEvent DragCompletedEvent = Thumb.DragCompletedEvent.AddOwner(typeof(ListCanvasItem));

        static ListCanvasItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListCanvasItem), new FrameworkPropertyMetadata(typeof(ListCanvasItem)));
        }

        /// <summary>
        /// The tracker shown over the item while it is moved or resized.
        /// </summary>
        public AdornedControl TransformDecorator { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the template has no part of that name; the drag behavior uses it without a
            // check.
            TransformDecorator = this.GetTemplateChild(PART_TransformDecorator) as AdornedControl;
        }

        /// <summary>
        /// The thumbs take the mouse press, so the item is selected here before a thumb starts dragging the selection.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            var listCanvas = ItemsControl.ItemsControlFromItemContainer(this) as ListCanvas;
            // An already selected item keeps the selection, so pressing a thumb on one of several
            // selected items drags them all.
            if (IsSelected || listCanvas == null) return;

            // Ctrl or Shift adds the item to the selection; a plain press makes it the only
            // selected item.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                IsSelected = true;
            else
                listCanvas.SelectedItem = listCanvas.ItemContainerGenerator.ItemFromContainer(this);
        }
    }
}
