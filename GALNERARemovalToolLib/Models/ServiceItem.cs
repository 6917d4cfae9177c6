/*
 * Stops a Windows service by its name and, when the action is Remove, also deletes it through
 * sc.exe. The loader keeps the item only if a service of that name exists, matched without regard
 * to case.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Xml.Serialization;
using GALNERARemovalToolLib.Utils;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A Windows service to stop, or to stop and delete; the XML text is its service name.
    /// </summary>
    public class ServiceItem : ActionItem
    {
        [XmlText]
        public string Name { get; set; }

        public override string ToString() => Name ?? "";

        public override string Identifier => "ServiceName";

        public override void Execute()
        {
            // Any failure to open, query or stop the service is rethrown as RemoveServiceException
            // with the cause as its inner exception. This includes the 30-second wait running out.
            try
            {
                using var service = new ServiceController(Name);
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception e)
            {
                throw new RemoveServiceException(Name, $"Failed to stop service {Name}: {e.Message}", e);
            }

            // Deletion happens only after the service has stopped. RunCMD gives -1 when sc.exe
            // cannot start, so that also counts as a failure.
            if (Action == ActionType.Remove && ProcessUtils.RunCMD("sc.exe", $"delete \"{Name}\"") != 0)
                throw new RemoveServiceException(Name, $"Failed to delete service {Name}");
        }

        public override bool IsValid()
        {
            return ServiceController.GetServices()
                .Any(service => string.Equals(service.ServiceName, Name, StringComparison.OrdinalIgnoreCase));
        }

        public override string ReportMessage()
        {
            return Action == ActionType.Stop ? $"Stopping service {Name}" : $"Removing service {Name}";
        }
    }
}
