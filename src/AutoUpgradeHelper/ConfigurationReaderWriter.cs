using Torritix.Services.SupportAssist.CommonUtilities;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Torritix.Services.SupportAssist.Logger;
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    /// <summary>
    /// Configuration reader and writer class
    /// </summary>
    public class ConfigurationReaderWriter : IConfigurationReaderWriter
    {
        /// <summary>
        /// Holds the path of the last file touched by any method, so it is overwritten on every
        /// call and is not meant to be read between calls.
        /// </summary>
        private string configurationFilePath;
        /// <summary>
        /// Each attempt waits up to 3 seconds, so a call can block for about 9 seconds before
        /// giving up.
        /// </summary>
        private const int ConfigurationLockRetryCount = 3;
        /// <summary>
        /// Read, Write, ReadOOPConfiguration and ReadFeatureSettings all share this one named
        /// mutex, so they serialize against each other, even across processes, though they touch
        /// different files.
        /// </summary>
        private const string ConfigurationLockKey = "Torritix_SupportAssistAgent_ConfigurationLock";
        private static readonly ILogger logger = LogManager.GetLogger(typeof(IConfigurationReaderWriter), String.Empty);

        /// <summary>
        /// A sync method that reads the configuration file for the SupportAssistAgentConfiguration
        /// </summary>
        /// <param name="configFilePath">File path location of the configuration file</param>
        /// <returns>returns SupportAssistAgentConfiguration</returns>
        public SupportAssistAgentConfiguration Read(string configFilePath)
        {
            try
            {
                // Null or empty input returns null, while a read or deserialization failure
                // further down returns an empty configuration instead, so callers see two
                // different results.
                if (string.IsNullOrEmpty(configFilePath))
                {
                    return null;
                }
                //To avoid exception while initilizing scheduler observer, if by any chance SupportAssist folder is deleted.
                DirectoryUtility.CreateDirectory(configFilePath);

                configurationFilePath = Path.Combine(configFilePath, Constants.SupportAssistAgentConfigurationFileName);

                // A missing file returns null without taking the lock; the directory may have just
                // been created above.
                if (!(File.Exists(configurationFilePath)))
                {
                    return null;
                }
                using (var configurationFileMutex = new Mutex(false, ConfigurationLockKey))
                {
                    bool waitStatus = false;

                    try
                    {
                        // The loop body returns on the first successful wait, so the later passes
                        // only run while the wait keeps timing out.
                        for (int retryCount = 0; retryCount < ConfigurationLockRetryCount; retryCount++)
                        {
                            waitStatus = WaitForLock(configurationFileMutex);

                            if (waitStatus)
                            {
                                // The file is read only while the mutex is held, so a writer in
                                // another process cannot replace it mid-read.
                                using (StreamReader reader = new StreamReader(File.OpenRead(configurationFilePath)))
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(SupportAssistAgentConfiguration));
                                    return (SupportAssistAgentConfiguration)serializer.Deserialize(reader);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // ReleaseMutex throws unless this thread owns the mutex, so it is only
                        // called after a successful wait.
                        if (waitStatus)
                        {
                            configurationFileMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(ApplicationConstants.SupportAssistConfigurationFileReadErrorText, exception);
            }
            // Reached when all three waits time out or when reading fails; the caller gets
            // defaults rather than null.
            return new SupportAssistAgentConfiguration();
        }

        /// <summary>
        /// A sync method that writes the agent configuration into the configuration file
        /// </summary>
        /// <param name="configuration">SupportAssistAgentConfiguration object that is to be written into the file</param>
        /// <param name="directoryPath">path location for the configuration file</param>
        public void Write(SupportAssistAgentConfiguration configuration, string directoryPath)
        {
            try
            {
                DirectoryUtility.CreateDirectory(directoryPath);

                configurationFilePath = Path.Combine(directoryPath, Constants.SupportAssistAgentConfigurationFileName);

                // A Mutex is created per call and disposed afterwards; the named kernel object is
                // shared, the handle is not.
                using (var configurationFileMutex = new Mutex(false, ConfigurationLockKey))
                {
                    bool waitStatus = false;

                    try
                    {
                        for (int retryCount = 0; retryCount < ConfigurationLockRetryCount; retryCount++)
                        {
                            waitStatus = WaitForLock(configurationFileMutex);

                            if (waitStatus)
                            {
                                XmlSerializer oXmlSerializer = new XmlSerializer(typeof(SupportAssistAgentConfiguration));
                                // StreamWriter truncates the existing file; if Serialize throws
                                // partway, the file is left partly written.
                                using (TextWriter oTextWriter = new StreamWriter(configurationFilePath))
                                {
                                    oXmlSerializer.Serialize(oTextWriter, configuration);
                                }
                                // Returns after one successful write; if every wait times out, the
                                // configuration is silently not written and no error is logged.
                                return;
                            }
                        }

                    }
                    finally
                    {
                        if (waitStatus)
                        {
                            configurationFileMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // All failures, including a null or empty directoryPath reaching DirectoryUtility,
                // are logged and swallowed; the caller cannot tell the write failed.
                logger.Error(ApplicationConstants.SupportAssistAgentSettingsFileWriteErrorText, exception);
            }
        }

        /// <summary>
        /// A sync method that reads the configuration file for the oopconfiguration
        /// </summary>
        /// <param name="configFilePath">File path location of the configuration file</param>
        /// <returns>returns SupportAssistOutofPlanConfiguration</returns>
        public SupportAssistOutofPlanConfiguration ReadOOPConfiguration(string configFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(configFilePath))
                {
                    return null;
                }
                //To avoid exception while initilizing scheduler observer, if by any chance SupportAssist folder is deleted.
                DirectoryUtility.CreateDirectory(configFilePath);

                configurationFilePath = Path.Combine(configFilePath, Constants.SupportAssistOOPConfigurationFileName);

                if (!(File.Exists(configurationFilePath)))
                {
                    return null;
                }
                using (var configurationFileMutex = new Mutex(false, ConfigurationLockKey))
                {
                    bool waitStatus = false;

                    try
                    {
                        for (int retryCount = 0; retryCount < ConfigurationLockRetryCount; retryCount++)
                        {
                            waitStatus = WaitForLock(configurationFileMutex);

                            if (waitStatus)
                            {
                                using (StreamReader reader = new StreamReader(File.OpenRead(configurationFilePath)))
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(SupportAssistOutofPlanConfiguration));
                                    return (SupportAssistOutofPlanConfiguration)serializer.Deserialize(reader);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (waitStatus)
                        {
                            configurationFileMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(ApplicationConstants.SupportAssistOOPConfigurationFileReadErrorText, exception);
            }
            // Unlike Read, every failure or timeout here yields null, so callers must null-check.
            return null;
        }

        /// <summary>
        /// A sync method that reads the configuration file for the SupportAssistFeatureSettings
        /// </summary>
        /// <param name="configFilePath">File path location of the configuration file</param>
        /// <returns>returns SupportAssistFeatureSettings</returns>
        public SupportAssistFeatureSettings ReadFeatureSettings(string configFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(configFilePath))
                {
                    return null;
                }
                //To avoid exception while initilizing scheduler observer, if by any chance SupportAssist folder is deleted.
                DirectoryUtility.CreateDirectory(configFilePath);

                configurationFilePath = Path.Combine(configFilePath, Constants.SupportAssistFeatureConfigurationFileName);

                if (!(File.Exists(configurationFilePath)))
                {
                    return null;
                }
                using (var configurationFileMutex = new Mutex(false, ConfigurationLockKey))
                {
                    bool waitStatus = false;

                    try
                    {
                        for (int retryCount = 0; retryCount < ConfigurationLockRetryCount; retryCount++)
                        {
                            waitStatus = WaitForLock(configurationFileMutex);

                            if (waitStatus)
                            {
                                using (StreamReader reader = new StreamReader(File.OpenRead(configurationFilePath)))
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(SupportAssistFeatureSettings));
                                    return (SupportAssistFeatureSettings)serializer.Deserialize(reader);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (waitStatus)
                        {
                            configurationFileMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(ApplicationConstants.SupportAssistFeatureSettingsConfigurationFileReadErrorText, exception);
            }
            // Also reached when all three waits time out.
            return null;
        }

        /// <summary>
        /// Waits up to 3 seconds for the configuration lock. A lock whose owner ended without
        /// releasing it passes to this thread, so it counts as taken and is released by the caller.
        /// </summary>
        private static bool WaitForLock(Mutex configurationFileMutex)
        {
            try
            {
                return configurationFileMutex.WaitOne(TimeSpan.FromSeconds(3));
            }
            catch (AbandonedMutexException exception)
            {
                logger.Info(ApplicationConstants.AbandonedMutexExceptionWarningText, exception);
                return true;
            }
        }
    }
}
