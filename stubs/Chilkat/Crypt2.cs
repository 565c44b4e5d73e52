/*
 * Stand-in for Chilkat's Global and Crypt2 (namespace Chilkat), which no package registry here
 * serves; it holds only the two members XmlToHtmlParser calls. Global grants no licence: its
 * unlock always refuses. Crypt2.VerifyP7M does the real work with BouncyCastle.
 */
using System.IO;
using System.Linq;
using Org.BouncyCastle.Cms;

namespace Chilkat
{
    public class Global
    {
        public bool UnlockBundle(string unlockCode)
        {
            return false;
        }
    }

    public class Crypt2
    {
        /// <summary>
        /// Reads pathP7M as CMS signed-data with its content inside, verifies each signer against
        /// its own certificate from the file and writes the signed content to pathXML. False when
        /// the file is not signed-data or a signature does not match.
        /// </summary>
        public bool VerifyP7M(string pathP7M, string pathXML)
        {
            try
            {
                var cms = new CmsSignedData(File.ReadAllBytes(pathP7M));
                if (cms.SignedContent == null) return false;
                var certificates = cms.GetCertificates();
                foreach (var signer in cms.GetSignerInfos().GetSigners())
                {
                    var certificate = certificates.EnumerateMatches(signer.SignerID).FirstOrDefault();
                    if (certificate == null || !signer.Verify(certificate)) return false;
                }
                using (var output = File.Create(pathXML))
                {
                    cms.SignedContent.Write(output);
                }
                return true;
            }
            catch (CmsException)
            {
                return false;
            }
        }
    }
}
