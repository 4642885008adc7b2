namespace Torritix.Services.SupportAssist.DomainModel
{
    /// <summary>
    /// A downloaded antivirus hash database: its folder, catalog version and kind.
    /// </summary>
    public class AntiVirusHashDb
    {
        public string Path { get; set; }

        public string Version { get; set; }

        public EHashEbType DbType { get; set; }
    }
}
