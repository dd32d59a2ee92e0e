namespace VelriMex.WPFControls.Core
{
    /// <summary>
    /// What dragging a thumb does: move the item, or resize it from the named side or corner.
    /// The thumbs of a ListCanvasItem carry it (boxed) in their Tag.
    /// </summary>
    public enum ThumbDragOperation
    {
        Move,
        /// <summary>
        /// The letters are compass sides: N is the top edge, SE the bottom-right corner.
        /// </summary>
        SizeN,
        SizeS,
        SizeW,
        SizeE,
        SizeNW,
        SizeNE,
        SizeSW,
        SizeSE
    }
}
