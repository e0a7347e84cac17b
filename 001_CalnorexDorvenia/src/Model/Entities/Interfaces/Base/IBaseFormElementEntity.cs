/*
 * Declares the contract for a form element with key type T and a string PUX key, plus title,
 * ordering, a requirement flag and value settings.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces.Base
{
	public interface IBaseFormElementEntity<T> : IBaseEntity<T>, IPuxEntity<string>
	{
		string GroupName { get; set; }

		string Title { get; set; }

		int Position { get; set; }

		bool IsRequired { get; set; }

		long TypeId { get; set; }

		string ValueType { get; set; }

		/// <summary>
		/// Nullable, unlike the other numeric members here.
		/// </summary>
		int? MaxSize { get; set; }

		string DefaultValue { get; set; }

		string ValueMini { get; set; }

		string ValueMaxi { get; set; }
    }
}
