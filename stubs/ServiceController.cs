// Stand-in for the Windows Service Control Manager, compiled in place of System.ServiceProcess
// where there is none. A service is a file in the folder named by the environment variable
// SERVICES: the file's name is the service's name, its text the status ("Running" or "Stopped").
using System;
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        private readonly string path;

        private ServiceController(string path)
        {
            this.path = path;
        }

        public string ServiceName
        {
            get { return Path.GetFileName(path); }
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(path).Trim()); }
        }

        public static ServiceController[] GetServices()
        {
            return Directory.GetFiles(Environment.GetEnvironmentVariable("SERVICES")).Select(f => new ServiceController(f)).ToArray();
        }

        public void Stop()
        {
            File.WriteAllText(path, "Stopped");
        }
    }
}
