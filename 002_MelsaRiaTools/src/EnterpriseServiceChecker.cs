/*
 * Reports whether either of two named Windows services is installed on the local machine by
 * listing all services and matching the service name; the second name is checked only when the
 * first is absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace MelsaRia.Tools
{
    public class EnterpriseServiceChecker
    {
        public const string ImageClearingServiceName = "X9SQL Service";
        public const string ImageServiceName = "MelsaRia Image Service";

        public static bool IsEnterpriseServiceInstalled()
        {
            bool isInstalled = IsServiceNameInstalled(ImageClearingServiceName);

            if (!isInstalled)
            {
                isInstalled = IsServiceNameInstalled(ImageServiceName);
            }

            return isInstalled;
        }

        public static bool IsServiceNameInstalled(string serviceName)
        {
            bool isInstalled = false;

            List<ServiceController> allServices = ServiceController.GetServices().ToList();

            // The match is an exact, case-sensitive string comparison on ServiceName, not on the
            // display name.
            if (allServices.Any(s => s.ServiceName == serviceName))
            {
                isInstalled = true;
            }

            return isInstalled;
        }
    }
}
