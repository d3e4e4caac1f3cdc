/*
 * The passport (account sign-in) stand-in, part of ZalnoVelServer, written for this project from
 * the requests the passport SDK (ralsavowoawinrt) sends to its base address, here Url + "woa":
 * config/obtain.shtm hands the client a GUID; passport/login.shtm signs an account of the
 * catalogue's "accounts" in with its password (RequestCode 201). An account marked with a second
 * step is then asked for it (Result "fail", ResultCode 3000, AuthenState 1 random code, 2
 * challenge, 3 e-card positions) and answers with RequestCode 202 (EKeyPwd) or 203 (ECardPwd);
 * a wrong answer ends the attempt. A signed-in account gets a session, which the store's
 * device.bind takes as its authtoken. Replies are JSON; ResultMsg holds "key=value" pairs
 * joined by "^$^". Account and passwords arrive DES-encrypted with the SDK's dynamic key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZalnoVelServer
{
    public partial class StoreServer
    {
        /// <summary>
        /// The SDK's dynamic key (PtDynamicKey), which encrypts the account and the passwords.
        /// </summary>
        private const string PassportDesKey = "ABCDEFGH";

        private readonly Dictionary<string, PendingStep> pendingSteps = new Dictionary<string, PendingStep>();
        private readonly Dictionary<string, long> sessions = new Dictionary<string, long>();
        private readonly Random pick = new Random();

        /// <summary>
        /// What the client's "PassportUrl" setting takes.
        /// </summary>
        public string PassportUrl
        {
            get { return Url + "woa"; }
        }

        /// <summary>
        /// Opens a passport account, as the passport's registration page would; returns its id.
        /// </summary>
        public long Register(string account, string password)
        {
            lock (sync)
            {
                var entry = new CatalogueAccount { Account = account, Password = password, Id = Catalogue.Accounts.Select(a => a.Id).DefaultIfEmpty(300000).Max() + 1 };
                Catalogue.Accounts.Add(entry);
                return entry.Id;
            }
        }

        /// <summary>
        /// What an account's e-key shows for a challenge: six digits of HMAC-SHA1(key, challenge).
        /// </summary>
        public static string EKeyAnswer(string key, string challenge)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                byte[] h = hmac.ComputeHash(Encoding.UTF8.GetBytes(challenge));
                return (((h[0] & 0x7f) << 24 | h[1] << 16 | h[2] << 8 | h[3]) % 1000000).ToString("D6");
            }
        }

        /// <summary>
        /// A passport request's reply, or null for a path it does not serve.
        /// </summary>
        private object Passport(string path, NameValueCollection query)
        {
            if (path == "/woa/config/obtain.shtm")
            {
                return new { Result = "succ", Guid = NewId() };
            }
            if (path != "/woa/passport/login.shtm")
            {
                return null;
            }
            string name = PassportDecrypt(query["Account"]);
            CatalogueAccount account = Catalogue.Accounts.FirstOrDefault(a => a.Account == name);
            switch (query["RequestCode"])
            {
                case "201":
                    if (account == null || PassportDecrypt(query["Pwd"]) != account.Password)
                    {
                        return PassportFail("1001", "帐号或密码错误");
                    }
                    return account.SecondStep == null ? SignedIn(account) : AskSecondStep(account);
                case "202":
                    return VerifySecondStep(account, PassportDecrypt(query["EKeyPwd"]), false);
                case "203":
                    return VerifySecondStep(account, PassportDecrypt(query["ECardPwd"]), true);
            }
            return PassportFail("1000", "unknown request");
        }

        private object AskSecondStep(CatalogueAccount account)
        {
            var step = new PendingStep { Expire = Seconds + 300 };
            string ask;
            if (account.SecondStep == "challenge")
            {
                string challenge = pick.Next(1000000).ToString("D6");
                step.Kind = 2;
                step.Answer = EKeyAnswer(account.Key, challenge);
                ask = "Challenge=" + challenge;
            }
            else
            {
                step.Kind = account.SecondStep == "random" ? 1 : 3;
                List<string> positions = account.Card.Keys.OrderBy(k => pick.Next()).Take(step.Kind == 1 ? 4 : 3).ToList();
                string separator = step.Kind == 1 ? "" : "|";
                step.Answer = string.Join(separator, positions.Select(p => account.Card[p]));
                ask = (step.Kind == 1 ? "RandomNum=" : "ECardPos=") + string.Join(separator, positions);
            }
            pendingSteps[account.Account] = step;
            return new { Result = "fail", ResultCode = "3000", ResultMsg = "SelravikID=" + account.Id + "^$^AuthenState=" + step.Kind + "^$^" + ask };
        }

        /// <summary>
        /// Checks the answer to the step the account was asked for (an e-key's for 202, a
        /// card's for 203); the step is used up either way.
        /// </summary>
        private object VerifySecondStep(CatalogueAccount account, string answer, bool card)
        {
            PendingStep step;
            if (account == null || !pendingSteps.TryGetValue(account.Account, out step) || (step.Kind == 3) != card || step.Expire < Seconds)
            {
                return PassportFail("1003", "验证已失效，请重新登录");
            }
            pendingSteps.Remove(account.Account);
            return answer == step.Answer ? SignedIn(account) : PassportFail("1002", card ? "安全卡密码错误" : "密宝验证码错误");
        }

        private object SignedIn(CatalogueAccount account)
        {
            string session = NewId();
            sessions[session] = account.Id;
            return new { Result = "succ", ResultCode = "0", ResultMsg = "SelravikID=" + account.Id + "^$^SessionID=" + session + "^$^AuthenState=0" };
        }

        private static object PassportFail(string code, string message)
        {
            return new { Result = "fail", ResultCode = code, ResultMsg = message };
        }

        /// <summary>
        /// Takes a session the passport gave (each binds once) and returns its account's id.
        /// </summary>
        private long UseSession(string session)
        {
            long id;
            if (!sessions.TryGetValue(session, out id))
            {
                throw new ApiError(Qualarel.Api.Request.ApiCode.DEVICE_INVALID_OA_TOKEN, "unknown passport session");
            }
            sessions.Remove(session);
            return id;
        }

        /// <summary>
        /// DES-CBC (key and IV the first 8 bytes of the key), PKCS7, Base64, as the SDK encrypts.
        /// </summary>
        private static string PassportDecrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            byte[] key = Encoding.UTF8.GetBytes(PassportDesKey);
            byte[] data = Convert.FromBase64String(value);
            using (var des = new DESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (ICryptoTransform decryptor = des.CreateDecryptor(key, key))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private class PendingStep
        {
            public int Kind;
            public string Answer;
            public long Expire;
        }
    }
}
