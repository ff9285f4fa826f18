/*
 * Holds news filter criteria: a content state, a date range and a text.
 */
using CalbeVo;
using System;

namespace EltaNia.Model
{
    public class NewsFilter
    {

        /// <summary>
        /// Type defaults to TUTTE; the dates stay DateTime.MinValue and Text stays null.
        /// </summary>
        public NewsFilter()
        {
            Type = InfoContentState.TUTTE;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor and does not check that dateFrom
        /// precedes dateTo.
        /// </summary>
        public NewsFilter(InfoContentState type, DateTime dateFrom, DateTime dateTo, string text)
        {
            Type = type;
            DateFrom = dateFrom;
            DateTo = dateTo;
            Text = text;
        }

        public InfoContentState Type { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Text { get; set; }
    }
}
