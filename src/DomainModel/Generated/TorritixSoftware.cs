/*
 * Maps the agent catalog XML onto objects for XmlSerializer. The root holds one Bundle. The
 * Bundle's attributes give the catalog version and the base location, its Product describes the
 * agent itself with its version and one download entry per target OS, and its ConsumerProducts and
 * CommercialProducts lists describe further installers. The two product classes carry the same
 * members, declared twice, and the numbered Version and Category classes add nothing to their
 * bases, so a change of shape has to be made in each copy. Every value is a string; nothing is
 * parsed or validated here, and an absent attribute or element leaves its property null.
 */
using System;
using System.Xml.Serialization;

// XML classes of the agent catalog (SupportAssistAgentCatalog.xml), in the form xsd.exe gives;
// a class of the same shape as an earlier one derives from it.
namespace Torritix.Services.SupportAssist.DomainModel.Generated
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class TorritixSoftware
    {
        /// <summary>
        /// A catalog without a Bundle element leaves this null.
        /// </summary>
        public TorritixSoftwareBundle Bundle { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundle
    {
        /// <summary>
        /// The agent's own entry: the catalog tests read its Version as the latest agent version,
        /// not the versions of the consumer or commercial products.
        /// </summary>
        public TorritixSoftwareBundleProduct Product { get; set; }

        /// <summary>
        /// The item name lets both lists use the tag Product while mapping to different classes.
        /// </summary>
        [XmlArrayItem("Product", IsNullable = false)]
        public TorritixSoftwareBundleProduct2[] ConsumerProducts { get; set; }

        [XmlArrayItem("Product", IsNullable = false)]
        public TorritixSoftwareBundleProduct4[] CommercialProducts { get; set; }

        [XmlAttribute]
        public string CatalogVersion { get; set; }

        /// <summary>
        /// In the tests' catalog this ends in a slash and the TargetOS paths are relative, so
        /// BaseLocation followed by x64/Agent.exe forms the full download address.
        /// </summary>
        [XmlAttribute]
        public string BaseLocation { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProduct
    {
        public TorritixSoftwareBundleProductVersion Version { get; set; }

        /// <summary>
        /// In the tests' catalog the first entry is the x86 build and the second the x64 build, and
        /// the reader picks one by the bitness of the running OS.
        /// </summary>
        [XmlArrayItem("TargetOS", IsNullable = false)]
        public TorritixSoftwareBundleProductTargetOS[] TargetOSes { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProductVersion
    {
        [XmlAttribute]
        public string MajorVersion { get; set; }

        [XmlAttribute]
        public string MinorVersion { get; set; }

        [XmlAttribute]
        public string BuildNumber { get; set; }

        [XmlAttribute]
        public string Revision { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProductTargetOS
    {
        [XmlAttribute]
        public string DownloadPathURL { get; set; }

        [XmlAttribute]
        public string DownloadFilehash { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProduct2
    {
        public TorritixSoftwareBundleProductVersion1 Version { get; set; }

        /// <summary>
        /// This is a jagged array. Each Categories element under DependsOn becomes one inner array,
        /// and each Category inside it becomes one element of that array. Two groups holding two
        /// categories and one category give an outer length of 2 with inner lengths 2 and 1. A
        /// product with no DependsOn element leaves this null.
        /// </summary>
        [XmlArrayItem("Categories", IsNullable = false)]
        [XmlArrayItem("Category", IsNullable = false, NestingLevel = 1)]
        public TorritixSoftwareBundleProductCategoriesCategory[][] DependsOn { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string DownloadPathURL { get; set; }

        [XmlAttribute]
        public string DownloadFilehash { get; set; }

        [XmlAttribute]
        public string Command { get; set; }

        [XmlAttribute]
        public string InstallParams { get; set; }

        [XmlAttribute]
        public string InstallParams2 { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProductVersion1 : TorritixSoftwareBundleProductVersion
    {
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProductCategoriesCategory
    {
        [XmlElement("Include")]
        public string[] Include { get; set; }

        [XmlElement("Exclude")]
        public string[] Exclude { get; set; }

        /// <summary>
        /// In the tests' data, Class names a WMI class such as Win32_BIOS, Property one of its
        /// properties, and Where an optional condition such as Name = 'A'. Include and Exclude take
        /// one string per repeated element.
        /// </summary>
        [XmlAttribute]
        public string Property { get; set; }

        [XmlAttribute]
        public string Class { get; set; }

        [XmlAttribute]
        public string Where { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProduct4
    {
        public TorritixSoftwareBundleProductVersion2 Version { get; set; }

        [XmlArrayItem("Categories", IsNullable = false)]
        [XmlArrayItem("Category", IsNullable = false, NestingLevel = 1)]
        public TorritixSoftwareBundleProductCategoriesCategory1[][] DependsOn { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string DownloadPathURL { get; set; }

        [XmlAttribute]
        public string DownloadFilehash { get; set; }

        [XmlAttribute]
        public string Command { get; set; }

        [XmlAttribute]
        public string InstallParams { get; set; }

        [XmlAttribute]
        public string InstallParams2 { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProductVersion2 : TorritixSoftwareBundleProductVersion
    {
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class TorritixSoftwareBundleProductCategoriesCategory1 : TorritixSoftwareBundleProductCategoriesCategory
    {
    }
}
