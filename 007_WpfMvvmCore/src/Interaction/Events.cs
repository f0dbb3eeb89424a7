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
        RightMouse,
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
        MouseLeftButtonUp,
        ToolTip,
        Delete,
        DropLike,
        mouseLeftButtonDownEvent,
        mouseRightButtonDownEvent,
        contextMenuEvent,
        hwUpdateToolTipEvent,
        dropEvent,
        propertyChangedEvent,
        EVENT_VIEW_OPEN,
        EVENT_VIEW_CLOSE,
        EVENT_VIEW_CONTENT_CHANGED,
        EVENT_VIEW_COLUMN_CHANGED,
        EVENT_PIN_COLUMN_CHANGED,
        EVENT_PIN_CLICK,
        EVENT_FLOAT_VIEW_POSITION_CHANGED,
        EVENT_PROPERTY_CHANED,
        EVENT_END_COMPLETE_ACTION,

        // Raised under one name and awaited under another: one value each.
        ExpandCategory = Expanded,
        Expand = Expanded,
        DROPELEMENT = Drop,
        mouseEnterEvent = MouseEnter,
        mouseButtonDownEvent = MouseDown,
        mouseButtonUpEvent = MouseUp,
        mouseLeftButtonUpEvent = MouseLeftButtonUp,
        hwToolTipEvent = ToolTip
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
