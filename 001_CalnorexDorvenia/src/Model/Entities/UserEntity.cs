/*
 * Holds the stored user: the id and username copied from another entity, plus an encrypted
 * password that is passed in separately.
 */
using System.Collections.Generic;

using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class UserEntity : IUserEntity
	{
		#region Constructors

		public UserEntity() { }

		private UserEntity(long id, string username)
		{
			Id = id;
			Username = username;
		}

		public UserEntity(IUserEntity entity, string encryptedPassword)
			: this(entity.Id, entity.Username) => EncryptedPassword = encryptedPassword;

		#endregion

		[PrimaryKey]
		public long Id { get; set; }

		public string Username { get; set; }

		public string EncryptedPassword { get; set; }

		/// <summary>
		/// Ignore keeps sqlite-net from mapping the permissions to a column, so they are not saved
		/// with the user row.
		/// </summary>
		[Ignore]
		public IEnumerable<IPermissionEntity> Permissions { get; set; }
	}
}
