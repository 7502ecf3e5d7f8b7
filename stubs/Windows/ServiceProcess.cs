// Stand-in for the Windows service control manager (System.ServiceProcess), which Mono does not implement:
// a service is a key under HKLM\SYSTEM\CurrentControlSet\Services; its state is kept in that key's Status value,
// so that other programs see it.
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                using (RegistryKey key = OpenServiceKey(false))
                {
                    return (ServiceControllerStatus)Convert.ToInt32(key.GetValue("Status", ServiceControllerStatus.Stopped));
                }
            }
        }

        public void Start()
        {
            using (RegistryKey key = OpenServiceKey(true))
            {
                key.SetValue("Status", (int)ServiceControllerStatus.Running);
            }
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException(string.Format("Service {0} did not reach {1}.", serviceName, desiredStatus));
                }
                Thread.Sleep(250);
            }
        }

        public void Dispose()
        {
        }

        private RegistryKey OpenServiceKey(bool writable)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, writable);
            if (key == null)
            {
                throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", serviceName));
            }
            return key;
        }
    }
}
