/*
 * Holds one company site and its address as a SQLite row, and builds the display strings shown for
 * it.
 */
using SQLite;

using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
	public class SiteEntity : ISiteEntity
	{
		#region Constructors

		public SiteEntity() { }

		private SiteEntity(long id, long companyId, string name, string address, string zip, string city)
		{
			CalnorexId = id;
			CalnorexCompanyId = companyId;
			Name = name;
			Address = address;
			Zip = zip;
			City = city;
			// UserId must be set before Id, because Id is built from it. User 7 and site 12 give
			// "7_12".
			UserId = Preferences.Get("UserId", 0L);
			Id = $"{UserId}_{id}";
		}

		public SiteEntity(ISiteEntity entity)
			: this(entity.CalnorexId, entity.CalnorexCompanyId, entity.Name, entity.Address, entity.Zip, entity.City) { }

		#endregion

		[PrimaryKey]
		public string Id { get; set; }

		public long CalnorexId { get; set; }

		public long CalnorexCompanyId { get; set; }

		public string Name { get; set; }

		public string Address { get; set; }

		public string Zip { get; set; }

		public string City { get; set; }

		public long UserId { get; set; }

		public override string ToString() => $"{Name} {Address} {Zip} {City}";

		public string ZipCity => $"{Zip} {City}";

		/// <summary>
		/// This is empty when zip, city and address are all blank. Otherwise it gives zip and city,
		/// then " - " and the address if that is not blank. For example, zip "100", city "A" and
		/// address "B" give "100 A  - B", with two spaces.
		/// </summary>
		public string ShortInvertedAddress => !string.IsNullOrWhiteSpace(Zip + City + Address) ? $"{Zip} {City} " + (!string.IsNullOrWhiteSpace(Address) ? $" - {Address}" : string.Empty) : string.Empty;
	}
}
