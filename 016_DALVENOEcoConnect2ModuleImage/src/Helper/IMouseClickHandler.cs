/*
 * Lets a handler react to a mouse click on an ImageControl and supply its own cursor.
 */
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.component;

namespace DALVENO.EcoConnect2.Module.Image.Helper;

public interface IMouseClickHandler
{
    Cursor? Cursor { get; }
    void OnClick(ImageControl viewer, MouseButtonEventArgs e);
}
