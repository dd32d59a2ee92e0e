/*
 * Picks a PIP size and a screen corner for the streaming layout.
 */
namespace CalnoRix
{
    public enum PIPSize
    {
        Small = 0,
        Medium,
        Large,

        Max = 4 // PIPConfiguration holds Max - 1 sizes
    }
    public enum PIPPosition
    {
        BottomRight = 0,
        BottomLeft = 1,
        TopLeft = 2,
        TopRight = 3,
        /// <summary>
        /// Max is 4, one past TopRight, which matches the count of the four corners.
        /// </summary>
        Max
    }

    public struct StreamingDisplayConfiguration
    {
        public PIPSize pipSize;

        public PIPPosition pipPosition;
    }
}
