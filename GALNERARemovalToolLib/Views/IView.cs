/*
 * Something the view manager returns that the caller displays by calling Show.
 */
namespace GALNERARemovalToolLib.Views
{
    public interface IView
    {
        void Show();
    }
}
