/*
 * Records one choice id, product id, dose text and optional date, all set by the constructor.
 */
using System;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    public class DesinsectisationItem
    {
        public DesinsectisationItem(long idChoix, long idProduit, string dose, DateTime? date)
        {
            this.idChoix = idChoix;
            this.idProduit = idProduit;
            this.dose = dose;
            this.date = date;
        }

        public long idChoix { get; set; }
        /// <summary>
        /// product is the only property the constructor leaves unset, so it stays null until
        /// assigned.
        /// </summary>
        public string product { get; set; }
        public long idProduit { get; set; }
        public string dose { get; set; }
        public DateTime? date { get; set; }
    }
}
