using System;
using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    /// <summary>
    /// References are used to store & Filter etc ... an items according to its position in the screen and to other items (inside the 'ouverture' ...)
    /// </summary>
    public interface IReferencesEntity : IPuxEntity<string>
    {
        /// <summary>
        /// One container per ReferenceType. DeleteAll resets that type.
        /// </summary>
        bool DeleteAll { get; set; }
        DateTime? UpdatedAt { get; set; }
        ReferenceType ReferenceType { get; set; }
    }
}
