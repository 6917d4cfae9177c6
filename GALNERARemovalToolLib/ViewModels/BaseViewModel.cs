/*
 * Base class for the screen view models: it adds a settable view manager to BaseModel, plus an
 * empty Update hook that subclasses may override.
 */
using System.Runtime.CompilerServices;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.Views;

namespace GALNERARemovalToolLib.ViewModels
{
    public class BaseViewModel : BaseModel
    {
        #region Properties

        public IViewManager ViewManager { get; set; }

        #endregion

        #region Virtual Methods

        public virtual void Update()
        {
        }

        #endregion
    }
}
