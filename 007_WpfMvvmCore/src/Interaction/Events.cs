namespace WpfMvvmCore.Interaction
{
    /// <summary>
    /// Kinds of user action a view model can request. Names that one part raises and another awaits
    /// under a different spelling share one value.
    /// </summary>
    public enum Events
    {
        NONE = 0,

        // 007
        MouseLeftClick,
        MouseRightClick,
        MouseClick,
        MouseDoubleClick,
        MouseMove,
        MouseOver,
        MouseEnter,
        MouseLeave,
        Drop,
        DragEnter,
        DragOver,
        DragAllowed,
        KeyUp,
        Expanded,
        MultiSelection,
        TextChanged,
        DetailClose,
        DetailFocused,
        DetailItemSelected,
        DetailVisibilityChanged,
        DetailPositionChanged,
        DeleteVerticePoint,
        CreateVerticePoint,
        VerticePositionChanged,
        AddElementGroup,
        RemoveWatch,
        RegisterWatch,

        // 006
        ChangeText,
        UpdateText,
        Control,
        MoveHasCompleted,
        OnMouseEnter,
        OnMouseLeave,
        OnMouseOver,
        OnMouseLeftButtonUp,
        OnMouseRightButtonUp,
        OnMouseMoveLeftButton,
        OnMouseMoveRightButton,
        OnPinSelection,
        SHOWDETAIL,
        SELECTIONCHANGE,
        SELECTIONCLEAR,
        REMOVEFROMDESIGN,

        // 001
        MouseDown,
        MouseUp,
        ToolTip,
        Delete,
        DropLike,
        mouseLeftButtonDownEvent,
        hwUpdateToolTipEvent,
        propertyChangedEvent,
        EVENT_VIEW_OPEN,
        EVENT_VIEW_CLOSE,
        EVENT_VIEW_CONTENT_CHANGED,
        EVENT_VIEW_COLUMN_CHANGED,
        EVENT_PIN_COLUMN_CHANGED,
        EVENT_PIN_CLICK,
        EVENT_FLOAT_VIEW_POSITION_CHANGED,
        EVENT_PROPERTY_CHANED,

        // Raised under one name and awaited under another: one value each.
        ExpandCategory = Expanded,
        Expand = Expanded,
        DROPELEMENT = Drop,
        mouseEnterEvent = MouseEnter,
        mouseButtonDownEvent = MouseDown,
        mouseButtonUpEvent = MouseUp,
        hwToolTipEvent = ToolTip,
        // EventBehaviour raises MouseLeftClick when the left button is released, MouseRightClick
        // where the context menu is placed, Drop on a drop; DragSingleBehaviour raises
        // DetailPositionChanged when a detail panel has been moved.
        MouseLeftButtonUp = MouseLeftClick,
        mouseLeftButtonUpEvent = MouseLeftClick,
        RightMouse = MouseRightClick,
        mouseRightButtonDownEvent = MouseRightClick,
        contextMenuEvent = MouseRightClick,
        dropEvent = Drop,
        EVENT_END_COMPLETE_ACTION = DetailPositionChanged
    }

    /// <summary>
    /// What a mouse gesture on the canvas does. Selection is the host's default mode and the one
    /// in which the rubber band selects; it is the same value as None.
    /// </summary>
    public enum InteractionModes
    {
        None = 0,
        Selection = None,
        Pan,
        Zoom,
        ZoomToAll,
        ZoomSelection,
        DragDrop,
        SingleCopy,
        SingleLink,
        MultipleLink
    }

    /// <summary>
    /// The result a drop would have at the current mouse position; picks the cursor shown.
    /// </summary>
    public enum MouseAction
    {
        Default = 0,
        Denied,
        Copy,
        Add,
        Replace,
        BetweenLeft,
        BetweenRight,
        Drop
    }

    public enum AlignmentH
    {
        Left,
        Center,
        Right
    }

    public enum AlignmentV
    {
        Top,
        Center,
        Bottom
    }
}
