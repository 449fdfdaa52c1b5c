/*
 * Handler for SetChanged; the args are untyped, and receivers cast them to the typed form.
 */
namespace Utilities
{
    public delegate void SetChangedEventHandler(object sender, ISetChangedEventArgs e);
}
