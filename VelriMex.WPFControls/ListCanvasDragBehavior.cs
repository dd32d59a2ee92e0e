/*
 * Lets users move and resize the selected items of a ListCanvas by dragging thumbs, and nudge them
 * with the arrow keys. A drag flows through four steps. ItemDragStarted records the thumb, its
 * operation and item, then InitializeDragParams computes clamp limits. ItemDragDelta clamps the
 * offsets, and OnItemDragDelta previews them through each item's adorner. ItemDragCompleted writes
 * the result into the view models, hides the trackers, clears drag state and runs
 * ItemDragCompletedCommand. The protected properties carry state between these handlers, so a drag
 * must start before delta or completion can use them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using System.Windows.Interactivity;

using VelriMex.WPFControls.Core;

namespace VelriMex.WPFControls
{
    public class ListCanvasDragBehavior : Behavior<ListCanvas>
    {
        /// <summary>
        /// Thumb that raised the current drag; null between drags. Its Tag supplies the operation
        /// and its DataContext the dragged item.
        /// </summary>
        protected Thumb DraggingThumb { get; set; }
        protected ThumbDragOperation DragOperation { get; set; }
        protected ListCanvasItem DraggingItemContainer { get; set; }
        /// <summary>
        /// View model whose thumb is dragged; all other selected items are resized in proportion to
        /// its Width and Height.
        /// </summary>
        protected IListCanvasItemVM DraggingItem { get; set; }
        /// <summary>
        /// Minimum item size in canvas units, translated from the canvas's MinItemViewModelSize.
        /// </summary>
        protected Size MinCanvasItemSize { get; set; }
        /// <summary>
        /// Current clamped drag offset in canvas units, also reused as the step for keyboard
        /// nudges.
        /// </summary>
        protected double HorOffset { get; set; }
        protected double VerOffset { get; set; }
        /// <summary>
        /// -1 when the west edge moves, +1 when the east edge moves, 0 when width is fixed
        /// (SizeN/SizeS).
        /// </summary>
        protected int HorResizeDirection { get; set; }
        protected int VerResizeDirection { get; set; }
        /// <summary>
        /// Allowed range for HorOffset/VerOffset, measured against the dragged item; a 0/0 pair
        /// locks that axis.
        /// </summary>
        protected double MinHorDelta { get; set; }
        protected double MaxHorDelta { get; set; }
        protected double MinVerDelta { get; set; }
        protected double MaxVerDelta { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Drag events come from the canvas rather than from each thumb, so one behavior serves
            // every item container.
            this.AssociatedObject.PreviewKeyDown += new KeyEventHandler(AssociatedObject_PreviewKeyDown);
            this.AssociatedObject.ItemDragStarted += new DragStartedEventHandler(AssociatedObject_ItemDragStarted);
            this.AssociatedObject.ItemDragDelta += new DragDeltaEventHandler(AssociatedObject_ItemDragDelta);
            this.AssociatedObject.ItemDragCompleted += new DragCompletedEventHandler(AssociatedObject_ItemDragCompleted);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.ItemDragStarted -= AssociatedObject_ItemDragStarted;
            this.AssociatedObject.ItemDragDelta -= AssociatedObject_ItemDragDelta;
            this.AssociatedObject.ItemDragCompleted -= AssociatedObject_ItemDragCompleted;

            // Drop references to items and thumbs so a detached behavior holds none of the
            // canvas's objects.
            this.DraggingItemContainer = null;
            this.DraggingItem = null;
            this.DraggingThumb = null;

            base.OnDetaching();
        }

        protected virtual void InitializeDragParams()
        {
            MinCanvasItemSize = this.AssociatedObject.TranslateRectFromViewModel(new Rect(this.AssociatedObject.MinItemViewModelSize)).Size;
            
            // Resetting the offsets means a drag that ends without any delta commits nothing.
            HorOffset = 0;
            VerOffset = 0;

            switch (this.DragOperation)
            {
                case ThumbDragOperation.Move:
                    // For a move, the whole selection shifts as one block, so its combined
                    // boundary is kept inside ItemsCanvasBoundary. Example: canvas left 0, right
                    // 500 and selection left 40, right 300 give MinHorDelta -40 and MaxHorDelta
                    // 200.
                    var allAssoBoundary = this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>().GetBoundary();
                    MinHorDelta = this.AssociatedObject.ItemsCanvasBoundary.Left - allAssoBoundary.Left;
                    MaxHorDelta = this.AssociatedObject.ItemsCanvasBoundary.Right - allAssoBoundary.Right;
                    MinVerDelta = this.AssociatedObject.ItemsCanvasBoundary.Top - allAssoBoundary.Top;
                    MaxVerDelta = this.AssociatedObject.ItemsCanvasBoundary.Bottom - allAssoBoundary.Bottom;
                    break;

                default:                    
                    // Each axis starts open (±Double.MaxValue) or locked at 0; the loop below then
                    // narrows the open limits per item.
                    if (this.DragOperation == ThumbDragOperation.SizeN || this.DragOperation == ThumbDragOperation.SizeS)
                    {
                        MinHorDelta = 0.0;
                        MaxHorDelta = 0.0;
                        HorResizeDirection = 0;
                    }
                    else if (this.DragOperation == ThumbDragOperation.SizeNW || this.DragOperation == ThumbDragOperation.SizeSW
                        || this.DragOperation == ThumbDragOperation.SizeW)
                    {
                        MinHorDelta = Double.MinValue;
                        MaxHorDelta = Double.MaxValue;
                        HorResizeDirection = -1;
                    }
                    else
                    {
                        MinHorDelta = Double.MinValue;
                        MaxHorDelta = Double.MaxValue;
                        HorResizeDirection = 1;
                    }

                    if (this.DragOperation == ThumbDragOperation.SizeW || this.DragOperation == ThumbDragOperation.SizeE)
                    {
                        MinVerDelta = 0.0;
                        MaxVerDelta = 0.0;
                        VerResizeDirection = 0;
                    }
                    else if (this.DragOperation == ThumbDragOperation.SizeNW || this.DragOperation == ThumbDragOperation.SizeNE
                        || this.DragOperation == ThumbDragOperation.SizeN)
                    {
                        MinVerDelta = Double.MinValue;
                        MaxVerDelta = Double.MaxValue;
                        VerResizeDirection = -1;
                    }
                    else
                    {
                        MinVerDelta = Double.MinValue;
                        MaxVerDelta = Double.MaxValue;
                        VerResizeDirection = 1;
                    }

                    // Each limit is worked out per selected item, then scaled by DraggingItem's
                    // size over the item's size, because offsets are applied in proportion to item
                    // size. Lower limits keep the largest value and upper limits the smallest, so
                    // the tightest item wins.
                    foreach (var item in this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>())
                    {
                        double delta;

                        // A zero limit marks a locked axis and is left alone.
                        if (MinHorDelta != 0.0)
                        {
                            delta = MinHorDelta;
                            // East edge: shrinking may go only down to the minimum width. Example:
                            // item width 200, minimum 20, dragged width 100 gives
                            // (-200+20)/200*100 = -90; an offset of -90 then shrinks this item by
                            // 180, to 20.
                            if (HorResizeDirection > 0)
                                delta = (-item.Width + MinCanvasItemSize.Width) / item.Width * DraggingItem.Width;
                            else if (HorResizeDirection < 0)
                                delta = (this.AssociatedObject.ItemsCanvasBoundary.Left - item.X) / item.Width * DraggingItem.Width;
                            if (delta > MinHorDelta)
                                MinHorDelta = delta;
                        }
                        // East edge grows until the item's right side reaches the canvas right.
                        // West edge shrinks to the minimum width; Math.Max keeps the limit at 0
                        // for an item already below it.
                        if (MaxHorDelta != 0.0)
                        {
                            delta = MaxHorDelta;
                            if (HorResizeDirection > 0)
                                delta = (this.AssociatedObject.ItemsCanvasBoundary.Right - item.X - item.Width) / item.Width * DraggingItem.Width;
                            else if (HorResizeDirection < 0)
                                delta = Math.Max(0.0, item.Width - MinCanvasItemSize.Width) / item.Width * DraggingItem.Width;
                            if (delta < MaxHorDelta)
                                MaxHorDelta = delta;
                        }

                        // Same limits as the horizontal ones, using top/bottom, Y and Height.
                        if (MinVerDelta != 0.0)
                        {
                            delta = MinVerDelta;
                            if (VerResizeDirection > 0)
                                delta = (-item.Height + MinCanvasItemSize.Height) / item.Height * DraggingItem.Height;
                            else if (VerResizeDirection < 0)
                                delta = (this.AssociatedObject.ItemsCanvasBoundary.Top - item.Y) / item.Height * DraggingItem.Height;
                            if (delta > MinVerDelta)
                                MinVerDelta = delta;
                        }
                        if (MaxVerDelta != 0.0)
                        {
                            delta = MaxVerDelta;
                            if (VerResizeDirection > 0)
                                delta = (this.AssociatedObject.ItemsCanvasBoundary.Bottom - item.Y - item.Height) / item.Height * DraggingItem.Height;
                            else if (VerResizeDirection < 0)
                                delta = Math.Max(0.0, item.Height - MinCanvasItemSize.Height) / item.Height * DraggingItem.Height;
                            if (delta < MaxVerDelta)
                                MaxVerDelta = delta;
                        }
                    }
                    break;
            }
        }

        protected virtual void ShowTracker()
        {
            // Each selected item's TransformDecorator is shown at the item's current size with
            // zero adorner offset. The adorner content stays collapsed while these values are
            // reset.
            foreach (var item in this.AssociatedObject.SelectedItems)
            {
                IListCanvasItemVM itemVM = item as IListCanvasItemVM;
                ListCanvasItem itemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListCanvasItem;

                AdornedControl tranformDecorator = itemContainer.TransformDecorator;

                // Ensure that AdornerDecorator is visible.
                tranformDecorator.Visibility = Visibility.Visible;                
                tranformDecorator.AdornerContent.Visibility = Visibility.Collapsed;
                tranformDecorator.IsAdornerVisible = true;
                                                
                tranformDecorator.Width = itemVM.Width;
                tranformDecorator.Height = itemVM.Height;

                tranformDecorator.Adorner.OffsetX = 0.0;
                tranformDecorator.Adorner.OffsetY = 0.0;
                tranformDecorator.AdornerContent.Visibility = Visibility.Visible;
            }

            // The thumb becomes focusable and takes keyboard focus for the drag. HideTracker
            // reverses this.
            this.DraggingThumb.Focusable = true;
            Keyboard.Focus(this.DraggingThumb);
        }

        protected virtual void HideTracker()
        {
            // Focus returns to the canvas before the thumb loses focusability.
            Keyboard.Focus(this.AssociatedObject);

            this.DraggingThumb.Focusable = false;
            foreach (var item in this.AssociatedObject.SelectedItems)
            {
                ListCanvasItem itemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListCanvasItem;
                itemContainer.TransformDecorator.IsAdornerVisible = false;
                itemContainer.TransformDecorator.Visibility = Visibility.Collapsed;
            }
        }

        protected virtual void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // During a drag only Escape is handled. CancelDrag leads to ItemDragCompleted with
            // Canceled set, so nothing is committed.
            if (this.DraggingThumb != null && this.DraggingThumb.IsDragging)
            {
                if (e.Key == Key.Escape)
                {
                    this.DraggingThumb.CancelDrag();
                    e.Handled = true;
                }
            }
            else
            {
                // Outside a drag, an arrow key moves the whole selection by at most 1.0, capped by
                // the gap between the selection's view-model boundary and the canvas
                // ViewModelBoundary. The shared delta fields are reused here to hold that gap.
                Rect allAssoBoundary;

                if (e.Key == Key.Left)
                {
                    allAssoBoundary = this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>().GetViewModelBoundary();
                    MinHorDelta = allAssoBoundary.Left - this.AssociatedObject.ViewModelBoundary.Left;
                    // With no room left on that side, the key is left unhandled and nothing moves.
                    if (MinHorDelta <= 0.0) return;
                    HorOffset = -Math.Min(1.0, MinHorDelta); VerOffset = 0.0;
                    e.Handled = true;
                }
                else if (e.Key == Key.Right)
                {
                    allAssoBoundary = this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>().GetViewModelBoundary();
                    MaxHorDelta = this.AssociatedObject.ViewModelBoundary.Right - allAssoBoundary.Right;
                    if (MaxHorDelta <= 0.0) return;
                    HorOffset = Math.Min(1.0, MaxHorDelta); VerOffset = 0.0;
                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    allAssoBoundary = this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>().GetViewModelBoundary();
                    MinVerDelta = allAssoBoundary.Top - this.AssociatedObject.ViewModelBoundary.Top;
                    if (MinVerDelta <= 0.0) return;
                    HorOffset = 0.0; VerOffset = -Math.Min(1.0, MinVerDelta);
                    e.Handled = true;
                }
                else if (e.Key == Key.Down)
                {
                    allAssoBoundary = this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>().GetViewModelBoundary();
                    MaxVerDelta = this.AssociatedObject.ViewModelBoundary.Bottom - allAssoBoundary.Bottom;
                    if (MaxVerDelta <= 0.0) return;
                    HorOffset = 0.0; VerOffset = Math.Min(1.0, MaxVerDelta);
                    e.Handled = true;
                }
                else return;
                if (HorOffset == 0.0 && VerOffset == 0.0) return;

                ListCanvasItem itemContainer;
                // X/Y change directly, with no adorner preview, and ViewModelBoundary is rebuilt
                // from the new position keeping its size.
                foreach (var item in this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>())
                {                           
                    itemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListCanvasItem;
                    if (HorOffset != 0.0)
                        item.X += HorOffset;
                    if (VerOffset != 0.0)
                        item.Y += VerOffset;
                    item.ViewModelBoundary = new Rect(this.AssociatedObject.TranslatePointToViewModel(item.X, item.Y), item.ViewModelBoundary.Size);
                }
                
                // The same command as a finished drag runs after every nudge, with a null
                // parameter.
                if (this.AssociatedObject.ItemDragCompletedCommand != null)
                    this.AssociatedObject.ItemDragCompletedCommand.Execute(null);
            }
        }

        protected void AssociatedObject_ItemDragStarted(object sender, DragStartedEventArgs e)
        {
            this.DraggingThumb = e.OriginalSource as Thumb;
            // The thumb's Tag must hold a ThumbDragOperation, or the cast throws.
            this.DragOperation = (ThumbDragOperation)this.DraggingThumb.Tag;
            this.DraggingItem = this.DraggingThumb.DataContext as IListCanvasItemVM;
            this.DraggingItemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(this.DraggingItem) as ListCanvasItem;

            this.InitializeDragParams();

            // All four limits at zero means no movement is possible, for example a move whose
            // selection already fills the canvas boundary. The drag is cancelled then, and its
            // completion only hides the trackers.
            if (MinHorDelta == 0 && MaxHorDelta == 0 && MinVerDelta == 0 && MaxVerDelta == 0)
                this.DraggingThumb.CancelDrag();                
            else this.ShowTracker();
        }

        protected void AssociatedObject_ItemDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb's change is assigned, not added, then clamped per axis. Example:
            // MinHorDelta -40 and a change of -60 give HorOffset -40.
            this.HorOffset = e.HorizontalChange;
            this.VerOffset = e.VerticalChange;
            if (this.HorOffset < MinHorDelta) this.HorOffset = MinHorDelta;
            else if (this.HorOffset > MaxHorDelta) this.HorOffset = MaxHorDelta;
            if (this.VerOffset < MinVerDelta) this.VerOffset = MinVerDelta;
            else if (this.VerOffset > MaxVerDelta) this.VerOffset = MaxVerDelta;
            // When both clamped offsets are zero, the preview is not updated.
            if (this.HorOffset == 0 && this.VerOffset == 0) return;

            OnItemDragDelta();
        }

        protected virtual void OnItemDragDelta()
        {            
            switch (this.DragOperation)
            {
                case ThumbDragOperation.Move:
                    // A move only shifts each selected item's adorner. A null adorner ends the
                    // loop, so later items keep their old offsets.
                    foreach (var item in this.AssociatedObject.SelectedItems)
                    {
                        ListCanvasItem itemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListCanvasItem;

                        var adorner = itemContainer.TransformDecorator.Adorner;
                        if (adorner == null) return;

                        adorner.OffsetX = HorOffset;
                        adorner.OffsetY = VerOffset;
                    }
                    break;

                default:
                    // Resizing scales the offset by item size over dragged-item size. West/north
                    // edges also shift the adorner by delta, so the opposite edge stays put.
                    // Example: dragged width 100, item width 200, HorOffset -10 gives delta -20,
                    // OffsetX -20 and width 220.
                    foreach (var item in this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>())
                    {
                        ListCanvasItem itemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListCanvasItem;
                        AdornedControl tranformDecorator = itemContainer.TransformDecorator;
                        if (tranformDecorator.Adorner == null) return;

                        if (HorResizeDirection != 0)
                        {
                            double delta = item.Width * (HorOffset / this.DraggingItem.Width);
                            if (HorResizeDirection < 0)
                                tranformDecorator.Adorner.OffsetX = delta;
                            tranformDecorator.Width = item.Width + delta * HorResizeDirection;
                        }

                        if (VerResizeDirection != 0)
                        {
                            double delta = item.Height * (VerOffset / this.DraggingItem.Height);
                            if (VerResizeDirection < 0)
                                tranformDecorator.Adorner.OffsetY = delta;
                            tranformDecorator.Height = item.Height + delta * VerResizeDirection;
                        }
                    }
                    break;
            }            
        }

        protected virtual void OnItemDragCompleted()
        {
            // Commits the preview: adorner offsets move X/Y, which covers moves and west/north
            // resizes. Items without an adorner are skipped.
            foreach (var item in this.AssociatedObject.SelectedItems.Cast<IListCanvasItemVM>())
            {
                ListCanvasItem itemContainer = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListCanvasItem;
                AdornedControl tranformDecorator = itemContainer.TransformDecorator;
                if (tranformDecorator.Adorner == null) continue;

                if (tranformDecorator.Adorner.OffsetX != 0)
                    item.X += tranformDecorator.Adorner.OffsetX;
                if (tranformDecorator.Adorner.OffsetY != 0)
                    item.Y += tranformDecorator.Adorner.OffsetY;

                // A move keeps the view-model size and only relocates the boundary.
                if (this.DragOperation == ThumbDragOperation.Move)
                {                    
                    item.ViewModelBoundary = new Rect(this.AssociatedObject.TranslatePointToViewModel(item.X, item.Y), item.ViewModelBoundary.Size);
                }
                else
                {
                    // Size changes are recomputed from the final HorOffset/VerOffset with the same
                    // formula as the preview, so the committed size matches what was shown.
                    double delta = item.Width * (HorOffset / this.DraggingItem.Width);
                    if (delta != 0.0)
                        item.Width += delta * HorResizeDirection;

                    delta = item.Height * (VerOffset / this.DraggingItem.Height);
                    if (delta != 0.0)
                        item.Height += delta * VerResizeDirection;

                    item.ViewModelBoundary = this.AssociatedObject.TranslateRectToViewModel(item.X, item.Y, item.Width, item.Height);
                }
            }
        }

        protected void AssociatedObject_ItemDragCompleted(object sender, DragCompletedEventArgs e)
        {
            bool itemsChanged = false;
            // When no start was recorded, the event's own thumb is used so HideTracker has a thumb
            // to release.
            if (DraggingThumb == null)
                DraggingThumb = e.OriginalSource as Thumb;
            // Changes are committed only for a drag that was not cancelled and that ended with a
            // nonzero clamped offset.
            if (!e.Canceled && (HorOffset != 0 || VerOffset != 0))
            {
                OnItemDragCompleted();
                itemsChanged = true;
            }
            // Trackers are hidden and drag state cleared for every ending, including
            // cancellations.
            HideTracker();
            DraggingThumb = null;
            DraggingItem = null;
            DraggingItemContainer = null;

            // The command runs only after the items were changed, and only once the drag state is
            // cleared.
            if (itemsChanged)
            {
                if (this.AssociatedObject.ItemDragCompletedCommand != null)
                    this.AssociatedObject.ItemDragCompletedCommand.Execute(null);
            }
        }
    }
}
