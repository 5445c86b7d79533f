/*
 * Supplies fixed lookup lists for selection controls. The lists are built in memory on each call,
 * with no database access, even though the class derives from BusinessAccessBase. GetMonths pairs
 * English month names with Nepali month names by position, and GetStatuses gives status choices.
 */
using System.Collections.Generic;
using dalveRa.DataAccess;
using dalveRa.Entities;

namespace dalveRa.BusinessAccess
{
    public class BALCommon : BusinessAccessBase
    {
        /// <summary>
        /// Returns a new list on every call, so callers may change it freely. Value is the month
        /// number as a string, "1" to "12", and both names in an entry share it. For example, Value
        /// "4" carries both "April" and "Shrawan", so the pairing comes from list position, not
        /// from matching calendar dates.
        /// </summary>
        public List<MonthInfo> GetMonths()
        {
            var list = new List<MonthInfo>()
                           {
                               new MonthInfo() {Text = "January", Text2 = "Baishakh", Value = "1"},
                               new MonthInfo() {Text = "February", Text2 = "Jestha", Value = "2"},
                               new MonthInfo() {Text = "March", Text2 = "Ashadh", Value = "3"},
                               new MonthInfo() {Text = "April", Text2 = "Shrawan", Value = "4"},
                               new MonthInfo() {Text = "May", Text2 = "Bhadra", Value = "5"},
                               new MonthInfo() {Text = "June", Text2 = "Aswin", Value = "6"},
                               new MonthInfo() {Text = "July", Text2 = "Kartik", Value = "7"},
                               new MonthInfo() {Text = "August", Text2 = "Marga", Value = "8"},
                               new MonthInfo() {Text = "September", Text2 = "Poush", Value = "9"},
                               new MonthInfo() {Text = "October", Text2 = "Magh", Value = "10"},
                               new MonthInfo() {Text = "November", Text2 = "Falgun", Value = "11"},
                               new MonthInfo() {Text = "December", Text2 = "Chaitra", Value = "12"},
                           };
            return list;
        }

        /// <summary>
        /// Each pair uses the same string as key and value, so binding either side shows the same
        /// text; "All" comes first in the list.
        /// </summary>
        public List<KeyValuePair<string, object>> GetStatuses()
        {
            var statuses = new List<KeyValuePair<string, object>>()
                           {
                               new KeyValuePair<string, object>("All", "All"),
                               new KeyValuePair<string, object>("Present", "Present"),
                               new KeyValuePair<string, object>("Absent", "Absent"),
                           };
            return statuses;
        }
    }
}
