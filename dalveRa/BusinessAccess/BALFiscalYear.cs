/*
 * Reads and writes FiscalYear rows through the inherited DbContext and maps columns by ordinal
 * position to FiscalYear objects. Each year stores its start twice, as an English DateTime and as
 * a Nepali date string. The row flagged IsDefault counts as the current year. SetupFiscalYear
 * checks for that row and creates one from today's Nepali year when it is missing.
 */
using System.Collections.Generic;
using System.Linq;
using dalveRa.Core.Calendars;
using dalveRa.DataAccess;
using dalveRa.Entities;

namespace dalveRa.BusinessAccess
{
    public class BALFiscalYear : BusinessAccessBase
    {
        /// <summary>
        /// Returns every row in no guaranteed order, since the query has no ORDER BY. Reader
        /// indices 0 to 4 follow the SELECT column order, so changing the column list means
        /// changing the indices too.
        /// </summary>
        public List<FiscalYear> GetFiscalYears()
        {
            string query = @"SELECT ID, Name, IsDefault, StartDate_ENG, StartDate_NPT FROM FiscalYear";
            return DbContext.ExecuteList(query, reader => new FiscalYear
                                                               {
                                                                   ID = reader.Get<long>(0),
                                                                   Name = reader.Get<string>(1),
                                                                   IsDefault = reader.Get<bool>(2),
                                                                   StartDate_ENG = reader.Get<System.DateTime>(3),
																   StartDate_NPT = reader.Get<string>(4)
                                                               }).ToList();
        }

        /// <summary>
        /// Returns the first row flagged IsDefault = 1, or null when no row is flagged. If several
        /// rows carry the flag, the database decides which comes first.
        /// </summary>
        public FiscalYear GetCurrentFiscalYear()
        {
            string query = @"SELECT ID, Name, IsDefault, StartDate_ENG, StartDate_NPT FROM FiscalYear WHERE IsDefault = 1";
            return DbContext.ExecuteList(query, reader => new FiscalYear
                                                              {
                                                                  ID = reader.Get<long>(0),
                                                                  Name = reader.Get<string>(1),
                                                                  IsDefault = reader.Get<bool>(2),
                                                                  StartDate_ENG = reader.Get<System.DateTime>(3),
																  StartDate_NPT = reader.Get<string>(4)
                                                              }).FirstOrDefault();
        }

        /// <summary>
        /// The database assigns the ID, so model.ID is ignored here. IsDefault is written only for
        /// this row.
        /// </summary>
        public void Save(FiscalYear model)
        {
            string query = @"INSERT INTO FiscalYear(Name, IsDefault, StartDate_ENG, StartDate_NPT) VALUES(@Name, @IsDefault, @StartDate_ENG, @StartDate_NPT)";
            DbContext.ExecuteNonQuery(query, args =>
                {
                    args.Add("@Name", model.Name);
                    args.Add("@IsDefault", model.IsDefault);
                    args.Add("@StartDate_ENG", model.StartDate_ENG);
                    args.Add("@StartDate_NPT", model.StartDate_NPT);
                });
        }

        /// <summary>
        /// Overwrites all four columns of the row whose ID matches; an ID with no matching row
        /// changes nothing.
        /// </summary>
        public void Update(FiscalYear model)
        {
            string query = @"UPDATE FiscalYear SET Name = @Name, IsDefault = @IsDefault, StartDate_ENG = @StartDate_ENG, StartDate_NPT = @StartDate_NPT WHERE ID = @ID";
            DbContext.ExecuteNonQuery(query, args =>
                {
                    args.Add("@Name", model.Name);
                    args.Add("@IsDefault", model.IsDefault);
                    args.Add("@StartDate_ENG", model.StartDate_ENG);
                    args.Add("@StartDate_NPT", model.StartDate_NPT);
                    args.Add("@ID", model.ID);
                });
        }

        public void Delete(long id)
        {
            string query = @"DELETE FROM FiscalYear WHERE ID = @ID";
            DbContext.ExecuteNonQuery(query, args =>
                                                 {
                                                     args.Add("@ID", id);
                                                 });
        }

        /// <summary>
        /// Inserts a row only when GetCurrentFiscalYear finds no default, so repeated calls add
        /// nothing while a default exists.
        /// </summary>
        public void SetupFiscalYear()
        {
            var currentYear = GetCurrentFiscalYear();
            if (currentYear == null)
            {
                var now = System.DateTime.Now;
                // Today's date is converted to the Nepali calendar to get its year, and day 1 of
                // month 1 of that year is converted back to an English date. For Nepali year Y,
                // the row is named "Fiscal Year Y" with StartDate_NPT "01/01/Y". Reading .Value
                // throws if the conversion yields no date.
                var nDate = Calendar.ConverToNepaliDateTime(now);
                var firstDayOfYear = Calendar.ConvertToEnglish(nDate.Year, 1, 1);

                var fiscalYear = new FiscalYear()
                    {
                        Name = "Fiscal Year " + nDate.Year,
                        StartDate_NPT = string.Format("01/01/{0}", nDate.Year),
                        StartDate_ENG = firstDayOfYear.Value,
                        IsDefault = true
                    };

                Save(fiscalYear);
            }
        }
    }
}
