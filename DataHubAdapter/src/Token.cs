/*
 * Wraps a raw token string and, when the string parses as a JWT, its decoded form. It checks
 * whether a given moment falls inside the token's validity window. IsValidOnAnyAsync tries the
 * caller's time first and asks the supplied clock only when that check fails.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;

namespace DataHubAdapter
{
    public class Token
    {
        private readonly string _token;

        /// <summary>
        /// Creates a new instance on each read. Its empty string cannot be read as a JWT, so
        /// JwtSecurityToken is null and no time check passes.
        /// </summary>
        public static Token Invalid => new Token(string.Empty);

        public Token(string token)
        {
            _token = token;
            JwtSecurityToken ReadJwtToken()
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                // Unreadable input leaves JwtSecurityToken null instead of throwing.
                return tokenHandler.CanReadToken(_token) ? tokenHandler.ReadJwtToken(_token) : null;
            }
            JwtSecurityToken = ReadJwtToken();
         }

        public override string ToString()
        {
            return _token;
        }

        public bool IsValidOn(DateTime dateTime)
        {
            if (_token.IsNone())
            {
                return false;
            }

            // The JWT validity bounds are UTC, so the given time is converted before comparing;
            // both bounds are inclusive.
            var time = dateTime.ToUniversalTime();
            return JwtSecurityToken != null 
                   && JwtSecurityToken.ValidFrom <= time 
                   && time <= JwtSecurityToken.ValidTo;
        }

        public async Task<bool> IsValidOnAnyAsync(DateTime now, Func<Task<DateTime>> getDate)
        {
            var isValid = !(_token.IsNone()) && IsValidOn(now);
            // Only a token that passes the IsNone check yet failed at the first time asks getDate
            // for another time. A token rejected by IsNone never triggers that call.
            if (!isValid && !_token.IsNone())
            {
                var utcNow = await getDate().ConfigureAwait(false);
                isValid = IsValidOn(utcNow);
            }

            return isValid;
        }

        public JwtSecurityToken JwtSecurityToken { get; private set; }
    }
}
