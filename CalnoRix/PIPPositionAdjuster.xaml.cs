/*
 * Provides an interactive editor for two rectangles, a main view and a picture-in-picture (PIP)
 * box, drawn inside the element named frame and stored in a fixed 1920×1080 coordinate space. The
 * public properties hold values in 1920×1080 units, and the Update*Display methods scale them into
 * MainRect and PIPRect in frame pixels for binding. Mouse handlers hit-test those pixel rects, let
 * the user drag an edge, corner or the whole body, and clamp the result with CorrectAdjustingRect.
 * The Recalculate* methods then convert the result back to 1920×1080 units. The prevent flags stop
 * the property setters from redrawing or raising events while several values are written together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace CalnoRix
{
    public partial class PIPPositionAdjuster : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Region of a rectangle under the pointer as decided by GetHandlePart; None means the
        /// point is outside the rectangle grown by 4 pixels on each side, and Body is the inner
        /// area away from every edge band.
        /// </summary>
        public enum HandlePart
        {
            None,
            LeftTop,
            LeftBottom,
            RightTop,
            RightBottom,
            Left,
            Top,
            Right,
            Bottom,
            Body
        }

        public delegate void MainViewChangedEventHandler(PIPPositionAdjuster sender, PIPPosition position);
        /// <summary>
        /// Size and margin are passed in 1920×1080 units; the margin is measured from the corner
        /// given by the position argument.
        /// </summary>
        public delegate void PIPPositionChangedEventHandler(PIPPositionAdjuster sender, PIPPosition position, PIPWidthHeight size, PIPMargin margin);

        public event MainViewChangedEventHandler MainViewChanged;
        public event PIPPositionChangedEventHandler PIPPositionChanged;

        /// <summary>
        /// Selects the corner that PIP margins are measured from, in both UpdatePIPDisplay and
        /// RecalculateSizeMarginFromRect.
        /// </summary>
        public static readonly DependencyProperty BasePositionProperty = DependencyProperty.Register("BasePosition", typeof(PIPPosition), typeof(PIPPositionAdjuster));

        /// <summary>
        /// PIP width and height in 1920×1080 units, not frame pixels.
        /// </summary>
        private Size _pipSize;

        /// <summary>
        /// Region grabbed at mouse-down; it is read by MouseMove only while isMouseCaptured is set.
        /// </summary>
        private HandlePart handlePart;
        /// <summary>
        /// True when the current drag edits the main rectangle and false for the PIP; mouse-up also
        /// uses it to choose which event to raise.
        /// </summary>
        private Boolean isAdjustModeForMain;
        private Boolean isMouseCaptured;

        /// <summary>
        /// Pointer offset from the grabbed rectangle's top-left at mouse-down, so a Body drag keeps
        /// the same grab point under the cursor.
        /// </summary>
        private Point pointAnchor;

        /// <summary>
        /// While set, the main setters only store and notify, skipping redraw and MainViewChanged;
        /// this lets several values change before one redraw.
        /// </summary>
        private Boolean preventUpdateMainDisplay;
        private Boolean preventUpdatePIPDisplay;

        /// <summary>
        /// Size limits in frame pixels, scaled from Constants by frame_SizeChanged; they stay zero
        /// until that handler has run.
        /// </summary>
        private Double minMainWidth;
        private Double maxMainWidth;
        private Double minMainHeight;
        private Double maxMainHeight;
        private Double minPIPWidth;
        private Double maxPIPWidth;
        private Double minPIPHeight;
        private Double maxPIPHeight;

        public PIPPositionAdjuster()
        {
            InitializeComponent();

            // Positions are limited to the 1920×1080 space that every conversion in this class
            // assumes.
            mainXNUD.MaxValue = 1920;
            mainYNUD.MaxValue = 1080;

            mainWidthNUD.MinValue = Constants.MinMainWidth;
            mainWidthNUD.MaxValue = Constants.MaxMainWidth;
            mainHeightNUD.MinValue = Constants.MinMainHeight;
            mainHeightNUD.MaxValue = Constants.MaxMainHeight;

            // Bindings in the markup resolve against this control's own properties such as
            // MainRect, PIPRect and the margin labels.
            DataContext = this;
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(UserControl_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(UserControl_MouseLeftButtonUp);
            this.MouseMove += new MouseEventHandler(UserControl_MouseMove);
        }

        public PIPMainView MainView
        {
            // Each value is cast to UInt16, so it must be non-negative and fit that range.
            get { return new PIPMainView { x = (UInt16)MainX, y = (UInt16)MainY, width = (UInt16)MainWidth, height = (UInt16)MainHeight }; }
            set 
            {
                preventUpdateMainDisplay = true;

                PIPMainView mainView = value;
                _mainWidth = 0;     // x and y are clamped against the new size, not the previous one
                _mainHeight = 0;
                // X and Y are set before width and height, so the later width and height clamps
                // are measured against the new position.
                MainX = mainView.x;
                MainY = mainView.y;
                MainWidth = mainView.width;
                MainHeight = mainView.height;

                preventUpdateMainDisplay = false;

                // Only one redraw happens here, and MainViewChanged is not raised, because the
                // flag was set while the four setters ran.
                UpdateMainDisplay();
            }
        }

        public PIPPosition BasePosition
        {
            set { this.SetValue(BasePositionProperty, value); }
            get { return (PIPPosition)this.GetValue(BasePositionProperty); }
        }

        public Size PIPSize
        {
            get { return _pipSize; }
            set
            {
                _pipSize = value;

                // Keeps the PIP inside the frame; for example, a width of 480 gives MaxMarginX =
                // 1440.
                MaxMarginX = (Int32)(1920 - _pipSize.Width);
                MaxMarginY = (Int32)(1080 - _pipSize.Height);

                if (!preventUpdatePIPDisplay)
                {
                    UpdatePIPDisplay();
                }
            }
        }

        public PIPMargin PIPMargin
        {
            get { return new PIPMargin { x = (UInt16)_marginX, y = (UInt16)_marginY }; }
            set
            {
                // Both margins are written before one redraw, and this setter raises no
                // PIPPositionChanged.
                preventUpdatePIPDisplay = true;

                MarginX = value.x;
                MarginY = value.y;

                preventUpdatePIPDisplay = false;

                UpdatePIPDisplay();
            }
        }

        private Int32 _mainX;
        public Int32 MainX 
        {
            get { return _mainX; }
            set
            {
                _mainX = value;
                // Pulls X back so the view ends at 1920, then rounds an odd result down. For
                // example, width 1280 and value 700 give 640; width 1281 gives 639, which becomes
                // 638.
                if(_mainX + _mainWidth > 1920)
                {
                    _mainX = 1920 - _mainWidth;
                    if (_mainX % 2 != 0)
                    {
                        _mainX--;
                    }
                }
                NotifyPropertyChanged("MainX");
                if (!preventUpdateMainDisplay)
                {
                    UpdateMainDisplay();
                    if (MainViewChanged != null)
                    {
                        // Only the base corner is passed; listeners read the new geometry from
                        // MainView.
                        MainViewChanged(this, BasePosition);
                    }
                }
            }
        }

        private Int32 _mainY;
        public Int32 MainY 
        {
            get { return _mainY; }
            set
            {
                _mainY = value;
                // Same right-edge clamp as MainX, but with no even-value rounding.
                if(_mainY + _mainHeight > 1080)
                {
                    _mainY = 1080 - _mainHeight;
                }
                NotifyPropertyChanged("MainY");
                if (!preventUpdateMainDisplay)
                {
                    UpdateMainDisplay();
                    if (MainViewChanged != null)
                    {
                        MainViewChanged(this, BasePosition);
                    }
                }
            }
        }

        private Int32 _mainWidth;
        public Int32 MainWidth 
        {
            get { return _mainWidth; }
            set
            {
                _mainWidth = value;
                // Width is trimmed rather than X moved; for example, X 640 with a requested width
                // of 1400 gives 1280.
                if (_mainX + _mainWidth > 1920)
                {
                    _mainWidth = 1920 - _mainX;
                }
                NotifyPropertyChanged("MainWidth");
                if (!preventUpdateMainDisplay)
                {
                    UpdateMainDisplay();
                    if (MainViewChanged != null)
                    {
                        MainViewChanged(this, BasePosition);
                    }
                }
            }
        }

        private Int32 _mainHeight;
        public Int32 MainHeight 
        {
            get { return _mainHeight; }
            set
            {
                _mainHeight = value;

                // Height is trimmed so the view ends at row 1080.
                if (_mainY + _mainHeight > 1080)
                {
                    _mainHeight = 1080 - _mainY;
                }
                NotifyPropertyChanged("MainHeight");
                if (!preventUpdateMainDisplay)
                {
                    UpdateMainDisplay();
                    if (MainViewChanged != null)
                    {
                        MainViewChanged(this, BasePosition);
                    }
                }
            }
        }

        private Rect _mainRect;
        public Rect MainRect
        {
            get { return _mainRect; }
            set
            {
                _mainRect = value;
                NotifyPropertyChanged("MainRect");
            }
        }

        private String _marginXText;
        public String MarginXText
        {
            get { return _marginXText; }
            set
            {
                _marginXText = value;
                NotifyPropertyChanged("MarginXText");
            }
        }

        private String _marginYText;
        public String MarginYText
        {
            get { return _marginYText; }
            set
            {
                _marginYText = value;
                NotifyPropertyChanged("MarginYText");
            }
        }

        private Int32 _marginX;
        public Int32 MarginX
        {
            get { return _marginX; }
            set
            {
                // The value is stored as given, with no clamp against MaxMarginX.
                _marginX = value;
                NotifyPropertyChanged("MarginX");
                if (!preventUpdatePIPDisplay)
                {
                    UpdatePIPDisplay();
                    if (PIPPositionChanged != null)
                    {
                        // Sizes and margins are cast to UInt16 for the event arguments.
                        PIPPositionChanged(this, BasePosition,
                                              new PIPWidthHeight { width = (UInt16)_pipSize.Width, height = (UInt16)_pipSize.Height },
                                              new PIPMargin { x = (UInt16)MarginX, y = (UInt16)MarginY });
                    }
                }
            }
        }

        private Int32 _marginY;
        public Int32 MarginY
        {
            get { return _marginY; }
            set
            {
                _marginY = value;
                NotifyPropertyChanged("MarginY");
                if (!preventUpdatePIPDisplay)
                {
                    UpdatePIPDisplay();
                    if (PIPPositionChanged != null)
                    {
                        PIPPositionChanged(this, BasePosition,
                                              new PIPWidthHeight { width = (UInt16)_pipSize.Width, height = (UInt16)_pipSize.Height },
                                              new PIPMargin { x = (UInt16)MarginX, y = (UInt16)MarginY });
                    }
                }
            }
        }

        /// <summary>
        /// Starts at the full width until PIPSize is first set.
        /// </summary>
        private Int32 _maxMarginX = 1920;
        public Int32 MaxMarginX
        {
            get { return _maxMarginX; }
            set
            {
                _maxMarginX = value;
                NotifyPropertyChanged("MaxMarginX");
            }
        }

        private Int32 _maxMarginY = 1080;
        public Int32 MaxMarginY
        {
            get { return _maxMarginY; }
            set
            {
                _maxMarginY = value;
                NotifyPropertyChanged("MaxMarginY");
            }
        }

        private Rect _pipRect;
        public Rect PIPRect
        {
            get { return _pipRect; }
            set
            {
                _pipRect = value;
                NotifyPropertyChanged("PIPRect");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void UserControl_Loaded(Object sender, RoutedEventArgs e)
        {
            // Chooses the two margin label texts by the corner the margins are measured from; for
            // any other BasePosition value the labels stay null and become just " : ".
            switch (BasePosition)
            {
                case PIPPosition.BottomRight:
                    MarginXText = "우측 간격";
                    MarginYText = "하단 간격";
                    break;
                case PIPPosition.BottomLeft:
                    MarginXText = "좌측 간격";
                    MarginYText = "하단 간격";
                    break;
                case PIPPosition.TopLeft:
                    MarginXText = "좌측 간격";
                    MarginYText = "상단 간격";
                    break;
                case PIPPosition.TopRight:
                    MarginXText = "우측 간격";
                    MarginYText = "상단 간격";
                    break;
            }
            MarginXText += " : ";
            MarginYText += " : ";
        }

        private void UserControl_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);

            // The PIP is tested first, so where it overlaps the main view, the PIP takes the grab.
            HandlePart pipHandlePart = GetHandlePart(_pipRect, point);
            if (pipHandlePart != HandlePart.None)
            {
                // The pointer position is stored relative to the rectangle's corner rather than as
                // an absolute point.
                pointAnchor = point - (Vector)_pipRect.TopLeft;
                Mouse.Capture(this);

                handlePart = pipHandlePart;
                isAdjustModeForMain = false;
                isMouseCaptured = true;
            }
            else
            {
                HandlePart mainHandlePart = GetHandlePart(_mainRect, point);
                if (mainHandlePart != HandlePart.None)
                {
                    pointAnchor = point - (Vector)_mainRect.TopLeft;
                    Mouse.Capture(this);

                    handlePart = mainHandlePart;
                    isAdjustModeForMain = true;
                    isMouseCaptured = true;
                }
            }
        }

        private void UserControl_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // The final event is raised only on release, because the setters called during the
            // drag have their events suppressed.
            Mouse.Capture(null);
            isMouseCaptured = false;

            if (isAdjustModeForMain)
            {
                if (MainViewChanged != null)
                {
                    MainViewChanged(this, BasePosition);
                }
            }
            else
            {
                // The max margins are recomputed from the final dragged size.
                MaxMarginX = (Int32)(1920 - _pipSize.Width);
                MaxMarginY = (Int32)(1080 - _pipSize.Height);

                if (PIPPositionChanged != null)
                {
                    PIPPositionChanged(this, BasePosition,
                                          new PIPWidthHeight { width = (UInt16)_pipSize.Width, height = (UInt16)_pipSize.Height },
                                          new PIPMargin { x = (UInt16)MarginX, y = (UInt16)MarginY });
                }
            }
        }

        private void UserControl_MouseMove(Object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this);

            Double pixelX, pixelY;
            Double maxPixelX, maxPixelY;

            // Starts from the current edges of the rectangle being edited; each handle then
            // replaces only the edges it controls.
            if (isAdjustModeForMain)
            {
                pixelX = _mainRect.Left;
                pixelY = _mainRect.Top;
                maxPixelX = _mainRect.Right;
                maxPixelY = _mainRect.Bottom;
            }
            else
            {
                pixelX = _pipRect.Left;
                pixelY = _pipRect.Top;
                maxPixelX = _pipRect.Right;
                maxPixelY = _pipRect.Bottom;
            }

            if (isMouseCaptured)
            {
                switch (handlePart)
                {
                    case HandlePart.LeftTop:
                        pixelX = point.X;
                        pixelY = point.Y;
                        break;
                    case HandlePart.LeftBottom:
                        pixelX = point.X;
                        maxPixelY = point.Y;
                        break;
                    case HandlePart.RightTop:
                        maxPixelX = point.X;
                        pixelY = point.Y;
                        break;
                    case HandlePart.RightBottom:
                        maxPixelX = point.X;
                        maxPixelY = point.Y;
                        break;
                    case HandlePart.Left:
                        pixelX = point.X;
                        break;
                    case HandlePart.Top:
                        pixelY = point.Y;
                        break;
                    case HandlePart.Right:
                        maxPixelX = point.X;
                        break;
                    case HandlePart.Bottom:
                        maxPixelY = point.Y;
                        break;
                    case HandlePart.Body:
                        // A Body drag moves the rectangle without resizing it: the new left/top
                        // comes from the pointer minus the anchor, and the size is carried over.
                        pixelX = point.X - pointAnchor.X;
                        pixelY = point.Y - pointAnchor.Y;
                        if (isAdjustModeForMain)
                        {
                            maxPixelX = pixelX + _mainRect.Width;
                            maxPixelY = pixelY + _mainRect.Height;
                        }
                        else
                        {
                            maxPixelX = pixelX + _pipRect.Width;
                            maxPixelY = pixelY + _pipRect.Height;
                        }
                        break;
                }

                if (isAdjustModeForMain)
                {
                    // The clamped pixel rect is shown first, then converted back into 1920×1080
                    // values.
                    MainRect = CorrectAdjustingRect(handlePart,
                                                    pixelX,
                                                    pixelY,
                                                    maxPixelX,
                                                    maxPixelY);

                    RecalculateMainViewFromRect();
                }
                else
                {
                    PIPRect = CorrectAdjustingRect(handlePart,
                                                   pixelX,
                                                   pixelY,
                                                   maxPixelX,
                                                   maxPixelY);

                    RecalculateSizeMarginFromRect();
                }
            }
            else
            {
                // When not dragging, only the cursor shape changes, with the PIP checked before
                // the main view to match mouse-down priority.
                HandlePart cursorHandlePart = GetHandlePart(_pipRect, point);
                if (cursorHandlePart == HandlePart.None)
                {
                    cursorHandlePart = GetHandlePart(_mainRect, point);
                }

                switch (cursorHandlePart)
                {
                    case HandlePart.None:
                        Cursor = System.Windows.Input.Cursors.Arrow;
                        break;
                    case HandlePart.LeftTop:
                        Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;
                    case HandlePart.LeftBottom:
                        Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;
                    case HandlePart.RightTop:
                        Cursor = System.Windows.Input.Cursors.SizeNESW;
                        break;
                    case HandlePart.RightBottom:
                        Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        break;
                    case HandlePart.Left:
                        Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;
                    case HandlePart.Top:
                        Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;
                    case HandlePart.Right:
                        Cursor = System.Windows.Input.Cursors.SizeWE;
                        break;
                    case HandlePart.Bottom:
                        Cursor = System.Windows.Input.Cursors.SizeNS;
                        break;
                    case HandlePart.Body:
                        Cursor = System.Windows.Input.Cursors.SizeAll;
                        break;
                }
            }
        }

        private void frame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the 1920×1080 limits to frame pixels; for example, a 960-pixel-wide frame
            // halves every width limit.
            minMainWidth = (Constants.MinMainWidth * frame.ActualWidth) / 1920.0;
            maxMainWidth = (Constants.MaxMainWidth * frame.ActualWidth) / 1920.0;
            minMainHeight = (Constants.MinMainHeight * frame.ActualHeight) / 1080.0;
            maxMainHeight = (Constants.MaxMainHeight * frame.ActualHeight) / 1080.0;

            minPIPWidth = (Constants.MinPIPWidth * frame.ActualWidth) / 1920.0;
            maxPIPWidth = (Constants.MaxPIPWidth * frame.ActualWidth) / 1920.0;
            minPIPHeight = (Constants.MinPIPHeight * frame.ActualHeight) / 1080.0;
            maxPIPHeight = (Constants.MaxPIPHeight * frame.ActualHeight) / 1080.0;   

            // Both rectangles are redrawn so they match the new frame size.
            UpdateMainDisplay();
            UpdatePIPDisplay();
        }

        private void UpdateMainDisplay() 
        {
            // For example, in a 960×540 frame, mainX 640 becomes 320 pixels.
            Double pixelX = ((frame.ActualWidth) * _mainX) / 1920.0;
            Double pixelY = ((frame.ActualHeight) * _mainY) / 1080.0;
            Double pixelWidth = ((frame.ActualWidth) * _mainWidth) / 1920.0;
            Double pixelHeight = ((frame.ActualHeight) * _mainHeight) / 1080.0;

            MainRect = new Rect(pixelX, pixelY, pixelWidth, pixelHeight);
        }

        /// <summary>
        /// Places the PIP by its margins from the chosen corner. For BottomRight in a 960-pixel
        /// frame, margin 40 becomes 20 pixels and width 480 becomes 240, giving x = 960 − 20 − 240
        /// = 700.
        /// </summary>
        private void UpdatePIPDisplay()
        {
            Double pixelMarginX = ((frame.ActualWidth) * _marginX) / 1920.0;
            Double pixelMarginY = ((frame.ActualHeight) * _marginY) / 1080.0;
            Double pixelWidth = ((frame.ActualWidth) * _pipSize.Width) / 1920.0;
            Double pixelHeight = ((frame.ActualHeight) * _pipSize.Height) / 1080.0;

            // For a BasePosition outside the four cases, the PIP is drawn at the frame origin.
            Double pixelX = 0.0;
            Double pixelY = 0.0;

            switch (BasePosition)
            {
                case PIPPosition.BottomRight:
                    pixelX = frame.ActualWidth - pixelMarginX - pixelWidth;
                    pixelY = frame.ActualHeight - pixelMarginY - pixelHeight;
                    break;
                case PIPPosition.BottomLeft:
                    pixelX = pixelMarginX;
                    pixelY = frame.ActualHeight - pixelMarginY - pixelHeight;
                    break;
                case PIPPosition.TopLeft:
                    pixelX = pixelMarginX;
                    pixelY = pixelMarginY;
                    break;
                case PIPPosition.TopRight:
                    pixelX = frame.ActualWidth - pixelMarginX - pixelWidth;
                    pixelY = pixelMarginY;
                    break;
            }

            PIPRect = new Rect(pixelX, pixelY, pixelWidth, pixelHeight);
        }

        /// <summary>
        /// Converts the dragged pixel rect back to 1920×1080 integers. The flag stops the setters
        /// from redrawing the rect from truncated values mid-drag and from raising an event on
        /// every move.
        /// </summary>
        private void RecalculateMainViewFromRect()
        {
            preventUpdateMainDisplay = true;

            // The cast truncates, and an odd X is rounded down so X stays even, as the MainX clamp
            // also does.
            Int32 mainX = (Int32)(_mainRect.X * 1920.0 / frame.ActualWidth);
            if (mainX % 2 != 0)
            {
                mainX--;
            }
            // X and Y are assigned before width and height so those setters clamp against the new
            // position.
            MainX = mainX;
            MainY = (Int32)(_mainRect.Y * 1080.0 / frame.ActualHeight);
            MainWidth = (Int32)(_mainRect.Width * 1920.0 / frame.ActualWidth);
            MainHeight = (Int32)(_mainRect.Height * 1080.0 / frame.ActualHeight);

            preventUpdateMainDisplay = false;
        }

        private void RecalculateSizeMarginFromRect()
        {
            // Suppresses per-move redraws and PIPPositionChanged; mouse-up raises the event once.
            preventUpdatePIPDisplay = true;

            switch (BasePosition)
            {
                case PIPPosition.BottomRight:
                    // A right or bottom margin is the pixel gap between the rect and the frame
                    // edge, scaled to 1920×1080 and truncated.
                    MarginX = (Int32)((frame.ActualWidth - _pipRect.Right) * 1920.0 / frame.ActualWidth);
                    MarginY = (Int32)((frame.ActualHeight - _pipRect.Bottom) * 1080.0 / frame.ActualHeight);
                    break;
                case PIPPosition.BottomLeft:
                    MarginX = (Int32)(_pipRect.Left * 1920.0 / frame.ActualWidth);
                    MarginY = (Int32)((frame.ActualHeight - _pipRect.Bottom) * 1080.0 / frame.ActualHeight);
                    break;
                case PIPPosition.TopLeft:
                    MarginX = (Int32)(_pipRect.Left * 1920.0 / frame.ActualWidth);
                    MarginY = (Int32)(_pipRect.Top * 1080.0 / frame.ActualHeight);
                    break;
                case PIPPosition.TopRight:
                    MarginX = (Int32)((frame.ActualWidth - _pipRect.Right) * 1920.0 / frame.ActualWidth);
                    MarginY = (Int32)(_pipRect.Top * 1080.0 / frame.ActualHeight);
                    break;
            }

            // Set last because the PIPSize setter also refreshes MaxMarginX and MaxMarginY.
            PIPSize = new Size(PIPRect.Width * 1920.0 / frame.ActualWidth,
                               PIPRect.Height * 1080.0 / frame.ActualHeight);

            preventUpdatePIPDisplay = false;
        }

        private HandlePart GetHandlePart(Rect rect, Point point)
        {
            HandlePart handlePart = HandlePart.None;

            // The hit area extends 4 pixels outside the rect, and each edge band reaches 4 pixels
            // inside, giving an 8-pixel band. For a rect with left at 100, any X from 96 up to
            // just under 104 counts as the left side.
            if (Rect.Inflate(rect, 4, 4).Contains(point))
            {
                // Corners are found by combining the side test with the top/bottom test; only the
                // middle of an edge gives a plain side handle.
                if (point.X < rect.Left + 4)
                {
                    if (point.Y < rect.Top + 4)
                    {
                        handlePart = HandlePart.LeftTop;
                    }
                    else if (point.Y > rect.Bottom - 4)
                    {
                        handlePart = HandlePart.LeftBottom;
                    }
                    else
                    {
                        handlePart = HandlePart.Left;
                    }
                }
                else if (point.X > rect.Right - 4)
                {
                    if (point.Y < rect.Top + 4)
                    {
                        handlePart = HandlePart.RightTop;
                    }
                    else if (point.Y > rect.Bottom - 4)
                    {
                        handlePart = HandlePart.RightBottom;
                    }
                    else
                    {
                        handlePart = HandlePart.Right;
                    }
                }
                else if (point.Y < rect.Top + 4)
                {
                    handlePart = HandlePart.Top;
                }
                else if (point.Y > rect.Bottom - 4)
                {
                    handlePart = HandlePart.Bottom;
                }
                else
                {
                    handlePart = HandlePart.Body;
                }
            }

            return handlePart;
        }

        /// <summary>
        /// Limits the proposed edges. For an edge handle, the size is clamped between the mode's
        /// min and max by moving the dragged edge and keeping the opposite one fixed, and then the
        /// dragged edge is kept inside the frame. For Body, only the rect is shifted back inside
        /// the frame, keeping its size. The horizontal pass runs first, then the vertical pass; Top
        /// and Bottom skip the first and Left and Right skip the second.
        /// </summary>
        private Rect CorrectAdjustingRect(HandlePart handlePart, Double left, Double top, Double right, Double bottom)
        {
            Double adjustmentWidth = right - left;
            Double adjustmentHeight = bottom - top;

            Double minWidth, maxWidth, minHeight, maxHeight;

            if (isAdjustModeForMain)
            {
                minWidth = minMainWidth;
                maxWidth = maxMainWidth;
                minHeight = minMainHeight;
                maxHeight = maxMainHeight;
            }
            else
            {
                minWidth = minPIPWidth;
                maxWidth = maxPIPWidth;
                minHeight = minPIPHeight;
                maxHeight = maxPIPHeight;
            }

            switch (handlePart)
            {
                case HandlePart.LeftTop:
                case HandlePart.LeftBottom:
                case HandlePart.Left:
                    if (adjustmentWidth < minWidth)
                    {
                        // For example, with right 300 and minWidth 100, a drag to left 250 is
                        // pulled back to 200.
                        left = right - minWidth;
                    }
                    else if (adjustmentWidth > maxWidth)
                    {
                        left = right - maxWidth;
                    }

                    // The frame bound is applied after the size limit, so the edge stops at 0 even
                    // if that leaves the width below the minimum.
                    if (left < 0)
                    {
                        left = 0;
                    }
                    break;
                case HandlePart.RightTop:
                case HandlePart.RightBottom:
                case HandlePart.Right:
                    if (adjustmentWidth < minWidth)
                    {
                        right = left + minWidth;
                    }
                    else if (adjustmentWidth > maxWidth)
                    {
                        right = left + maxWidth;
                    }

                    if (right > frame.ActualWidth)
                    {
                        right = frame.ActualWidth;
                    }
                    break;
                case HandlePart.Body:
                    if (left < 0)
                    {
                        left = 0;
                        // The width is carried over, so the right edge equals the original width
                        // once left is 0.
                        right = adjustmentWidth;
                    }
                    else if (right > frame.ActualWidth)
                    {
                        // Shifts the rect left so its right edge meets the frame, keeping the
                        // width.
                        left = frame.ActualWidth - adjustmentWidth;
                        right = frame.ActualWidth;
                    }

                    if (top < 0)
                    {
                        top = 0;
                        bottom = adjustmentHeight;
                    }
                    else if (bottom > frame.ActualHeight)
                    {
                        top = frame.ActualHeight - adjustmentHeight;
                        bottom = frame.ActualHeight;
                    }
                    break;
            }

            switch (handlePart)
            {
                case HandlePart.LeftTop:
                case HandlePart.RightTop:
                case HandlePart.Top:
                    if (adjustmentHeight < minHeight)
                    {
                        top = bottom - minHeight;
                    }
                    else if (adjustmentHeight > maxHeight)
                    {
                        top = bottom - maxHeight;
                    }

                    if (top < 0)
                    {
                        top = 0;
                    }
                    break;
                case HandlePart.LeftBottom:
                case HandlePart.RightBottom:
                case HandlePart.Bottom:
                    if (adjustmentHeight < minHeight)
                    {
                        bottom = top + minHeight;
                    }
                    else if (adjustmentHeight > maxHeight)
                    {
                        bottom = top + maxHeight;
                    }

                    if (bottom > frame.ActualHeight)
                    {
                        bottom = frame.ActualHeight;
                    }
                    break;
            }

            return new Rect(left, top, right - left, bottom - top);
        }
    }
}
