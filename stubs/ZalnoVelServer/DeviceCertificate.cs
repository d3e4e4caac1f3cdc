// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace ZalnoVelServer
{
    /// <summary>
    /// Issues a device its self-signed certificate, with its private key, as a PFX, and checks the
    /// signatures the device makes with that key.
    /// </summary>
    public static class DeviceCertificate
    {
        /// <summary>
        /// The password the client opens the PFX with (ZalnoVelBizService APIWorks/DeviceRegist.cs).
        /// </summary>
        public const string PfxPassword = "PFX_PASSWORD_PLACEHOLDER";

        private static readonly SecureRandom Random = new SecureRandom();

        /// <summary>
        /// A PFX whose subject the client reads by position (ZalnoVelCommon X509Cert.ParsePfx): app id,
        /// device type, then the serial number's second and first halves.
        /// </summary>
        public static byte[] Issue(string appId, string deviceType, string sn, out X509Certificate certificate)
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(Random, 1024));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();

            string half = sn.Substring(0, sn.Length / 2);
            var subject = new X509Name("O=" + appId + ",OU=" + deviceType + ",CN=" + sn.Substring(half.Length) + ",L=" + half);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, Random));
            generator.SetIssuerDN(subject);
            generator.SetSubjectDN(subject);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            generator.SetPublicKey(pair.Public);
            certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, Random));

            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("device", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate) });
            using (var ms = new MemoryStream())
            {
                store.Save(ms, PfxPassword.ToCharArray(), Random);
                return Pkcs12Utilities.ConvertToDefiniteLength(ms.ToArray());
            }
        }

        /// <summary>
        /// Whether the base64 signature is the device's over the data.
        /// </summary>
        public static bool Verify(X509Certificate certificate, byte[] data, string signature)
        {
            try
            {
                ISigner signer = SignerUtilities.GetSigner(certificate.SigAlgName);
                signer.Init(false, certificate.GetPublicKey());
                signer.BlockUpdate(data, 0, data.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
