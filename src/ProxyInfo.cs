/*
 * Proxy settings loaded from and saved to the user settings file, whose name comes from the
 * IIxmelorTransmiss resolved from the injected container. The constructor reads the file
 * immediately, and LoadProxy reads it again into the same instance. Reading opens the
 * configuration with the flag false. SaveProxy sets values on that instance and then requests it
 * again with true to write it out. The password is stored as Base64 of the UTF-8 bytes of the
 * framework's encrypted text, and the property holds it decrypted.
 */
using System;
using System.Text;

// DI
using Unity;
using System.Reflection;
// General
using Zensaro.Common.Data.Configurations;
using Zensaro.AnalysisApplication.Infrastructure;
using Zensaro.Core.Common;
using Zensaro.WorkflowFramework;

namespace Zensaro.AnalysisApplication.SystemConfigurationInfo
{
    /// <summary>
    /// Holds the proxy settings read from the user settings file named by
    /// IIxmelorTransmiss.AWUserSettingFullName. The password is kept decrypted in memory and
    /// written encrypted.
    /// </summary>
    public class ProxyInfo : IProxyInfo, ICloneable, IComparable<IProxyInfo>
    {
        // DI
        private IUnityContainer container;

        // Logger
        private ILogger m_Logger;

        /// <summary>
        /// The container must already provide IIxmelorTransmiss, because ReadConfigurationFile
        /// resolves it during construction. A read that fails is logged, leaving ProxyEnable false
        /// and the strings null.
        /// </summary>
        public ProxyInfo(IUnityContainer container)
        {
            this.container = container;
            m_Logger = WorkflowFramework.DIContainer.Resolve<ILogger>(
                Utilities.IxmelorResource.TextLoggerKey);

            ReadConfigurationFile();
        }

        #region IProxyInfo members

        public bool ProxyEnable
        {
            set; get;
        }
        public string ProxyAddress
        {
            set; get;
        }
        public string ProxyPort
        {
            set; get;
        }
        public string ProxyUser
        {
            set; get;
        }
        public string ProxyPassword
        {
            set; get;
        }

        /// <summary>
        /// Returns this same object, not a copy, after refreshing it from the file. A missing or
        /// empty stored password leaves ProxyPassword at its previous value.
        /// </summary>
        public IProxyInfo LoadProxy()
        {
            ReadConfigurationFile();
            return this;
        }

        private void ReadConfigurationFile()
        {
            IIxmelorTransmiss transmiss = container.Resolve<IIxmelorTransmiss>();
            string userSettingsFile = transmiss.AWUserSettingFullName;

            try
            {
                IConfigurationAccess access =
                    ConfigurationAccess.GetConfigurationInstance(
                    userSettingsFile, false);//false because we don't need to write configuration file.

                // Only a stored value equal to "true", in any letter case, enables the proxy;
                // "yes" or "1" read as false.
                ProxyEnable = access.GetValue(
                    Utilities.IxmelorResource.ConfigProxyEnable).ToLower().Equals(
                    "true");
                ProxyAddress = access.GetValue(
                    Utilities.IxmelorResource.ConfigProxyAddress);
                ProxyPort = access.GetValue(
                    Utilities.IxmelorResource.ConfigProxyPort);
                ProxyUser = access.GetValue(
                    Utilities.IxmelorResource.ConfigProxyUser);
                // Decoding reverses SaveProxy: Base64 to bytes, bytes to UTF-8 text, then Decrypt.
                // Text that is not valid Base64 throws FormatException, which is logged below. The
                // properties assigned above keep their new values.
                string proxyTemp = access.GetValue(
                    Utilities.IxmelorResource.ConfigProxyPassword);
                if (!String.IsNullOrEmpty(proxyTemp))
                {
                    ProxyPassword = Zensaro.WorkflowFramework.Encryption.Decrypt(Encoding.UTF8.GetString(Convert.FromBase64String(proxyTemp)));
                }
            }
            catch (Exception ex)
            {
                String message = String.Format(
                 Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.ToString(),
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(message, Category.Exception, Severity.Critical);
            }
        }

        /// <summary>
        /// Returns true only when the write call yields an instance. Any exception along the way is
        /// logged and gives false.
        /// </summary>
        public bool SaveProxy()
        {
            IIxmelorTransmiss transmiss = container.Resolve<IIxmelorTransmiss>();
            string userSettingsFile = transmiss.AWUserSettingFullName;
            IConfigurationAccess access;
            string strConvert, strExceptionMesg;
            try
            {
                access = ConfigurationAccess.GetConfigurationInstance(
                   userSettingsFile, false);//false because we don't need to write configuration file.
 
                access.SetValue<string>(Utilities.IxmelorResource.ConfigProxyEnable, ProxyEnable ? "true" : "false");
                access.SetValue<string>(Utilities.IxmelorResource.ConfigProxyAddress, ProxyAddress);
                access.SetValue<string>(Utilities.IxmelorResource.ConfigProxyPort, ProxyPort);
                access.SetValue<string>(Utilities.IxmelorResource.ConfigProxyUser, ProxyUser);
                // A null password becomes "" so that Encrypt always receives a string; the
                // property itself stays "" afterwards.
                if (string.IsNullOrEmpty(ProxyPassword))
                {
                    ProxyPassword = "";
                }
                strConvert = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(WorkflowFramework.Encryption.Encrypt(ProxyPassword)));
                access.SetValue<string>(Utilities.IxmelorResource.ConfigProxyPassword, strConvert);

                //write configuration file.
                return (null != ConfigurationAccess.GetConfigurationInstance(
    userSettingsFile, true));
            }
            catch (Exception ex)
            {
                strExceptionMesg = String.Format(
                 Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.ToString(),
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(strExceptionMesg, Category.Exception, Severity.Critical);
            }
            return false;
        }

        #region ICloneable Members

        /// <summary>
        /// The new instance's constructor reads the file first. The initializer then overwrites
        /// every property, so the clone carries this object's in-memory values, not the stored
        /// ones.
        /// </summary>
        public object Clone()
        {
            ProxyInfo proxyInfo = new ProxyInfo(container)
            {
                ProxyEnable = this.ProxyEnable,
                ProxyAddress = this.ProxyAddress,
                ProxyPort = this.ProxyPort,
                ProxyUser = this.ProxyUser,
                ProxyPassword = this.ProxyPassword
            };

            return proxyInfo;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by enable flag, then address, port, user and password, and returns the first
        /// non-zero result. String.CompareTo is culture-sensitive and case-aware. Neither argument
        /// nor any of this object's string properties may be null, or the call throws.
        /// </summary>
        public int CompareTo(IProxyInfo other)
        {
            //note CompareTo != 0 not - CompareTo
            if (this.ProxyEnable.CompareTo(other.ProxyEnable) != 0)
                return this.ProxyEnable.CompareTo(other.ProxyEnable);

            if (this.ProxyAddress.CompareTo(other.ProxyAddress) != 0)
                return this.ProxyAddress.CompareTo(other.ProxyAddress);

            if (this.ProxyPort.CompareTo(other.ProxyPort) != 0)
                return this.ProxyPort.CompareTo(other.ProxyPort);

            if (this.ProxyUser.CompareTo(other.ProxyUser) != 0)
                return this.ProxyUser.CompareTo(other.ProxyUser);

            if (this.ProxyPassword.CompareTo(other.ProxyPassword) != 0)
                return this.ProxyPassword.CompareTo(other.ProxyPassword);

            return 0;//the same
        }

        #endregion

        #endregion
    }
}
