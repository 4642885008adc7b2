using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Checks the Authenticode signature of a PE file or a cabinet.
    /// </summary>
    public static class CertificateUtility
    {
        /// <summary>
        /// True when the file's Authenticode signature is sound, covers the file as it is, and
        /// was made by the given subject (null: the product's own signer).
        /// </summary>
        /// <exception cref="CryptographicException">the file carries no signature</exception>
        public static bool ValidateCertificateSignatureAndSubject(string filePath, string subject)
        {
            byte[] file = File.ReadAllBytes(filePath);
            int signatureStart;
            int signatureLength;
            // Pairs of start and end of the parts of the file that the signed digest covers.
            int[] signedRanges;
            if (file.Length > 60 && Encoding.ASCII.GetString(file, 0, 4) == "MSCF")
            {
                // A signed cabinet reserves 20 header bytes: the signature's offset at 44 and its
                // size at 48.
                if ((BitConverter.ToUInt16(file, 30) & 0x0004) == 0 || BitConverter.ToUInt16(file, 36) != 20)
                {
                    throw new CryptographicException("The cabinet carries no signature.");
                }

                signatureStart = BitConverter.ToInt32(file, 44);
                signatureLength = BitConverter.ToInt32(file, 48);
                signedRanges = new int[] { 0, 4, 8, 34, 56, signatureStart };
            }
            else if (file.Length > 64 && file[0] == 'M' && file[1] == 'Z')
            {
                int peHeader = BitConverter.ToInt32(file, 0x3C);
                int checksum = peHeader + 88;
                // The certificate table entry of the data directories, in PE32 or PE32+.
                int certificateEntry = peHeader + (BitConverter.ToUInt16(file, peHeader + 24) == 0x20B ? 168 : 152);
                int tableStart = BitConverter.ToInt32(file, certificateEntry);
                // The WIN_CERTIFICATE header (length, revision, type) precedes the PKCS #7 bytes.
                signatureStart = tableStart + 8;
                signatureLength = tableStart == 0 ? 0 : BitConverter.ToInt32(file, tableStart) - 8;
                signedRanges = new int[] { 0, checksum, checksum + 4, certificateEntry, certificateEntry + 8, tableStart };
            }
            else
            {
                throw new CryptographicException("The file is neither a PE file nor a cabinet.");
            }

            if (signatureLength <= 0)
            {
                throw new CryptographicException("The file carries no signature.");
            }

            SignedCms signedCms = new SignedCms();
            signedCms.Decode(file.Skip(signatureStart).Take(signatureLength).ToArray());
            signedCms.CheckSignature(true);

            // The signed SpcIndirectDataContent ends with the digest of the file as an OCTET STRING.
            byte[] indirectData = signedCms.ContentInfo.Content;
            int digestLength = indirectData[indirectData.Length - 34] == 0x04 && indirectData[indirectData.Length - 33] == 32 ? 32 : 20;
            byte[] signedDigest = indirectData.Skip(indirectData.Length - digestLength).ToArray();
            using (HashAlgorithm hash = digestLength == 32 ? (HashAlgorithm)SHA256.Create() : SHA1.Create())
            {
                for (int range = 0; range < signedRanges.Length; range += 2)
                {
                    hash.TransformBlock(file, signedRanges[range], signedRanges[range + 1] - signedRanges[range], null, 0);
                }

                hash.TransformFinalBlock(new byte[0], 0, 0);
                if (!hash.Hash.SequenceEqual(signedDigest))
                {
                    return false;
                }
            }

            string signer = signedCms.SignerInfos[0].Certificate.GetNameInfo(X509NameType.SimpleName, false);
            return signer == (subject ?? SupportAssistConstants.CertificateSubjectName);
        }
    }
}
