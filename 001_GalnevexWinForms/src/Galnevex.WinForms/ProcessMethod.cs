/*
 * A parameterless void callback type, used to pass a routine around as a value.
 */
namespace Galnevex.WinForms
{
    public delegate void ProcessMethod();
}
