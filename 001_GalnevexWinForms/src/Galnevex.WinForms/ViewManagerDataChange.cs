/*
 * A callback type receiving a ViewManager; ViewManager stores one in ViewManagerDataChange.
 */
namespace Galnevex.WinForms
{
    public delegate void ViewManagerDataChange(ViewManager viewManager);
}
