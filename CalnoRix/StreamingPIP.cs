/*
 * Describes the picture-in-picture layout: border colour and thickness, main view rectangles, a
 * list of sizes and a margin table indexed twice.
 */
using System.Windows.Media;

namespace CalnoRix
{
    #region PIP
    public struct PIPConfiguration
    {
        public Color borderColor;
        public byte borderThickness;

        public PIPMainView[] mainView;
        public PIPWidthHeight[] sizes;
        /// <summary>
        /// margins is a jagged array, so each row can have its own length; a default value leaves
        /// all three arrays null.
        /// </summary>
        public PIPMargin[][] margins;
    }

    public struct PIPMainView
    {
        public ushort x;
        public ushort y;

        public ushort width;
        public ushort height;
    }

    public struct PIPWidthHeight
    {
        public ushort width;
        public ushort height;
    }

    public struct PIPMargin
    {
        public ushort x;
        public ushort y;
    }
    #endregion
}
