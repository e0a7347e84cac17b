/*
 * Declares a summary card entity keyed by long and by a string PUX key. It holds quantities as
 * doubles, display strings, ordering and a harvest year.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
	public interface ISummaryCardEntity : IBaseEntity<long>, IPuxEntity<string>
	{
		long IdCulture { get; set; }

		double QteTotal { get; set; }

		double QteLivre { get; set; }

        double QteDepot { get; set; }

		double QteALivrer { get; set; }

		double QteReste { get; set; }

		/// <summary>
		/// Each of these values comes with its own label string.
		/// </summary>
		string PotentialAverageLabel { get; set; }

		string PotentialAverage { get; set; }

		string CaSecuredLabel { get; set; }

		string CaSecured { get; set; }

		string Color { get; set; }

		int Order { get; set; }

		DateTime? ExpirationDate { get; set; }

		int Pourcentage { get; set; }

		bool ToDelete { get; set; }


        int HarvestYear { get; set; }
	}
}
