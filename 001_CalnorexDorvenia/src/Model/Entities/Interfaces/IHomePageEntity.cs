/*
 * Home page container whose CalnorexId is a nullable long, with DeleteAll, UpdatedAt and a
 * DiffTime string.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IHomePageEntity : IBaseEntity<long?>, IPuxEntity<string>
    {
        bool DeleteAll { get; set; }
        DateTime UpdatedAt { get; set; }
        string DiffTime { get; set; }
    }
}
