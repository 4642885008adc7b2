namespace Torritix.Services.SupportAssist.DomainModel
{
    /// <summary>
    /// Kind of agent installation; SRC_2_0 takes the commercial products of the catalog, the
    /// others the consumer products.
    /// </summary>
    public enum EProjectType
    {
        Consumer,
        Commercial,
        SRC_1_0,
        SRC_2_0
    }
}
