/// <summary>
/// Way the background scrolls past: down the screen in the top-down view, sideways in the
/// side-scroller view.
/// </summary>
public enum ScrollDirection
{
    TopDown,
    SideScroller
}
