/*
 * XML serialization classes of the hash database catalog. A root HashDB holds catalog version and
 * base location attributes and two product lists, base and update. The two product types carry the
 * same members but are separate types, so each list deserializes into its own class. All values
 * are kept as strings.
 */
using System;
using System.Xml.Serialization;

// XML classes of the hash database catalog, in the form xsd.exe gives; the DependsOn categories
// have the shape of the agent catalog's.
namespace Torritix.Services.SupportAssist.DomainModel.Generated
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class HashDB
    {
        /// <summary>
        /// XmlArrayItem on an array property gives a wrapper element named after the property,
        /// BaseHashDBProduct, which holds the Product elements.
        /// </summary>
        [XmlArrayItem("Product", IsNullable = false)]
        public HashDBProduct[] BaseHashDBProduct { get; set; }

        /// <summary>
        /// This is the same layout under UpdateHashDBProduct, read into HashDBProduct2.
        /// </summary>
        [XmlArrayItem("Product", IsNullable = false)]
        public HashDBProduct2[] UpdateHashDBProduct { get; set; }

        /// <summary>
        /// These are attributes of the root element; with no name given, each attribute takes the
        /// property's name.
        /// </summary>
        [XmlAttribute]
        public string CatalogVersion { get; set; }

        [XmlAttribute]
        public string BaseLocation { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class HashDBProduct
    {
        /// <summary>
        /// DependsOn holds Categories elements, each holding Category elements; NestingLevel 1
        /// applies the second attribute to the inner arrays.
        /// </summary>
        [XmlArrayItem("Categories", IsNullable = false)]
        [XmlArrayItem("Category", IsNullable = false, NestingLevel = 1)]
        public HashDBProductCategoriesCategory[][] DependsOn { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string DownloadPathURL { get; set; }

        [XmlAttribute]
        public string DownloadFilehash { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class HashDBProductCategoriesCategory : TorritixSoftwareBundleProductCategoriesCategory
    {
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class HashDBProduct2
    {
        /// <summary>
        /// This has the same nested layout as the base products, with the second category type.
        /// </summary>
        [XmlArrayItem("Categories", IsNullable = false)]
        [XmlArrayItem("Category", IsNullable = false, NestingLevel = 1)]
        public HashDBProductCategoriesCategory1[][] DependsOn { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string DownloadPathURL { get; set; }

        [XmlAttribute]
        public string DownloadFilehash { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class HashDBProductCategoriesCategory1 : TorritixSoftwareBundleProductCategoriesCategory
    {
    }
}
