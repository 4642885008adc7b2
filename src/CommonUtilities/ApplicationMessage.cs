/*
 * Fixed result texts of catalog cab generation; CabUtility.Compress returns
 * CatalogCabFileGenerated filled with the cabinet path.
 */
namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Messages that catalog cab generation hands back.
    /// </summary>
    public static class ApplicationMessage
    {
        public const string CatalogFileRequired = "Catalog file is required.";
        public const string CatalogFileInvalid = "Catalog file does not exist or is invalid.";
        /// <summary>
        /// Texts with {0} need string.Format with one argument before use.
        /// </summary>
        public const string CatalogCabFileExists = "Catalog cab file {0} already exists.";
        public const string CatalogDirectoryError = "Directory of the catalog file could not be found.";
        public const string CatalogCabFileException = "Catalog cab file generation failed: {0}";
        public const string CatalogCabFileGenerated = "Catalog cab file {0} generated successfully.";
    }
}
