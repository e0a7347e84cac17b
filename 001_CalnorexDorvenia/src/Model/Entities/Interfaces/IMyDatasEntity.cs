/*
 * Same members as IHomePageEntity except DiffTime: a nullable-long CalnorexId, DeleteAll and
 * UpdatedAt.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IMyDatasEntity : IBaseEntity<long?>, IPuxEntity<string>
    {
        bool DeleteAll { get; set; }
        DateTime UpdatedAt { get; set; }
    }
}
