/*
 * Settings window that mirrors a remote device's picture-in-picture layout and sends edits back
 * through JALRATRARemoteControl. SetRemoteControl subscribes to the device's reply events and to
 * the four position adjusters, then queries both configurations. Replies are marshalled to the
 * dispatcher and written into a table of main views per position and tables of width/height and
 * margins per size, which are then pushed into the adjusters pipPA0 to pipPA3. User edits flow
 * back through the bound properties or the adjusters' events to the Apply methods. Three prevent
 * flags keep values loaded from the device, or pushed into controls, from being echoed back as set
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Threading;

namespace CalnoRix
{
	/// <summary>
	/// PIPSettingsWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class PIPSettingsWindow : Window, INotifyPropertyChanged, IDisposable
	{
		private JALRATRARemoteControl remoteControl;

		/// <summary>
		/// Guards ApplyConfiguration. It is set in SetRemoteControl and cleared only after the
		/// first streaming display reply, so size and position edits send nothing until the device
		/// has reported its values.
		/// </summary>
		private bool preventApply = false;
		/// <summary>
		/// Guards ApplyGeneralConfiguration (border colour and thickness) in the same way, and is
		/// cleared only at the end of the first PIP configuration reply.
		/// </summary>
		private bool preventApplyGeneral = false;
		/// <summary>
		/// Raised only inside UpdateSizeMargin, so a width and height pushed from the stored tables
		/// are not sent back by ApplySizeMarginConfiguration.
		/// </summary>
		private bool preventApplySizeMargin = false;
		private bool detailPositionView = false;

		/// <summary>
		/// Indexed by PIPPosition 0 to 3, matching the adjusters pipPA0 to pipPA3 one for one.
		/// </summary>
		private PIPMainView[] pipMainView = new PIPMainView[4];
		/// <summary>
		/// Indexed by PIPSize 0 to 2, which SetDefaultAllButton_Click treats as Small, Medium and
		/// Large. Margins are indexed by position as well, so each size keeps its own four margins
		/// while one width and height are shared by all positions of that size.
		/// </summary>
		private PIPWidthHeight[] pipWidthHeight = new PIPWidthHeight[3];
		private PIPMargin[][] pipMargins = new PIPMargin[3][] { new PIPMargin[4], new PIPMargin[4], new PIPMargin[4] };

		private PIPSize _pipSize;
		private PIPPosition _pipPosition;

		private Color _selectedBorderColor = Color.FromRgb(0, 0xa0, 0x40);
		private List<int> _borderThicknessCBItems = new List<int> { 1, 2, 3, 4 };
		private int _selectedBorderThickness = 2;

		private int _pipWidth = 240, _pipHeight = 160;	// within the NUD ranges, so binding them sends nothing

		public PIPSettingsWindow()
		{
			this.InitializeComponent();

			this.pipWidthNUD.MinValue = Constants.MinPIPWidth;
			this.pipWidthNUD.MaxValue = Constants.MaxPIPWidth;
			this.pipHeightNUD.MinValue = Constants.MinPIPHeight;
			this.pipHeightNUD.MaxValue = Constants.MaxPIPHeight;

			// The window is its own binding source, and the settings properties below raise
			// PropertyChanged through NotifyPropertyChanged.
			this.DataContext = this;
		}

		/// <summary>
		/// Every Apply method sends through the remoteControl stored here. Both queries go out
		/// last, after all handlers are attached, and their replies clear the two prevent flags set
		/// here.
		/// </summary>
		public void SetRemoteControl(JALRATRARemoteControl remoteControl)
		{
			this.remoteControl = remoteControl;
			this.preventApply = true;	// suppress automatic application
			this.preventApplyGeneral = true;	// suppress automatic application

			remoteControl.StreamingDisplayConfigurationGot += this.remoteControl_StreamingDisplayConfigurationGot;
			remoteControl.PIPConfigurationGot += this.remoteControl_PIPConfigurationGot;
			remoteControl.ConnectionStatusChanged += this.remoteControl_ConnectionStatusChanged;

			this.pipPA0.MainViewChanged += this.pipPositionAdjuster_MainViewChanged;
			this.pipPA0.PIPPositionChanged += this.pipPositionAdjuster_PIPPositionChanged;
			this.pipPA1.MainViewChanged += this.pipPositionAdjuster_MainViewChanged;
			this.pipPA1.PIPPositionChanged += this.pipPositionAdjuster_PIPPositionChanged;
			this.pipPA2.MainViewChanged += this.pipPositionAdjuster_MainViewChanged;
			this.pipPA2.PIPPositionChanged += this.pipPositionAdjuster_PIPPositionChanged;
			this.pipPA3.MainViewChanged += this.pipPositionAdjuster_MainViewChanged;
			this.pipPA3.PIPPositionChanged += this.pipPositionAdjuster_PIPPositionChanged;

			remoteControl.SendStreamingDisplayConfigurationQuery();
			remoteControl.SendPIPConfigurationQuery();
		}

		public void Dispose()
		{
			if (this.remoteControl != null) {
				this.remoteControl.StreamingDisplayConfigurationGot -= this.remoteControl_StreamingDisplayConfigurationGot;
				this.remoteControl.PIPConfigurationGot -= this.remoteControl_PIPConfigurationGot;
				this.remoteControl.ConnectionStatusChanged -= this.remoteControl_ConnectionStatusChanged;
			}
		}

		#region Settings Items

		/// <summary>
		/// Switching size first reloads that size's stored width, height and margins into the
		/// adjusters through UpdateSizeMargin, then sends the new size together with the current
		/// position.
		/// </summary>
		public int PIPSize
		{
			get { return (int)_pipSize; }
			set {
				_pipSize = (PIPSize)value;

				NotifyPropertyChanged("PIPSize");
				UpdateSizeMargin();
				ApplyConfiguration();
			}
		}

		public int PIPPosition
		{
			get { return (int)_pipPosition; }
			set {
				_pipPosition = (PIPPosition)value;

				NotifyPropertyChanged("PIPPosition");
				ApplyConfiguration();
			}
		}

		/// <summary>
		/// Colour and thickness are always sent together, so changing either one resends both.
		/// </summary>
		public Color SelectedBorderColor
		{
			get { return _selectedBorderColor; }
			set {
				_selectedBorderColor = value;

				NotifyPropertyChanged("SelectedBorderColor");
				ApplyGeneralConfiguration();
			}
		}

		public List<int> BorderThicknessCBItems
		{
			get { return this._borderThicknessCBItems; }
		}

		public int SelectedBorderThickness
		{
			get { return _selectedBorderThickness; }
			set {
				_selectedBorderThickness = value;

				NotifyPropertyChanged("SelectedBorderThickness");
				ApplyGeneralConfiguration();
			}
		}

		/// <summary>
		/// Only a real change does any work: the current size's margins are clamped to the new
		/// width, then the size and each position's margin are sent for all four positions. Setting
		/// the current value only raises PropertyChanged, which UpdateSizeMargin and the adjuster
		/// handler rely on by writing _pipWidth first.
		/// </summary>
		public int PIPWidth
		{
			get { return _pipWidth; }
			set {
				bool prevIsEqual = _pipWidth == value;

				_pipWidth = value;

				NotifyPropertyChanged("PIPWidth");

				if (!prevIsEqual) {
					bool[] shouldApply = new bool[4];
					UpdatePIPAdjusterSize(ref shouldApply);

					for (int i = 0; i < 4; ++i) {
						ApplySizeMarginConfiguration((PIPPosition)i);
					}
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as PIPWidth, for the height.
		/// </summary>
		public int PIPHeight
		{
			get { return _pipHeight; }
			set {
				bool prevIsEqual = _pipHeight == value;

				_pipHeight = value;

				NotifyPropertyChanged("PIPHeight");

				if (!prevIsEqual) {
					bool[] shouldApply = new bool[4];
					UpdatePIPAdjusterSize(ref shouldApply);

					for (int i = 0; i < 4; ++i) {
						ApplySizeMarginConfiguration((PIPPosition)i);
					}
				}
			}
		}

		#endregion Settings Items

		#region Data Binding

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Both setters run while preventApply is set, so showing the device's size and position
		/// does not send them back; the PIPSize setter also reloads that size's stored width,
		/// height and margins.
		/// </summary>
		private void remoteControl_StreamingDisplayConfigurationGot(JALRATRARemoteControl sender, StreamingDisplayConfiguration streamingDisplayConfig)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.preventApply = true;
				this.PIPSize = (int)streamingDisplayConfig.pipSize;
				this.PIPPosition = (int)streamingDisplayConfig.pipPosition;
				this.preventApply = false;
			}));
		}

		/// <summary>
		/// All stored tables are filled before UpdateMainView and UpdateSizeMargin push them into
		/// the adjusters. If that push raises MainViewChanged, the stored view already equals the
		/// new one and nothing is sent.
		/// </summary>
		private void remoteControl_PIPConfigurationGot(JALRATRARemoteControl sender, PIPConfiguration pipConfig)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.preventApplyGeneral = true;

				this.SelectedBorderColor = pipConfig.borderColor;
				this.SelectedBorderThickness = pipConfig.borderThickness;
				for (int i = 0; i < 4; ++i) {
					this.pipMainView[i] = pipConfig.mainView[i];
				}
				for (int size = 0; size < 3; ++size) {
					this.pipWidthHeight[size] = pipConfig.sizes[size];
					for (int i = 0; i < 4; ++i) {
						this.pipMargins[size][i] = pipConfig.margins[size][i];
					}
				}

				UpdateMainView();
				UpdateSizeMargin();

				this.preventApplyGeneral = false;
			}));
		}

		/// <summary>
		/// Closes the window once the device reports Disconnected.
		/// </summary>
		private void remoteControl_ConnectionStatusChanged(JALRATRARemoteControl sender, ConnectionStatus connectionStatus)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (connectionStatus == ConnectionStatus.Disconnected)
					this.Close();
			}));
		}

		/// <summary>
		/// Sends a main view only when its x, y, width or height differs from the stored one, and
		/// stores the new view either way.
		/// </summary>
		private void pipPositionAdjuster_MainViewChanged(PIPPositionAdjuster sender, PIPPosition position)
		{
			bool shouldApply = false;

			PIPMainView newView = sender.MainView;
			if (this.pipMainView[(int)position].x != newView.x ||
				this.pipMainView[(int)position].y != newView.y ||
				this.pipMainView[(int)position].width != newView.width ||
				this.pipMainView[(int)position].height != newView.height
			) {
				shouldApply = true;
			}
			this.pipMainView[(int)position] = newView;

			if (shouldApply) {
				ApplyMainViewConfiguration((int)position);
			}
		}

		/// <summary>
		/// Width and height are shared by all four positions of the current size, so a size change
		/// marks all four for sending, while a margin change marks only the position that moved.
		/// The backing fields are written before PIPWidth and PIPHeight are set, so those setters
		/// see no change and only notify. UpdatePIPAdjusterSize may mark further positions when it
		/// clamps margins. Example: only position 2's margin moved and the size is unchanged, so
		/// only position 2 is sent.
		/// </summary>
		private void pipPositionAdjuster_PIPPositionChanged(PIPPositionAdjuster sender, PIPPosition position, PIPWidthHeight size, PIPMargin margin)
		{
			bool[] shouldApply = new bool[4];

			if (this.pipWidthHeight[(int)this._pipSize].width != size.width ||
				this.pipWidthHeight[(int)this._pipSize].height != size.height
			) {
				for (int i = 0; i < 4; ++i) {
					shouldApply[i] = true;
				}
			}
			this.pipWidthHeight[(int)this._pipSize] = size;

			if (this.pipMargins[(int)this._pipSize][(int)position].x != margin.x ||
				this.pipMargins[(int)this._pipSize][(int)position].y != margin.y
			) {
				shouldApply[(int)position] = true;
			}
			this.pipMargins[(int)this._pipSize][(int)position] = margin;

			this._pipWidth = size.width;
			this._pipHeight = size.height;
			
			this.UpdatePIPAdjusterSize(ref shouldApply);

			this.PIPWidth = size.width;
			this.PIPHeight = size.height;

			for (int i = 0; i < 4; ++i) {
				if (shouldApply[i])
					this.ApplySizeMarginConfiguration((PIPPosition)i);
			}
		}

		#endregion Data Binding

		/// <summary>
		/// Resets every main view to the full 1920x1080 frame and sends all four. It then resets
		/// only the current size's width, height and margins (60, 60 at every position) and sends
		/// all four positions; the other sizes keep their stored values.
		/// </summary>
		private void SetDefaultAllButton_Click(object sender, RoutedEventArgs e)
		{
			for (int i = 0; i < 4; ++i) {
				this.pipMainView[i].x = 0;
				this.pipMainView[i].y = 0;
				this.pipMainView[i].width = 1920;
				this.pipMainView[i].height = 1080;
			}

			this.UpdateMainView();
			for (int i = 0; i < 4; ++i) {
				this.ApplyMainViewConfiguration(i);
			}

			if (this._pipSize == CalnoRix.PIPSize.Small) {
				this.pipWidthHeight[0].width = 648;
				this.pipWidthHeight[0].height = 432;
			} else if (this._pipSize == CalnoRix.PIPSize.Medium) {
				this.pipWidthHeight[1].width = 720;
				this.pipWidthHeight[1].height = 480;
			} else if (this._pipSize == CalnoRix.PIPSize.Large) {
				this.pipWidthHeight[2].width = 792;
				this.pipWidthHeight[2].height = 528;
			}

			for (int i = 0; i < 4; ++i) {
				this.pipMargins[(int)_pipSize][i].x = 60;
				this.pipMargins[(int)_pipSize][i].y = 60;
			}

			this.UpdateSizeMargin();
			for (int i = 0; i < 4; ++i) {
				this.ApplySizeMarginConfiguration((PIPPosition)i);
			}
		}

		private void ApplyConfiguration()
		{
			if (!this.preventApply) {
				StreamingDisplayConfiguration streamingDisplayConfiguration = new StreamingDisplayConfiguration();

				streamingDisplayConfiguration.pipSize = this._pipSize;
				streamingDisplayConfiguration.pipPosition = this._pipPosition;

				this.remoteControl.SetStreamingDisplayConfiguration(streamingDisplayConfiguration);
			}
		}

		private void UpdateMainView()
		{
			this.pipPA0.MainView = this.pipMainView[0];
			this.pipPA1.MainView = this.pipMainView[1];
			this.pipPA2.MainView = this.pipMainView[2];
			this.pipPA3.MainView = this.pipMainView[3];
		}

		/// <summary>
		/// Margins are clamped against the current _pipWidth and _pipHeight before the new size
		/// reaches the adjusters, and any clamped margin is written straight into that adjuster's
		/// MarginX or MarginY.
		/// </summary>
		private void UpdatePIPAdjusterSize(ref bool[] shouldApply)
		{
			Size pipSize = new Size(this._pipWidth, this._pipHeight);

			PIPWidthHeight size = new PIPWidthHeight();
			size.width = (UInt16)this._pipWidth;
			size.height = (UInt16)this._pipHeight;

			this.CorrectMarginForSize(size, ref shouldApply);

			this.pipPA0.PIPSize = pipSize;
			this.pipPA1.PIPSize = pipSize;
			this.pipPA2.PIPSize = pipSize;
			this.pipPA3.PIPSize = pipSize;
		}

		/// <summary>
		/// Copies the current size's table entry into the backing fields first, so the PIPWidth and
		/// PIPHeight setters see equal values and only notify. preventApplySizeMargin also blocks
		/// ApplySizeMarginConfiguration while this runs.
		/// </summary>
		private void UpdateSizeMargin()
		{
			this.preventApplySizeMargin = true;	// suppress automatic application
			
			this._pipWidth = this.pipWidthHeight[(int)this._pipSize].width;
			this._pipHeight = this.pipWidthHeight[(int)this._pipSize].height;
			this.PIPWidth = this._pipWidth;
			this.PIPHeight = this._pipHeight;

			this.pipPA0.PIPMargin = this.pipMargins[(int)this._pipSize][0];
			this.pipPA1.PIPMargin = this.pipMargins[(int)this._pipSize][1];
			this.pipPA2.PIPMargin = this.pipMargins[(int)this._pipSize][2];
			this.pipPA3.PIPMargin = this.pipMargins[(int)this._pipSize][3];

			Size pipSize = new Size(this._pipWidth, this._pipHeight);
			this.pipPA0.PIPSize = pipSize;
			this.pipPA1.PIPSize = pipSize;
			this.pipPA2.PIPSize = pipSize;
			this.pipPA3.PIPSize = pipSize;

			this.preventApplySizeMargin = false;	// Allow automatic application
		}

		/// <summary>
		/// Correct Margin so that the size fits within 1920x1080.
		/// If Margin is corrected, it returns it to true for the display position with bool[].
		/// </summary>
		/// <param name="size">size</param>
		/// <param name="shouldApply">bool for each display position whether application is necessary</param>
		private void CorrectMarginForSize(PIPWidthHeight size, ref bool[] shouldApply)
		{
			PIPPositionAdjuster[] pipAdjusters = new PIPPositionAdjuster[] { this.pipPA0, this.pipPA1, this.pipPA2, this.pipPA3 };

			for (int i = 0; i < 4; ++i) {
				// Example: a margin x of 1300 with a width of 720 gives 2020, which is more than
				// 1920, so x becomes 1200 and that position is marked. Only the margins of the
				// current size are touched.
				if (this.pipMargins[(int)_pipSize][i].x + size.width > 1920) {
					this.pipMargins[(int)_pipSize][i].x = (UInt16)(1920 - size.width);
					pipAdjusters[i].MarginX = this.pipMargins[(int)_pipSize][i].x;
					shouldApply[i] = true;
				}
				if (this.pipMargins[(int)_pipSize][i].y + size.height > 1080) {
					this.pipMargins[(int)_pipSize][i].y = (UInt16)(1080 - size.height);
					pipAdjusters[i].MarginY = this.pipMargins[(int)_pipSize][i].y;
					shouldApply[i] = true;
				}
			}
		}

		private void ApplyGeneralConfiguration()
		{
			if (!this.preventApplyGeneral) {
				this.remoteControl.SetPIPConfiguration(
					this._selectedBorderColor,
					(byte)this._selectedBorderThickness
				);
			}
		}

		/// <summary>
		/// Unlike the other Apply methods, this one checks no prevent flag, so each call sends at
		/// once.
		/// </summary>
		private void ApplyMainViewConfiguration(int index)
		{
			this.remoteControl.SetPIPConfiguration(
				(byte)index,
				this.pipMainView[index]
			);
		}

		/// <summary>
		/// Writes the current width and height back into the current size's table entry before
		/// sending them with this position's margin, so the table matches what was sent.
		/// </summary>
		private void ApplySizeMarginConfiguration(PIPPosition position)
		{
			if (!this.preventApplySizeMargin) {
				this.pipWidthHeight[(int)this._pipSize].width = (ushort)this._pipWidth;
				this.pipWidthHeight[(int)this._pipSize].height = (ushort)this._pipHeight;

				this.remoteControl.SetPIPConfiguration(
					(byte)this._pipSize,
					(ushort)this._pipWidth,
					(ushort)this._pipHeight,
					(byte)position,
					this.pipMargins[(int)this._pipSize][(int)position].x,
					this.pipMargins[(int)this._pipSize][(int)position].y
				);
			}
		}

		/// <summary>
		/// Slides the window to 16 pixels below its owner's top over one second. detailPositionView
		/// is not cleared in this class, so the slide happens only once.
		/// </summary>
		private void detailPosition_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (!this.detailPositionView) {
				if (this.Owner != null) {
					double top = this.Owner.Top + 16;

					DoubleAnimation topChange = new DoubleAnimation(top, new Duration(TimeSpan.FromSeconds(1)));
					this.BeginAnimation(Window.TopProperty, topChange);
				}

				this.detailPositionView = true;
			}
		}
	}

	/// <summary>
	/// Plain grid placement data: a row and a column with their spans.
	/// </summary>
	public class PIPBorderPosition
    {
        public int Row { get; set; }
        public int RowSpan { get; set; }
        public int Column { get; set; }
        public int ColumnSpan { get; set; }
    }
}
