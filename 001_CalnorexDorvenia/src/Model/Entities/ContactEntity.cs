/*
 * Stores a contact of a company, copied from an IContactEntity and keyed like CompanyEntity by
 * user and remote id only. Two display forms are offered: the plain first and last name, and a
 * normalised name.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using PageUpX.Core.Entities;
using SQLite;
using System;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class ContactEntity : IContactEntity, IPuxEntity<string>
    {
        #region CTOR

        public ContactEntity()
        {
        }

        private ContactEntity(long id, long companyId, string description, string firstName, string lastName, string phone, string mobile, string mail)
        {
            CalnorexId = id;
            CompanyId = companyId;
            Description = description;
            FirstName = firstName;
            LastName = lastName;
            Phone = phone;
            Mobile = mobile;
            Mail = mail;
            UserId = Preferences.Get("UserId", 0L);
            // User 12 and contact 40 give "12_40".
            Id = $"{UserId}_{id}";
        }

        public ContactEntity(IContactEntity entity) : this(entity.CalnorexId, entity.CompanyId, entity.Description, entity.FirstName, entity.LastName, entity.Phone, entity.Mobile, entity.Mail)
        {
        }

        [PrimaryKey]
        public string Id { get; set; }

        public long CalnorexId { get; set; }
        public long CompanyId { get; set; }
        public string Description { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Mail { get; set; }
        public long UserId { get; set; }
        #endregion

        public override string ToString()
        {
            // Null names concatenate as empty strings, which leaves a stray space.
            return FirstName + " " + LastName;
        }


        public string FormattedName
        {
            get
            {
                // With no usable first name, only the upper-cased last name is returned, or ""
                // when the last name is null too.
                if (string.IsNullOrWhiteSpace(FirstName))
                {
                    return LastName?.ToUpper() ?? "";
                }
                // A one-letter first name is kept as is, and the last name keeps its casing, so
                // "J" and "Doe" give "J Doe".
                if (FirstName.Length < 2)
                {
                    return $"{FirstName} {LastName}";
                }
                else
                {
                    // Otherwise the first letter is upper-cased and the rest lower-cased, so
                    // "jEAN" and "Doe" give "Jean DOE".
                    return $"{FirstName.Substring(0, 1).ToUpper()}{FirstName.Substring(1).ToLower()} {LastName?.ToUpper()}";
                }
            }
        }
    }
}
