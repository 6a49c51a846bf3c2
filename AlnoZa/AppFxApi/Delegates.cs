/*
 * Declares callback types that take nothing or one string argument.
 */
namespace AlnoZa.AppFxApi
{
    public delegate void VoidDelegate();

    public delegate void VoidStringDelegate(string value);
}
