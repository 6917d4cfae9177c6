/*
 * Defines a BaseModel subclass whose Update method does nothing.
 */
using LoggerManager.Commons;

namespace GALNERARemovalToolLib.Models
{
    public class BaseControlModel : BaseModel
    {
        public void Update()
        {
        }
    }
}
