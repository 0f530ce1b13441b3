using System;
using System.ServiceProcess;

namespace PriraRo
{
    /// <summary>
    /// ServiceControllerStatus, plus NotFound for a service that can't be found or queried.
    /// </summary>
    public enum ServiceState
    {
        NotFound = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public static class ServiceManager
    {
        public static bool ServiceIsInstalled(string serviceName)
        {
            return GetServiceStatus(serviceName) != ServiceState.NotFound;
        }

        /// <summary>
        /// A service that can't be found or queried is NotFound. Mono's ServiceController throws
        /// NotImplementedException, so there every service is NotFound.
        /// </summary>
        public static ServiceState GetServiceStatus(string serviceName)
        {
            try
            {
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    return (ServiceState)controller.Status;
                }
            }
            catch (Exception)
            {
                return ServiceState.NotFound;
            }
        }

        public static void StartService(string serviceName)
        {
            using (ServiceController controller = new ServiceController(serviceName))
            {
                controller.Start();
            }
        }
    }
}
