/*
 * Checks CertificateUtility.ValidateCertificateSignatureAndSubject on a cabinet and on a portable
 * executable. It must return true only when the signature is intact and the signer matches the
 * expected subject, false for a changed file or another subject, and it must throw for a file with
 * no signature.
 */
using System.IO;
using System.Security.Cryptography;
using Torritix.Services.SupportAssist.CommonUtilities;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    public class CertificateUtilityTests
    {
        private readonly string folder = TestFolder.New();

        private string Cabinet()
        {
            string source = Path.Combine(folder, "SupportAssistAgentCatalog.xml");
            File.WriteAllText(source, "<TorritixSoftware />");
            string cab = Path.Combine(folder, "catalog.cab");
            CabUtility.Compress(new[] { source }, cab);
            return cab;
        }

        private string PortableExecutable()
        {
            string file = Path.Combine(folder, "Agent.exe");
            // The assembly holding CabUtility is copied to serve as a real portable executable to
            // sign.
            File.Copy(typeof(CabUtility).Assembly.Location, file);
            return file;
        }

        [Fact]
        public void SignedCabinetAndPortableExecutablePassUntilOneByteChanges()
        {
            foreach (string file in new[] { Cabinet(), PortableExecutable() })
            {
                Signer.Sign(file);
                // A null subject means the default test signer, so the same file passes with null
                // and fails with Other Signer.
                Assert.True(CertificateUtility.ValidateCertificateSignatureAndSubject(file, null));
                Assert.False(CertificateUtility.ValidateCertificateSignatureAndSubject(file, "Other Signer"));

                // Changing the byte at offset 100 after signing breaks the signature, so
                // validation returns false instead of throwing.
                Signer.FlipByte(file, 100);
                Assert.False(CertificateUtility.ValidateCertificateSignatureAndSubject(file, null));
            }
        }

        [Fact]
        public void FileSignedByAnotherSubjectFails()
        {
            string file = PortableExecutable();
            Signer.Sign(file, Signer.OtherSigner);

            Assert.False(CertificateUtility.ValidateCertificateSignatureAndSubject(file, null));
            Assert.True(CertificateUtility.ValidateCertificateSignatureAndSubject(file, "Other Signer"));
        }

        [Fact]
        public void UnsignedFilesThrow()
        {
            // With no signature at all the call throws CryptographicException, unlike the false
            // returned for a bad signature.
            Assert.Throws<CryptographicException>(() => CertificateUtility.ValidateCertificateSignatureAndSubject(Cabinet(), null));
            Assert.Throws<CryptographicException>(() => CertificateUtility.ValidateCertificateSignatureAndSubject(PortableExecutable(), null));
        }
    }
}
