using Maintenance.Diagnostics;
using Microsoft.Win32;
using Xunit;

namespace Maintenance.Tests
{
    public class RegisterySettingsTests
    {
        public RegisterySettingsTests()
        {
            TestRegistry.Use();
        }

        [Fact]
        public void SettingsAreKeptAsValuesOfTheColorManagerKey()
        {
            RegisterySettings.Instance.DataStoreName = "Body shop";
            RegisterySettings.Instance.UseProxyServer = true;
            RegisterySettings.Instance.ProxyServerPort = 8080;
            RegisterySettings.Instance.AccountNumber = "4711";
            RegisterySettings.Instance.AccountNumber = null;

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\JaltaVan\Color Manager"))
            {
                Assert.Equal("Body shop", key.GetValue("DataStoreName"));
                Assert.Equal(1, key.GetValue("UseProxyServer"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("ProxyServerPort"));
                Assert.Null(key.GetValue("AccountNumber"));
            }

            Assert.Equal("Body shop", RegisterySettings.Instance.DataStoreName);
            Assert.True(RegisterySettings.Instance.UseProxyServer);
            Assert.Equal(8080, RegisterySettings.Instance.ProxyServerPort);
            Assert.False(RegisterySettings.Instance.Configured);
        }
    }
}
