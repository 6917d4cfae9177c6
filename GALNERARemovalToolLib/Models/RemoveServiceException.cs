/*
 * Carries the name of a service that failed to be removed. The controller stores that name and
 * sets its service-failure flag.
 */
using System;

namespace GALNERARemovalToolLib.Models
{
    public class RemoveServiceException : Exception
    {
        private string _serviceName = string.Empty;

        public RemoveServiceException(string serviceName, string message)
            : base(message)
        {
            _serviceName = serviceName;
        }

        public RemoveServiceException(string serviceName, string message, Exception inner)
            : base(message, inner)
        {
            _serviceName = serviceName;
        }

        public string ServiceName() { return _serviceName; }
    }
}
