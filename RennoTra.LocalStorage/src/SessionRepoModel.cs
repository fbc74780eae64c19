/*
 * Holds a connection session: credentials, token, host and proxy settings. SessionId is the [Key],
 * and each new instance gets fresh GUID strings for SessionId and Passcode unless they are
 * overwritten. In table form, ProxyType and UseSystemProxySettings map to INTEGER columns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RennoTra.LocalStorage
{
    public class SessionRepoModel
    {
        [Key]
        public string SessionId { get; set; } = Guid.NewGuid().ToString();
        public string Login { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public string Host { get; set; }
        public string ProxyHost { get; set; }
        public string ProxyLogin { get; set; }
        public string ProxyPassword { get; set; }
        public int ProxyType { get; set; }
        public bool? UseSystemProxySettings { get; set; }
        public string Passcode { get; set; } = Guid.NewGuid().ToString();
    }
}
