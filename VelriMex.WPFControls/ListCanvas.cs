/*
 * A ListBox that lays its items out on a Canvas by mapping each item's rectangle from a view-model
 * coordinate space (ViewModelBoundary) onto a centered area of the template grid that keeps the
 * same aspect ratio (ItemsCanvasBoundary). OnApplyTemplate fetches the named template parts. Each
 * ArrangeOverride then reapplies the zoom, refits ItemsCanvasBoundary to the grid's actual size
 * and writes the translated X, Y, Width and Height onto every IListCanvasItemVM item. Drag events
 * from ListCanvasItem containers are re-raised as this control's own bubbling ItemDrag events.
 * Mouse-downs on empty space clear the selection, and items whose IsSelectable is false are
 * removed from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using VelriMex.WPFControls.Core;

namespace VelriMex.WPFControls
{
    /// <example>
    ///    <code lang="xaml" title="Xaml">
    /// <![CDATA[
    ///    <lc:ListCanvas 
    ///        ItemsSource="{Binding MyContentListCanvasItemVMs}"
    ///        ItemTemplate="{StaticResource MyContentListCanvasItemVMTemplate}"                   
    ///        ViewModelBoundary="{Binding MyContentViewModelBoundaryRect}"
    ///        BackgroundContent="{Binding BackgroundImage}"
    ///        BackgroundContentTemplate="{StaticResource BackgroundDataTemplate}"
    ///        ItemDragStarted="ListCanvas_ItemDragStarted"
    ///        ItemDragDelta="ListCanvas_ItemDragDelta"
    ///        ItemDragCompleted="ListCanvas_ItemDragCompleted" />
    /// ]]>
    ///    </code>
    ///    <code lang="xaml" title="MyContentListCanvasItemVMTemplate">
    /// <![CDATA[
    ///    <DataTemplate x:Key="MyContentListCanvasItemVMTemplate">
    ///		   <wpfc:ListCanvas.Resources>
    ///		      <Style x:Key="EllipseItemStyle" TargetType="lc:ListCanvasItem">
    ///			         <Style.Resources>
    ///				        <ContextMenu x:Key="ContextMenu">
    ///					          <MenuItem Header="Remove" Command="{Binding RemoveCommand}" />
    ///				        </ContextMenu>
    ///			         </Style.Resources>
    ///			         <Setter Property="HorizontalContentAlignment"  Value="Stretch" />
    ///			         <Setter Property="VerticalContentAlignment"  Value="Stretch" />
    ///			         <Setter Property="FontSize" Value="14" />
    ///			         <Setter Property="FontWeight" Value="Bold" />
    ///			         <Setter Property="Foreground" Value="#000000" />
    ///			         <Setter Property="ToolTip" Value="Shape Item" />
    ///			         <Setter Property="IsSelected" Value="{Binding IsSelected}" />
    ///			         <Setter Property="ContextMenu" Value="{StaticResource ContextMenu}" />
    ///			         <Style.Triggers>
    ///				        <Trigger Property="IsSelected" Value="True">
    ///					          <Setter Property="Background" Value="#c8ff8000" />
    ///				        </Trigger>
    ///				        <Trigger Property="IsSelected" Value="False">
    ///					          <Setter Property="Background" Value="#c800cca3" />
    ///				        </Trigger>
    ///			         </Style.Triggers>
    ///		      </Style>
    ///		   </wpfc:ListCanvas.Resources>
    ///		   <Ellipse Style="{StaticResource EllipseItemStyle}">
    ///			      <Ellipse.Resources>
    ///				     <DataTemplate DataType="{x:Type viewModel:MyContentEllipseVM}">
    ///					        <TextBlock Text="{Binding Path=RenderSize, StringFormat=P4}" VerticalAlignment="Top" HorizontalAlignment="Left" />
    ///				     </DataTemplate>
    ///			      </Ellipse.Resources>
    ///			      <Ellipse.InputBindings>
    ///				     <MouseBinding 
    ///					        Command="{Binding OpenTextEditorCommand}" 
    ///					        CommandParameter="Ellipse Clicked in Ellipse! Using InputBindings" 
    ///					        Gesture="LeftDoubleClick"
    ///					        MouseAction="LeftDoubleClick" />
    ///			      </Ellipse.InputBindings>
    ///		     </Ellipse>
    ///    </DataTemplate>
    /// ]]>
    ///    </code>
    /// </example> 
    [TemplatePart(Name = PART_BgControl, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = PART_ItemsCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = PART_InternalGrid, Type = typeof(Grid))]
    [TemplatePart(Name = PART_ScrollView, Type = typeof(ScrollViewer))]
    public class ListCanvas : ListBox
    {
        #region constants
            /// <summary>
            /// Names the control template must give its parts; OnApplyTemplate looks each one up by
            /// name and leaves the matching property null when the part is missing or of another
            /// type.
            /// </summary>
            private const string PART_ScrollView = "PART_ScrollView";
            private const string PART_InternalGrid = "PART_InternalGrid";
            private const string PART_BgControl = "PART_BgControl";
            private const string PART_ItemsCanvas = "PART_ItemsCanvas";
        #endregion

        #region routed events
        /// <summary>
        /// Bubbling events that carry a container's Thumb drag arguments out of the control; the
        /// handlers attached in the constructor retag the incoming args with these events and raise
        /// them again from the ListCanvas.
        /// </summary>
        public static readonly RoutedEvent ItemDragStartedEvent = EventManager.RegisterRoutedEvent("ItemDragStarted", RoutingStrategy.Bubble, typeof(DragStartedEventHandler), typeof(ListCanvas));
        public static readonly RoutedEvent ItemDragDeltaEvent = EventManager.RegisterRoutedEvent("ItemDragDelta", RoutingStrategy.Bubble, typeof(DragDeltaEventHandler), typeof(ListCanvas));
        public static readonly RoutedEvent ItemDragCompletedEvent = EventManager.RegisterRoutedEvent("ItemDragCompleted", RoutingStrategy.Bubble, typeof(DragCompletedEventHandler), typeof(ListCanvas));
        
        /// <summary>
        /// CLR wrappers over the routed events, so handlers can be attached in XAML by name as in
        /// the example.
        /// </summary>
        [Category("Behavior")]
        public event DragStartedEventHandler ItemDragStarted { add { AddHandler(ItemDragStartedEvent, value); } remove { RemoveHandler(ItemDragStartedEvent, value); } }
        
        [Category("Behavior")]
        public event DragDeltaEventHandler ItemDragDelta { add { AddHandler(ItemDragDeltaEvent, value); } remove { RemoveHandler(ItemDragDeltaEvent, value); } }
        
        [Category("Behavior")]
        public event DragCompletedEventHandler ItemDragCompleted { add { AddHandler(ItemDragCompletedEvent, value); } remove { RemoveHandler(ItemDragCompletedEvent, value); } }
        #endregion

        #region properties
        /// <summary>
        /// AffectsRender makes a new template trigger a redraw of the control.
        /// </summary>
        public static readonly DependencyProperty BackgroundContentTemplateProperty = DependencyProperty.Register("BackgroundContentTemplate", typeof(DataTemplate), typeof(ListCanvas), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        
        /// <summary>
        /// The DataTemplate used to display the background.
        /// </summary>
        /// <value>The control to present as part of the background.</value>
        /// <seealso cref="BackgroundContent"/>
        public DataTemplate BackgroundContentTemplate {
            get { return (DataTemplate)GetValue(BackgroundContentTemplateProperty); }
            set { SetValue(BackgroundContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty BackgroundContentProperty = DependencyProperty.Register("BackgroundContent", typeof(object), typeof(ListCanvas), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The content to display for the background
        /// </summary>
        /// <value>The control to present as part of the background.</value>
        /// <seealso cref="BackgroundContentTemplate"/>
        public object BackgroundContent
        {
            get { return GetValue(BackgroundContentProperty); }
            set { SetValue(BackgroundContentProperty, value); }
        }

        /// <summary>
        /// Defaults to an all-zero Rect, which makes IsViewModelBoundaryEmpty true, so item
        /// arranging and the drag-over check are skipped until a real boundary is set.
        /// AffectsArrange makes any change rerun ArrangeOverride, which re-places every item.
        /// </summary>
        public static readonly DependencyProperty ViewModelBoundaryProperty = DependencyProperty.Register("ViewModelBoundary", typeof(Rect), typeof(ListCanvas), new FrameworkPropertyMetadata(default(Rect), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The size of the overall ItemsCanvas. I.e., the total size of the area that is allowed to layout items onto the canvas.
        /// </summary>
        public Rect ViewModelBoundary
        {
            get { return (Rect)GetValue(ViewModelBoundaryProperty); }
            set { SetValue(ViewModelBoundaryProperty, value); }
        }
        
        /// <summary>
        /// The translation methods and CalculateItemsCanvasBoundary divide by
        /// ViewModelBoundary.Width and Height, so callers test this first; a zero or negative side
        /// counts as empty.
        /// </summary>
        protected bool IsViewModelBoundaryEmpty
        {
            get
            {
                return ViewModelBoundary.Width <= 0 || ViewModelBoundary.Height <= 0;
            }
        }

        public static readonly DependencyProperty MinItemViewModelSizeProperty = DependencyProperty.Register("MinItemViewModelSize", typeof(Size), typeof(ListCanvas), new FrameworkPropertyMetadata(default(Size), null, new CoerceValueCallback(CoerceMinItemViewModelSizeValue)));

        /// <summary>
        /// The dimension that represents the minimum size for items resized by the user.  This prevents items from getting unusably small.
        /// </summary>
        public Size MinItemViewModelSize
        {
            get { return (Size)GetValue(MinItemViewModelSizeProperty); }
            set { SetValue(MinItemViewModelSizeProperty, value); }
        }

        /// <summary>
        /// Size rejects negative sides except in Size.Empty, whose sides are negative infinity, so
        /// this coerces Size.Empty to 0 by 0; if either side is negative both are reset, not only
        /// the negative one.
        /// </summary>
        private static object CoerceMinItemViewModelSizeValue(DependencyObject element, object baseValue)
        {
            var size = (Size)baseValue;
            if (size.Width < 0 || size.Height < 0 ) {
                size.Width = 0;
                size.Height = 0;
            }

            return size;
        }

        public static readonly DependencyProperty ItemDragCompletedCommandProperty = DependencyProperty.Register("ItemDragCompletedCommand", typeof(ICommand), typeof(ListCanvas), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Optionally set when dragging / re-sizing an item has completed.
        /// </summary>
        public ICommand ItemDragCompletedCommand
        {
            get { return (ICommand)GetValue(ItemDragCompletedCommandProperty); }
            set { SetValue(ItemDragCompletedCommandProperty, value); }
        }
        
        /// <summary>
        /// Defaults to 100. The coerce callback runs before the change callback, so
        /// OnZoomScalePropertyChanged and SetZoomScale only ever see 100 or more.
        /// </summary>
        public static readonly DependencyProperty ZoomScaleProperty = DependencyProperty.Register("ZoomScale", typeof(int), typeof(ListCanvas), new FrameworkPropertyMetadata(100, FrameworkPropertyMetadataOptions.AffectsMeasure, OnZoomScalePropertyChanged, CoerceZoomScaleValue));

        /// <summary>
        /// Zoom level in percent; values below 100 are raised to 100.
        /// </summary>
        public int ZoomScale
        {
            get { return (int)GetValue(ZoomScaleProperty); }
            set { SetValue(ZoomScaleProperty, value); }
        }

        private static void OnZoomScalePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var listCanvas = sender as ListCanvas;

            // Before the template is applied the parts are null, so the change is only stored;
            // OnApplyTemplate and every ArrangeOverride apply the current value later.
            if (listCanvas.ItemsCanvas == null) return;

            listCanvas.SetZoomScale((int)e.NewValue);
        }

        private static object CoerceZoomScaleValue(DependencyObject element, object baseValue)
        {
            var intBaseValue = (int)baseValue;

            // Example: 50 becomes 100 and 250 stays 250; there is no upper bound.
            if (intBaseValue < 100)
                intBaseValue = 100;

            return intBaseValue;
        }

        /// <summary>
        /// Needs InternalGrid and ScrollViewer from the template. Both sides of the grid are scaled
        /// by the same factor, so the ratio between grid and viewport is the same in each
        /// direction.
        /// </summary>
        protected void SetZoomScale(int scale)
        {
            //Keep aspect ratio for Items on the Canvas

            if (scale == 100)
            {
                // NaN is the WPF auto size, so at 100 percent the grid fills the viewport and
                // nothing scrolls.
                InternalGrid.Width = Double.NaN;
                InternalGrid.Height = Double.NaN;
            }
            else
            {
                // Example: a 400 by 300 viewport at 150 gives a 600 by 450 grid, which the
                // ScrollViewer then scrolls. The size follows the viewport, so ArrangeOverride
                // reapplies it after a resize.
                InternalGrid.Width = ScrollViewer.ViewportWidth * (scale / 100d);
                InternalGrid.Height = ScrollViewer.ViewportHeight * (scale / 100d);
            }
        }

        public static readonly DependencyProperty AllowItemDragMoveProperty = DependencyProperty.Register("AllowItemDragMove", typeof(bool), typeof(ListCanvas), new FrameworkPropertyMetadata(true));

        public bool AllowItemDragMove
        {
            get { return (bool)GetValue(AllowItemDragMoveProperty); }
            set { SetValue(AllowItemDragMoveProperty, value); }
        }

        public static readonly DependencyProperty AllowItemDragResizeProperty = DependencyProperty.Register("AllowItemDragResize", typeof(bool), typeof(ListCanvas), new FrameworkPropertyMetadata(true));

        public bool AllowItemDragResize
        {
            get { return (bool)GetValue(AllowItemDragResizeProperty); }
            set { SetValue(AllowItemDragResizeProperty, value); }
        }

        #endregion

        #region private / protected members
            /// <summary>
            /// The region that ItemVMs can be placed on (including the ContentItem) that provides the correct mapping ratio from the ViewModelBoundary.
            /// Calculated in ArrangeOverride
            /// </summary>
            public Rect ItemsCanvasBoundary { get; protected set; }
            
            /// <summary>
            /// ScrollViewer that hosts the InternalGrid.
            /// </summary>
            protected ScrollViewer ScrollViewer { get; private set; }
            
            /// <summary>
            /// Grid that contains the Canvas where ListCanvasItems are actually placed.  Enables scaling on zoom.
            /// </summary>
            public Grid InternalGrid { get; private set; }
            
            /// <summary>
            /// ContentControl used to present the background content
            /// </summary>
            protected ContentPresenter BackgroundControl { get; private set; }
            
            /// <summary>
            /// main container for hosting items.
            /// </summary>
            protected Canvas ItemsCanvas { get; private set; }
        #endregion

        static ListCanvas()
        {
            // Points the default style key at ListCanvas, so the theme style for ListCanvas
            // supplies the template with the PART_ names instead of the ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListCanvas), new FrameworkPropertyMetadata(typeof(ListCanvas)));
        }

        public ListCanvas()
        {
            // The handlers are attached to the control itself, so drag events bubbling up from any
            // descendant ListCanvasItem reach it and are forwarded by the DragThumb handlers
            // below.
            AddHandler(ListCanvasItem.DragStartedEvent, new DragStartedEventHandler(ListCanvasItem_DragStarted));
            AddHandler(ListCanvasItem.DragDeltaEvent, new DragDeltaEventHandler(ListCanvasItem_DragDelta));
            AddHandler(ListCanvasItem.DragCompletedEvent, new DragCompletedEventHandler(ListCanvasItem_DragCompleted));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each lookup uses as, so a missing part or a part of the wrong type gives null rather
            // than an exception.
            ScrollViewer = this.GetTemplateChild(PART_ScrollView) as ScrollViewer;
            InternalGrid = this.GetTemplateChild(PART_InternalGrid) as Grid;
            BackgroundControl = this.GetTemplateChild(PART_BgControl) as ContentPresenter;
            ItemsCanvas = this.GetTemplateChild(PART_ItemsCanvas) as Canvas;

            // The initial zoom is applied here because OnZoomScalePropertyChanged does nothing
            // before the parts exist.
            if(InternalGrid != null)
                SetZoomScale(ZoomScale);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a ListCanvasItem, so every item sits in a container
            // whose drag events the constructor subscribes to.
            return new ListCanvasItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are ListCanvasItem instances are shown directly; any other item,
            // such as a view model, gets a generated container.
            return item is ListCanvasItem;
        }

        public Point TranslatePointFromViewModel(Point point)
        {
            return TranslatePointFromViewModel(point.X, point.Y);
        }

        /// <summary>
        /// Linear map from view-model space to canvas space: the offset from ViewModelBoundary's
        /// top-left corner is scaled by the size ratio and shifted to ItemsCanvasBoundary's origin.
        /// Example: with ViewModelBoundary (0,0,100,50) and ItemsCanvasBoundary (10,0,200,100), the
        /// point (50,25) maps to (110,50). An empty ViewModelBoundary gives a double division by
        /// zero, which yields NaN or infinity rather than an exception.
        /// </summary>
        public Point TranslatePointFromViewModel(double x, double y)
        {
            return new Point()
            {
                X = (x - ViewModelBoundary.Left) / ViewModelBoundary.Width * ItemsCanvasBoundary.Width + ItemsCanvasBoundary.X,
                Y = (y - ViewModelBoundary.Top) / ViewModelBoundary.Height * ItemsCanvasBoundary.Height + ItemsCanvasBoundary.Y
            };
        }

        public Rect TranslateRectFromViewModel(Rect rect)
        {
            return TranslateRectFromViewModel(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Maps two opposite corners and builds the Rect from them. With the boundaries above,
        /// (50,25,10,10) gives corners (110,50) and (130,70), so the result is (110,50,20,20).
        /// </summary>
        public Rect TranslateRectFromViewModel(double x, double y, double width, double height)
        {
            return new Rect(TranslatePointFromViewModel(x, y), TranslatePointFromViewModel(x + width, y + height));
        }

        public Point TranslatePointToViewModel(Point point)
        {
            return TranslatePointToViewModel(point.X, point.Y);
        }

        /// <summary>
        /// Inverse of TranslatePointFromViewModel: with the same boundaries, the canvas point
        /// (110,50) maps back to (50,25). While ItemsCanvasBoundary is the all-zero Rect, the
        /// division yields NaN or infinity.
        /// </summary>
        public Point TranslatePointToViewModel(double x, double y)
        {
            return new Point()
            {
                X = (x - ItemsCanvasBoundary.X) / ItemsCanvasBoundary.Width * ViewModelBoundary.Width + ViewModelBoundary.Left,
                Y = (y - ItemsCanvasBoundary.Y) / ItemsCanvasBoundary.Height * ViewModelBoundary.Height + ViewModelBoundary.Top
            };
        }

        public Rect TranslateRectToViewModel(Rect rect)
        {
            return TranslateRectToViewModel(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public Rect TranslateRectToViewModel(double x, double y, double width, double height)
        {
            // Rect built from two points takes the smaller and larger coordinates as its corners,
            // so the size never comes out negative.
            return new Rect(TranslatePointToViewModel(x, y), TranslatePointToViewModel(x + width, y + height));
        }

        /// <summary>
        /// Fits the largest rectangle with ViewModelBoundary's aspect ratio into the grid and
        /// centers it, leaving bands on two sides. Example: a 400 by 300 grid and a 100 by 50
        /// boundary give height 400/100*50 = 200, which fits, so the result is (0,50,400,200). With
        /// a 100 by 100 boundary the height would be 400, more than 300, so it becomes 300 by 300
        /// at (50,0).
        /// </summary>
        protected virtual void CalculateItemsCanvasBoundary()
        {
            double containerWidth = InternalGrid.ActualWidth;
            double containerHeight = InternalGrid.ActualHeight;

            // A grid with no size yet, for example before its first layout, gives an all-zero
            // boundary. The following ArrangeItemsCanvas then collapses every item to (0,0,0,0).
            if (containerWidth <= 0 || containerHeight <= 0)
            {
                ItemsCanvasBoundary = new Rect();
                return;
            }

            double itemsCanvasBoundaryWidth = containerWidth;
            double itemsCanvasBoundaryHeight = itemsCanvasBoundaryWidth / ViewModelBoundary.Width * ViewModelBoundary.Height;

            if (itemsCanvasBoundaryHeight > containerHeight)
            {
                //resize, keeping our aspect ratio
                itemsCanvasBoundaryHeight = containerHeight;
                itemsCanvasBoundaryWidth = itemsCanvasBoundaryHeight / ViewModelBoundary.Height * ViewModelBoundary.Width;
            }

            // Half of the leftover width and height is used as the offset, which centers the area
            // inside the grid.
            ItemsCanvasBoundary = new Rect((containerWidth - itemsCanvasBoundaryWidth) / 2, (containerHeight - itemsCanvasBoundaryHeight) / 2, itemsCanvasBoundaryWidth, itemsCanvasBoundaryHeight);
        }

        /// <summary>
        /// Each item's ViewModelBoundary is only read, never changed, so every arrange recomputes
        /// the canvas rectangle from it and no rounding builds up across resizes. Items that do not
        /// implement IListCanvasItemVM are skipped.
        /// </summary>
        protected virtual void ArrangeItemsCanvas()
        {
            foreach (var item in Items)
            {
                var itemVM = item as IListCanvasItemVM;

                if (itemVM == null)
                {
                    continue;
                }

                var rect = TranslateRectFromViewModel(itemVM.ViewModelBoundary);

                itemVM.X = rect.X;
                itemVM.Y = rect.Y;
                itemVM.Width = rect.Width;
                itemVM.Height = rect.Height;
            }
        }

        /// <summary>
        /// Runs the base arrange first, then in order: reapply the zoom, stop if ViewModelBoundary
        /// is empty, refit ItemsCanvasBoundary and reposition the items. ArrangeItemsCanvas reads
        /// the boundary that CalculateItemsCanvasBoundary has just set, so those two calls must
        /// stay in this order.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size finalSize = base.ArrangeOverride(arrangeBounds);

            // Before the template parts exist there is nothing to size or place, so the base
            // result is returned unchanged.
            if (ItemsCanvas == null)
                return finalSize;

            SetZoomScale(ZoomScale);

            // This check keeps CalculateItemsCanvasBoundary and the translations from dividing by
            // a zero ViewModelBoundary size.
            if (IsViewModelBoundaryEmpty)
                return finalSize;

            CalculateItemsCanvasBoundary();
            ArrangeItemsCanvas();

            return finalSize;
        }

        #region Selection
        /// <summary>
        /// Unselects all items when all of the following conditions are met:
        ///  * An item is selected
        ///  * No selection hotkey (Shift/Ctrl) is being held in Extended selection mode
        ///  * The user has not clicked inside a Thumb
        ///  * The user has not clicked on an item container
        /// </summary>
        /// <param name="clickedElement"></param>
        protected virtual void CheckSelectionOnMouseDown(UIElement clickedElement)
        {

            // Shift and Ctrl only count in Extended mode, so in Single or Multiple mode a modifier
            // click on empty space still clears the selection. Clicks inside a Thumb or a
            // ListCanvasItem are left to the container's own selection and drag handling.
            if (SelectedItem == null ||
                    (SelectionMode == SelectionMode.Extended &&
                        (Keyboard.IsKeyDown(Key.LeftShift)
                        || Keyboard.IsKeyDown(Key.RightShift)
                        || Keyboard.IsKeyDown(Key.LeftCtrl)
                        || Keyboard.IsKeyDown(Key.RightCtrl))
                    )
                    || VisualTreeHelperEx.FindVisualParent<Thumb>(clickedElement, false) != null
                    || VisualTreeHelperEx.FindVisualParent<ListCanvasItem>(clickedElement, false) != null)
                return;

            UnselectAll();

        }

        /// <summary>
        /// Runs on the tunnelling pass, so the check sees the click before the clicked element can
        /// handle the bubbling event.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            CheckSelectionOnMouseDown(e.OriginalSource as UIElement);
        }

        /// <summary>
        /// A right-click goes through the same check, so right-clicking empty space also clears the
        /// selection.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);

            CheckSelectionOnMouseDown(e.OriginalSource as UIElement);
        }
        #endregion

        #region DragThumb
        /// <summary>
        /// Reuses the args object with only RoutedEvent swapped, so ItemDragStarted handlers get
        /// the Thumb's start offsets unchanged; the event then bubbles from this control upward.
        /// </summary>
        protected void ListCanvasItem_DragStarted(object sender, DragStartedEventArgs e)
        {
            e.RoutedEvent = ItemDragStartedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Raised for each mouse move of a drag and carries the horizontal and vertical change of
        /// that step.
        /// </summary>
        protected void ListCanvasItem_DragDelta(object sender, DragDeltaEventArgs e)
        {
            e.RoutedEvent = ItemDragDeltaEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Carries the total change and whether the drag was canceled; this is where handlers can
        /// commit a move or resize.
        /// </summary>
        protected void ListCanvasItem_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            e.RoutedEvent = ItemDragCompletedEvent;
            RaiseEvent(e);
        }
        #endregion

        #region DragWithinApp
        public Point GetItemDragPosition(DragEventArgs e)
        {
            // Gives the position relative to ItemsCanvas, the same reference OnDragOver uses to
            // test against ItemsCanvasBoundary; TranslatePointToViewModel turns it into view-model
            // coordinates.
            return e.GetPosition(ItemsCanvas);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // Effects are reset to None after the base call, so the drag shows no-drop unless a
            // later handler sets them.
            e.Effects = DragDropEffects.None;

            // With no boundary the event stays unhandled, but Effects has already been set to
            // None.
            if (IsViewModelBoundaryEmpty)
                return;


            // Outside the mapped area the event is marked handled, so instance handlers that
            // ignore handled events cannot allow a drop there. Inside it the event stays unhandled
            // so they can set Effects.
            if (!ItemsCanvasBoundary.Contains(e.GetPosition(ItemsCanvas)))
            {
                e.Handled = true;
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            // With no ViewModelBoundary there is nowhere to map a drop, so the event is marked
            // handled after the base call and handlers that ignore handled events do not see it.
            if (IsViewModelBoundaryEmpty)
            {
                e.Handled = true;
            }
            
        }

        #endregion

        #region SelectionChanged
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Only view models that implement IListCanvasItemVM and report IsSelectable false are
            // dropped; other selected items always stay selected.
            if (SelectedItems.Count > 0)
            {
                var viewModelsToRemove = SelectedItems.OfType<IListCanvasItemVM>().Where(x => !x.IsSelectable).ToList();

                if (viewModelsToRemove.Count > 0)
                {
                    // If every selected item is unselectable the selection is cleared in one step;
                    // otherwise only the unselectable ones are removed one by one.
                    if (viewModelsToRemove.Count == SelectedItems.Count)
                    {
                        SelectedItems.Clear();
                    }
                    else if (viewModelsToRemove.Count > 0)
                    {
                        foreach (var viewModelToRemove in viewModelsToRemove)
                            SelectedItems.Remove(viewModelToRemove);
                    }
                    
                    // The base handler is skipped for this change, so ListBox's SelectionChanged
                    // event is not raised for a selection that still held unselectable items.
                    e.Handled = true;
                    return;
                }
            }

            base.OnSelectionChanged(e);
        }
        #endregion
    }
}
