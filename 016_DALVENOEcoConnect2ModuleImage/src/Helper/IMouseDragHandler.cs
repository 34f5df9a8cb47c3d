/*
 * Declares handlers for the start, ongoing movement and release of a mouse drag on an
 * ImageControl, with one cursor for dragging and another for after release.
 */
using System.Windows;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.component;

namespace DALVENO.EcoConnect2.Module.Image.Helper;

public interface IMouseDragHandler
{
    Cursor? Cursor { get; }
    Cursor? ReleasedCursor { get; }

    void OnDragStart(ImageControl viewer, MouseButton button, Point initialLocation);


    void OnDrag(ImageControl viewer, MouseButton button, Point initialLocation, Point currentLocation);


    /// <summary>
    /// Unlike the other two calls, release is given no mouse button.
    /// </summary>
    void OnDragRelease(ImageControl viewer,  Point initialLocation, Point currentLocation);
}
