using System.Collections.Generic;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// An item made of sub-items that the run executes one by one.
    /// </summary>
    public interface IActionGroup
    {
        IEnumerable<ActionItem> GetSubItems();
    }
}
