// Stand-in for the bank's signing library (CCB_B2CPay_Util), which can't be had here. It signs a
// parameter string with the merchant's key as the hex MD5 of the string followed by the key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CCB_B2CPay_Util
{
    public class CCBPayUtil
    {
        public string makeCCBParam(string param, string key)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(param + key));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
