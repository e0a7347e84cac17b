/*
 * Declares async string encryption and decryption, key setup and retrieval, and separate calls for
 * encrypting and decrypting passwords.
 */
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.Services.Interfaces
{
	public interface IEncryptionHelper
	{
        Task<string> Encrypt(string stringToEncrypt);

		Task<string> Decrypt(string stringToDecrypt);

        Task SetKey();

        Task<string> GetKey();

		Task<string> GetEncryptPassword(string password);

		Task<string> GetDecryptPassword(string encryptedPassword);
	}
}
