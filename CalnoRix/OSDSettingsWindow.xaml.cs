/*
 * Edits a device's streaming on-screen display settings and prepares overlay images for it.
 * SetStreamingOSDConfig copies a configuration's logo and title fields into bound properties.
 * Apply writes them back into the same object and sends it through the remote control. The image
 * buttons load a bitmap and turn it into a 4-byte size header followed by YUV 4:2:0 data, which is
 * then either saved under a chosen folder or uploaded to the FTP server the device reports. Other
 * buttons ask the device to fetch images from USB or FTP. SetRemoteControl and
 * SetStreamingOSDConfig have to be called before the buttons that dereference their values are
 * used.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CalnoRix.Languages;

namespace CalnoRix
{
    public partial class OSDSettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Used by every button handler except the two convert buttons; it stays null until
        /// SetRemoteControl is called.
        /// </summary>
        JALRATRARemoteControl remoteControl;
        /// <summary>
        /// The instance passed to SetStreamingOSDConfig; Apply changes it in place and
        /// GetStreamingOSDConfig returns it.
        /// </summary>
        StreamingOSDConfiguration streamingOSDConfig;

        public OSDSettingsWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void SetRemoteControl(JALRATRARemoteControl remoteControl)
        {
            this.remoteControl = remoteControl;
        }

        public void SetStreamingOSDConfig(StreamingOSDConfiguration streamingOSDConfig)
        {
            this.streamingOSDConfig = streamingOSDConfig;
            IsOSDEnabled = streamingOSDConfig.isOSDEnabled;
            IsLogoEnabled = streamingOSDConfig.logo.isEnabled;
            LogoLeftMargin = streamingOSDConfig.logo.leftMargin;
            LogoTopMargin = streamingOSDConfig.logo.topMargin;
            LogoRightMargin = streamingOSDConfig.logo.rightMargin;
            LogoBottomMargin = streamingOSDConfig.logo.bottomMargin;
            // The configuration stores placement as separate horizontal and vertical indexes from
            // 0 to 2, which are folded here into one ImagePosition value; for example, horz 2 with
            // vert 1 becomes RightMiddle.
            LogoPosition = (int)ConvertToImagePosition(streamingOSDConfig.logo.horzPosition, streamingOSDConfig.logo.vertPosition);
            IsTitleEnabled = streamingOSDConfig.title.isEnabled;
            TitleLeftMargin = streamingOSDConfig.title.leftMargin;
            TitleTopMargin = streamingOSDConfig.title.topMargin;
            TitleRightMargin = streamingOSDConfig.title.rightMargin;
            TitleBottomMargin = streamingOSDConfig.title.bottomMargin;
            TitlePosition = (int)ConvertToImagePosition(streamingOSDConfig.title.horzPosition, streamingOSDConfig.title.vertPosition);
        }

        /// <summary>
        /// Returns the same object that Apply edits, so after an Apply it holds the values last
        /// sent.
        /// </summary>
        public StreamingOSDConfiguration GetStreamingOSDConfig()
        {
            return streamingOSDConfig;
        }

        #region INotifyPropertyChanged members

        /// <summary>
        /// Each setter raises PropertyChanged unconditionally; the values are copied into the
        /// configuration only on Apply, so edits are not sent until then.
        /// </summary>
        private bool _isOSDEnabled;
        public bool IsOSDEnabled
        {
            get
            {
                return _isOSDEnabled;
            }
            set
            {
                _isOSDEnabled = value;
                NotifyPropertyChanged("IsOSDEnabled");
            }
        }

        private bool _isLogoEnabled;
        public bool IsLogoEnabled
        {
            get
            {
                return _isLogoEnabled;
            }
            set
            {
                _isLogoEnabled = value;
                NotifyPropertyChanged("IsLogoEnabled");
            }
        }

        private int _logoLeftMargin;
        public int LogoLeftMargin
        {
            get
            {
                return _logoLeftMargin;
            }
            set
            {
                _logoLeftMargin = value;
                NotifyPropertyChanged("LogoLeftMargin");
            }
        }

        private int _logoTopMargin;
        public int LogoTopMargin
        {
            get
            {
                return _logoTopMargin;
            }
            set
            {
                _logoTopMargin = value;
                NotifyPropertyChanged("LogoTopMargin");
            }
        }

        private int _logoRightMargin;
        public int LogoRightMargin
        {
            get
            {
                return _logoRightMargin;
            }
            set
            {
                _logoRightMargin = value;
                NotifyPropertyChanged("LogoRightMargin");
            }
        }

        private int _logoBottomMargin;
        public int LogoBottomMargin
        {
            get
            {
                return _logoBottomMargin;
            }
            set
            {
                _logoBottomMargin = value;
                NotifyPropertyChanged("LogoBottomMargin");
            }
        }

        private int _logoPosition;
        public int LogoPosition
        {
            get
            {
                return _logoPosition;
            }
            set
            {
                _logoPosition = value;
                NotifyPropertyChanged("LogoPosition");
            }
        }
        
        private bool _isTitleEnabled;
        public bool IsTitleEnabled
        {
            get
            {
                return _isTitleEnabled;
            }
            set
            {
                _isTitleEnabled = value;
                NotifyPropertyChanged("IsTitleEnabled");
            }
        }

        private int _titleLeftMargin;
        public int TitleLeftMargin
        {
            get
            {
                return _titleLeftMargin;
            }
            set
            {
                _titleLeftMargin = value;
                NotifyPropertyChanged("TitleLeftMargin");
            }
        }

        private int _titleTopMargin;
        public int TitleTopMargin
        {
            get
            {
                return _titleTopMargin;
            }
            set
            {
                _titleTopMargin = value;
                NotifyPropertyChanged("TitleTopMargin");
            }
        }

        private int _titleRightMargin;
        public int TitleRightMargin
        {
            get
            {
                return _titleRightMargin;
            }
            set
            {
                _titleRightMargin = value;
                NotifyPropertyChanged("TitleRightMargin");
            }
        }

        private int _titleBottomMargin;
        public int TitleBottomMargin
        {
            get
            {
                return _titleBottomMargin;
            }
            set
            {
                _titleBottomMargin = value;
                NotifyPropertyChanged("TitleBottomMargin");
            }
        }

        private int _titlePosition;
        public int TitlePosition
        {
            get
            {
                return _titlePosition;
            }
            set
            {
                _titlePosition = value;
                NotifyPropertyChanged("TitlePosition");
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Button events

        private void ConvertLogoImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Both convert buttons share one routine, and only the output file name differs.
            ConvertImage("logo.dat");
        }

        private void ConvertTitleImageButton_Click(object sender, RoutedEventArgs e)
        {
            ConvertImage("title.dat");
        }

        /// <summary>
        /// The transfer buttons also convert from a newly chosen image; they do not read a
        /// previously saved .dat file.
        /// </summary>
        private void TransferLogoImageButton_Click(object sender, RoutedEventArgs e)
        {
            TransferImage("logo.dat");
        }

        private void TransferTitleImageButton_Click(object sender, RoutedEventArgs e)
        {
            TransferImage("title.dat");
        }

        private void CopyImageFromUSBButton_Click(object sender, RoutedEventArgs e)
        {
            // The device is told to read from USB only when the user confirms the prompt with OK;
            // Cancel sends nothing.
            if (MessageBoxDisplay(Texts.Information, "이미지 파일이 저장된 USB메모리를 안전제거 후 빼서\n컨트롤러의 USB업데이트 단자에 꽂고 확인을 누르십시오.", MessageBoxImage.Asterisk, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                remoteControl.SendStreamingOSDImageAccessMessage(AccessFrom.USB);
            }
        }

        private void CopyImageFromFTPServerButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the USB path, this sends the request without asking for confirmation.
            remoteControl.SendStreamingOSDImageAccessMessage(AccessFrom.FTPServer);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            streamingOSDConfig.isOSDEnabled = IsOSDEnabled;
            streamingOSDConfig.logo.isEnabled = IsLogoEnabled;
            streamingOSDConfig.logo.leftMargin = LogoLeftMargin;
            streamingOSDConfig.logo.topMargin = LogoTopMargin;
            streamingOSDConfig.logo.rightMargin = LogoRightMargin;
            streamingOSDConfig.logo.bottomMargin = LogoBottomMargin;
            // Splits the single position back into the two indexes, which are written straight
            // into the configuration's fields through ref.
            ConvertToHVPosition((ImagePosition)LogoPosition, ref streamingOSDConfig.logo.horzPosition, ref streamingOSDConfig.logo.vertPosition);
            streamingOSDConfig.title.isEnabled = IsTitleEnabled;
            streamingOSDConfig.title.leftMargin = TitleLeftMargin;
            streamingOSDConfig.title.topMargin = TitleTopMargin;
            streamingOSDConfig.title.rightMargin = TitleRightMargin;
            streamingOSDConfig.title.bottomMargin = TitleBottomMargin;
            ConvertToHVPosition((ImagePosition)TitlePosition, ref streamingOSDConfig.title.horzPosition, ref streamingOSDConfig.title.vertPosition);
            // A confirmation appears only when the device call reports success; a failure shows
            // nothing here.
            if (remoteControl.SetStreamingOSDConfiguration(streamingOSDConfig))
            {
                MessageBoxDisplay(Texts.Information, "설정이 적용되었습니다.");
            }
        }
        #endregion

        MessageBoxResult MessageBoxDisplay(string title, string message, MessageBoxImage icon = MessageBoxImage.None, MessageBoxButton button = MessageBoxButton.OK)
        {
            // Forwards to messageBox.Show with no icon and an OK button by default; callers test
            // the returned result for OK.
            return messageBox.Show(title, message, icon, button);
        }

        /// <summary>
        /// A pair outside 0..2 on either axis matches no branch and falls back to LeftTop.
        /// </summary>
        private ImagePosition ConvertToImagePosition(int horzPosition, int vertPosition)
        {
            ImagePosition pos = ImagePosition.LeftTop;

            if (horzPosition == 0 && vertPosition == 0)
                pos = ImagePosition.LeftTop;
            else if (horzPosition == 1 && vertPosition == 0)
                pos = ImagePosition.CenterTop;
            else if (horzPosition == 2 && vertPosition == 0)
                pos = ImagePosition.RightTop;
            else if (horzPosition == 0 && vertPosition == 1)
                pos = ImagePosition.LeftMiddle;
            else if (horzPosition == 1 && vertPosition == 1)
                pos = ImagePosition.CenterMiddle;
            else if (horzPosition == 2 && vertPosition == 1)
                pos = ImagePosition.RightMiddle;
            else if (horzPosition == 0 && vertPosition == 2)
                pos = ImagePosition.LeftBottom;
            else if (horzPosition == 1 && vertPosition == 2)
                pos = ImagePosition.CenterBottom;
            else if (horzPosition == 2 && vertPosition == 2)
                pos = ImagePosition.RightBottom;

            return pos;
        }

        /// <summary>
        /// Inverse of ConvertToImagePosition; a value outside the nine listed cases leaves both ref
        /// arguments unchanged.
        /// </summary>
        private void ConvertToHVPosition(ImagePosition position, ref int horzPosition, ref int vertPosition)
        {
            switch (position)
            {
                case ImagePosition.LeftTop: 
                    horzPosition = 0;
                    vertPosition = 0;
                    break;
                case ImagePosition.CenterTop:
                    horzPosition = 1;
                    vertPosition = 0;
                    break;
                case ImagePosition.RightTop:
                    horzPosition = 2;
                    vertPosition = 0;
                    break;
                case ImagePosition.LeftMiddle:
                    horzPosition = 0;
                    vertPosition = 1;
                    break;
                case ImagePosition.CenterMiddle:
                    horzPosition = 1;
                    vertPosition = 1;
                    break;
                case ImagePosition.RightMiddle:
                    horzPosition = 2;
                    vertPosition = 1;
                    break;
                case ImagePosition.LeftBottom:
                    horzPosition = 0;
                    vertPosition = 2;
                    break;
                case ImagePosition.CenterBottom:
                    horzPosition = 1;
                    vertPosition = 2;
                    break;
                case ImagePosition.RightBottom:
                    horzPosition = 2;
                    vertPosition = 2;
                    break;
            }
        }

        /// <summary>
        /// Works in two steps: choose and convert an image, then choose a folder and write the
        /// result there. Cancelling either dialog ends the routine without a message.
        /// </summary>
        private void ConvertImage(string filenameToSave)
        {
            System.Windows.Forms.OpenFileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
            openDialog.Filter = "Image File|*.bmp;*.jpg;*.png";
            openDialog.Title = "변환할 이미지를 선택하십시오";
            if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The wait cursor covers only the conversion; both the error path and the success
                // path reset it before the next dialog opens.
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                int width, height;
                byte[] yuv;
                try
                {
                    using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(openDialog.FileName);
                    width = bitmap.Width;
                    height = bitmap.Height;
                    // Odd sizes are rounded up to even because 4:2:0 keeps one chroma pair per 2x2
                    // block; a 3x5 image becomes 4x6.
                    if (width % 2 != 0)
                        width++;
                    if (height % 2 != 0)
                        height++;
                    // A Y plane of width*height bytes plus half that again for chroma, so 4x6
                    // gives 24 + 12 = 36 bytes.
                    yuv = new byte[width * height * 3 / 2];
                    ConvertRGBToYUV420(bitmap, width, height, yuv);
                }
                catch
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    MessageBoxDisplay(Texts.Error, "파일 변환 중 문제가 생겼습니다.", MessageBoxImage.Error);
                    return;
                }
                System.Windows.Input.Mouse.OverrideCursor = null;

                System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                // The converted data exists only in memory, so cancelling the folder dialog
                // discards it.
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filename = folderDialog.SelectedPath;
                    filename += "\\" + filenameToSave;
                    try
                    {
                        // File.OpenWrite does not truncate an existing file, so deleting it first
                        // keeps a shorter new output from carrying stale trailing bytes.
                        if (System.IO.File.Exists(filename))
                        {
                            System.IO.File.Delete(filename);
                        }
                        using System.IO.BinaryWriter fileWriter = new System.IO.BinaryWriter(System.IO.File.OpenWrite(filename));
                        // BinaryWriter writes these little-endian; because they are stored as
                        // ushort, only sizes up to 65535 are kept intact.
                        fileWriter.Write((ushort)width);
                        fileWriter.Write((ushort)height);
                        fileWriter.Write(yuv);
                        fileWriter.Flush();
                        fileWriter.Close();
                        MessageBoxDisplay(Texts.Information, "변환 되었습니다.");
                    }
                    catch
                    {
                        MessageBoxDisplay(Texts.Error, "파일 저장 중 문제가 생겼습니다.", MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the padded frame row by row and writes one Y byte per pixel from the start of yuv.
        /// At each even column of each even row it writes a U byte and then a V byte after the Y
        /// plane. The chroma is therefore interleaved and taken from each 2x2 block's top-left
        /// pixel rather than averaged.
        /// </summary>
        private void ConvertRGBToYUV420(System.Drawing.Bitmap bitmap, int width, int height, byte[] yuv)
        {
            int frameSize = width * height;
            int yIndex = 0;
            int uvIndex = frameSize;
            int index = 0;

            int R, G, B, Y, U, V;
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    // Padding pixels added by rounding up to even lie outside the bitmap and are
                    // written as zero.
                    if (i < bitmap.Width && j < bitmap.Height)
                    {
                        System.Drawing.Color c = bitmap.GetPixel(i, j);
                        // Pure magenta (255,0,255) is stored as all-zero Y, U and V, the same
                        // values used for padding.
                        if (c.R == 255 && c.G == 0 && c.B == 255)
                        {
                            // magenta 제외
                            R = G = B = Y = U = V = 0;
                        }
                        else
                        {
                            R = c.R;
                            G = c.G;
                            B = c.B;
                            // BT.601
                            Y = (((66 * R + 129 * G + 25 * B + 128) >> 8) + 16);
                            // Together with the Y line, white (255,255,255) gives Y = (56228 >> 8)
                            // + 16 = 235 and U = V = (128 >> 8) + 128 = 128, while black gives Y =
                            // 16.
                            U = (((-38 * R - 74 * G + 112 * B + 128) >> 8) + 128);
                            V = (((112 * R - 94 * G - 18 * B + 128) >> 8) + 128);
                        }
                    }
                    else
                    {
                        R = G = B = Y = U = V = 0;
                    }

                    // Y is capped at 235 and U and V at 240, but the lower clamp is 0, so the
                    // zeros written for magenta and padding survive.
                    yuv[yIndex++] = (byte)((Y < 0) ? 0 : ((Y > 235) ? 235 : Y));
                    if (i % 2 == 0 && j % 2 == 0)
                    {
                        yuv[uvIndex++] = (byte)((U < 0) ? 0 : ((U > 240) ? 240 : U));
                        yuv[uvIndex++] = (byte)((V < 0) ? 0 : ((V > 240) ? 240 : V));
                    }
                }
            }
        }

        /// <summary>
        /// Converts the same way as ConvertImage, but builds the header and data in memory and
        /// uploads them over FTP instead of saving to disk.
        /// </summary>
        private void TransferImage(string filenameToSave)
        {
            System.Windows.Forms.OpenFileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
            openDialog.Filter = "Image File|*.bmp;*.jpg;*.png";
            openDialog.Title = "변환할 이미지를 선택하십시오";
            if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                int width, height;
                byte[] yuv;
                try
                {
                    using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(openDialog.FileName);
                    width = bitmap.Width;
                    height = bitmap.Height;
                    if (width % 2 != 0)
                        width++;
                    if (height % 2 != 0)
                        height++;
                    yuv = new byte[width * height * 3 / 2];
                    ConvertRGBToYUV420(bitmap, width, height, yuv);
                }
                catch
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    MessageBoxDisplay(Texts.Error, "파일 변환 중 문제가 생겼습니다.", MessageBoxImage.Error);
                    return;
                }

                // The capacity is the 4 header bytes plus the YUV data, so the stream never needs
                // to grow.
                using (System.IO.MemoryStream fileStream = new System.IO.MemoryStream(4 + yuv.Length))
                {
                    // BitConverter produces the two ushort size fields in the machine's byte
                    // order.
                    fileStream.Write(BitConverter.GetBytes((ushort)width), 0, 2);
                    fileStream.Write(BitConverter.GetBytes((ushort)height), 0, 2);
                    fileStream.Write(yuv, 0, yuv.Length);
                    // Rewinds so that the upload reads from the first header byte rather than from
                    // the end.
                    fileStream.Seek(0, System.IO.SeekOrigin.Begin);

                    FileTransferConfiguration fileTransferConfig = new FileTransferConfiguration();
                    // The server location comes from the device: the four ipAddress bytes and the
                    // port form the URL's host part.
                    remoteControl.GetFileTransferConfiguration(ref fileTransferConfig);
                    string address = string.Format("ftp://{0}.{1}.{2}.{3}:{4}", fileTransferConfig.ipAddress[0], fileTransferConfig.ipAddress[1], fileTransferConfig.ipAddress[2], fileTransferConfig.ipAddress[3], fileTransferConfig.port);
                    if (fileTransferConfig.path != null)
                    {
                        if (!fileTransferConfig.path.StartsWith("/"))
                            address += "/";
                        fileTransferConfig.path = fileTransferConfig.path.TrimEnd('/');
                        address += fileTransferConfig.path;
                    }
                    FTPClient ftp = new FTPClient(address, "user", "<ftp-password>");
                    // The image is stored on the server under the same logo.dat or title.dat name
                    // that ConvertImage uses for local saves.
                    bool result = ftp.Upload(filenameToSave, fileStream);
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    // The wait cursor is reset only after the upload returns; the upload result
                    // decides which message is shown.
                    if (result)
                        MessageBoxDisplay(Texts.Information, "파일이 전송 되었습니다.");
                    else
                        MessageBoxDisplay(Texts.Error, "파일 전송 중 문제가 생겼습니다.", MessageBoxImage.Error);
                }
            }
        }
    }
}
