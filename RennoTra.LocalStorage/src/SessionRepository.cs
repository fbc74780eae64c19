/*
 * Stores session records in addin_SessionRepository. TrySaveSession passes the password and
 * passcode through Encode, writes the result back onto the session, and saves the session as a
 * one-element batch.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RennoTra.LocalStorage
{
    public interface ISessionRepository : IRepository<SessionRepoModel> { }

    public class SessionRepository : BaseRepository<SessionRepoModel>, ISessionRepository
    {
        public SessionRepository(IConnection connection) : base(connection) 
        {
        }
        
        public override string RepoTableName => "addin_SessionRepository";

        public bool TrySaveSession(SessionRepoModel session)
        {
            // The caller's session object is changed in place, even if the save below fails, so
            // the caller sees Password replaced by what Encode returns.
            session.Password = Encode(session.Password, session.Passcode);

            return TrySaveData(new[] { session });
        }

        private static string Encode(string text, string pass)
        {
            RC2CryptoServiceProvider rc2CryptoProvider = new RC2CryptoServiceProvider();
            byte[] key = rc2CryptoProvider.Key;
            byte[] iv = rc2CryptoProvider.IV;

            var encryptor = rc2CryptoProvider.CreateEncryptor(key, iv);
            MemoryStream outStreamEncryptor = new MemoryStream();
            CryptoStream crypto = new CryptoStream(outStreamEncryptor, encryptor, CryptoStreamMode.Write);
            // Text is converted as ASCII, so every character outside ASCII becomes '?' at this
            // step.
            byte[] str = Encoding.ASCII.GetBytes(text);
            crypto.Write(str, 0, str.Length);
            crypto.FlushFinalBlock();
            byte[] argBuffer = outStreamEncryptor.ToArray();
            
            var decryptor = rc2CryptoProvider.CreateDecryptor(key, iv);
            CryptoStream decStreamRes = new CryptoStream(new MemoryStream(argBuffer), decryptor, CryptoStreamMode.Read);

            StringBuilder builder = new StringBuilder();
            int symbol;

            do
            {
                // Each byte read back is appended as one char until ReadByte signals end of stream
                // with -1.
                symbol = decStreamRes.ReadByte();
                if (symbol != -1)
                    builder.Append((char)symbol);
            } while (symbol != -1);

            return builder.ToString();
        }
    }
}
