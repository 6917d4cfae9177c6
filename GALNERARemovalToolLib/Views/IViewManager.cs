using System;
using System.Threading.Tasks;
using GALNERARemovalToolLib.Models;

namespace GALNERARemovalToolLib.Views
{
    /// <summary>
    /// What the view models ask of the main window: the cancel popup and quitting.
    /// </summary>
    public interface IViewManager
    {
        IView GetCancelProcessPopupView(object model, PopupContent popupContent, Action<bool> action);
        Task QuitApp();
    }
}
