namespace Torritix.Services.SupportAssist.DomainModel
{
    /// <summary>
    /// Kind of antivirus hash database.
    /// </summary>
    public enum EHashEbType
    {
        BaseHashDb,
        UpdateHashDb
    }
}
