/*
 * The statistics receiver stand-in, part of ZalnoVelServer, written for this project from what
 * ClientInfoUpload and ClientConnectRegister (ZalnoVelBizService) send: GET /data/receive?st_id=..&data=.., data
 * being the report's "key=value&..." text RSA-encrypted (PKCS#1 v1.5, one 128-byte block per 117
 * bytes) with the statistics key, as hex. It decrypts with keys/statistics-private.xml beside the
 * exe (stubs/keys) and keeps each report in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZalnoVelServer
{
    public partial class StoreServer
    {
        private readonly List<StatReport> statistics = new List<StatReport>();

        /// <summary>
        /// What the client's "StatUrl" setting takes.
        /// </summary>
        public string StatUrl
        {
            get { return Url + "data/receive"; }
        }

        /// <summary>
        /// The statistics reports received, oldest first.
        /// </summary>
        public IList<StatReport> Statistics
        {
            get { lock (sync) { return statistics.ToList(); } }
        }

        private byte[] ReceiveStatistics(NameValueCollection query)
        {
            string hex = query["data"];
            var plain = new MemoryStream();
            using (var rsa = new RSACryptoServiceProvider { PersistKeyInCsp = false })
            {
                rsa.FromXmlString(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(StoreServer).Assembly.Location), "keys", "statistics-private.xml")));
                int size = rsa.KeySize / 8;
                for (int offset = 0; offset < hex.Length; offset += size * 2)
                {
                    byte[] block = Enumerable.Range(0, size).Select(i => Convert.ToByte(hex.Substring(offset + i * 2, 2), 16)).ToArray();
                    byte[] part = rsa.Decrypt(block, false);
                    plain.Write(part, 0, part.Length);
                }
            }
            var report = new StatReport { StId = int.Parse(query["st_id"]), Fields = ParseForm(Encoding.UTF8.GetString(plain.ToArray())) };
            lock (sync)
            {
                statistics.Add(report);
            }
            return Encoding.UTF8.GetBytes("ok");
        }
    }

    /// <summary>
    /// One statistics report: its kind (st_id: 22 client info, 16 connection) and its fields.
    /// </summary>
    public class StatReport
    {
        public int StId;
        public Dictionary<string, string> Fields;
    }
}
