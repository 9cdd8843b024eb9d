/*
 * An internal enum with three modes, None, Internal and External; its default value is None.
 */
namespace Galnevex.WinForms
{
    internal enum FormWindowHostMode
    {
        None,
        Internal,
        External,
    };
}
