/*
 * A callback signature that takes a long id and returns nothing.
 */
namespace Galnevex.WinForms
{
    public delegate void InvisibleAfterChange(long id);
}
