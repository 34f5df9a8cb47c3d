/*
 * Groups an access token with its expiry time and account name.
 */
using System;

namespace Dalveno.EcoConnect2.ECCommonServices.Model
{
    public class TokenInfo
    {
        public string Token { get; set; }

        public DateTime ExpiredOn { get; set; }

        public string AccountName { get; set; }
    }
}
