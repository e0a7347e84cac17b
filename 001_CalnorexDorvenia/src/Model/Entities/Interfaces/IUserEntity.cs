/*
 * Declares a user entity with a name and an encrypted password.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
	public interface IUserEntity : IPuxEntity
	{
		string Username { get; set; }

		string EncryptedPassword { get; set; }
	}
}
