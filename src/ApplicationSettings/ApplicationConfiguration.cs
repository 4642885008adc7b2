namespace Torritix.Services.SupportAssist.ApplicationSettings
{
    /// <summary>
    /// Application-wide settings that the host sets.
    /// </summary>
    public static class ApplicationConfiguration
    {
        private static readonly AppSettings appSettings = new AppSettings();

        public static AppSettings AppSettings
        {
            get { return appSettings; }
        }
    }

    /// <summary>
    /// Kind of installation: commercial, Promanage, or (neither set) consumer.
    /// </summary>
    public class AppSettings
    {
        public bool IsCommercial { get; set; }

        public bool IsPromanage { get; set; }
    }
}
