namespace CalnoRix
{
    /// <summary>
    /// OSD 이미지 위치 (= 가로 + 3 x 세로)
    /// </summary>
    public enum ImagePosition
    {
        /// <summary>
        /// The value is column + 3 x row, e.g. RightMiddle = 2 + 3 x 1 = 5.
        /// </summary>
        LeftTop = 0,
        CenterTop,
        RightTop,
        LeftMiddle,
        CenterMiddle,
        RightMiddle,
        LeftBottom,
        CenterBottom,
        RightBottom,
    }
}
