/*
 * Declares a company-linked entity with key type T, a string PUX key, a label, a position and an
 * optional expiry.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces.Base
{
	public interface IBaseObjectifEntity<T> : IBaseEntity<T>, IPuxEntity<string>
    {
		long CompanyId { get; set; }

		string Label { get; set; }

		DateTime? ExpirationDate { get; set; }

		int Position { get; set; }
	}
}
