namespace CalnoRix
{
    public enum PIPSize
    {
        Small = 0,
        Medium,
        Large
    }
    public enum PIPPosition
    {
        BottomRight = 0,
        BottomLeft = 1,
        TopLeft = 2,
        TopRight = 3
    }

    public struct StreamingDisplayConfiguration
    {
        public PIPSize pipSize;

        public PIPPosition pipPosition;
    }
}
