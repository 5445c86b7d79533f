/*
 * Reads and writes the holiday rows of one fiscal year in a SQLite database through DbContext.
 * Each read passes SQL text, a callback that binds named parameters, and a reader callback that
 * maps columns by position into a Holiday. When Core.Utility.IsNepEnv is false, that callback
 * overwrites Date_NPT with a formatted Date_ENG. The one-argument GetAllHolidays forwards to the
 * status overload, while the other overloads filter by name and date or by a date range. Update
 * and Delete are keyed by ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using dalveRa.DataAccess;
using dalveRa.Entities;

namespace dalveRa.BusinessAccess
{
    public class BALHoliday : BusinessAccessBase
    {
        /// <summary>
        /// Gets the list of holidays.
        /// </summary>
        public List<Holiday> GetAllHolidays(long fiscalYearID)
        {
            // Passes a status of 1, so this overload returns only holidays with Status = 1 in the
            // fiscal year.
            return GetAllHolidays(fiscalYearID, 1);
        }

        public List<Holiday> GetAllHolidays(long fiscalYearID, int? status)
        {
            // Rows are limited to one fiscal year. A null or 0 status makes COALESCE yield 0 and
            // drops the status filter, so every holiday of that year is returned, while any other
            // value keeps only that status. There is no ORDER BY, so row order is left to SQLite.
            var list = DbContext.ExecuteList("SELECT ID, Name, Date_ENG, Date_NPT, Status, FiscalYearID FROM Holiday WHERE FiscalYearID = @FiscalYearID AND (COALESCE(@Status, 0) = 0 OR Status = @Status)"
                , args =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@Status", status);
                },
                reader =>
                {
                    var holiday = new Holiday
                    {
                        ID = reader.Get<long>(0),
                        Name =  reader.Get<string>(1),
                        Date_ENG =  reader.Get<DateTime>(2),
                        Date_NPT =  reader.Get<string>(3),
                        Status =  reader.Get<int>(4),
                        FiscalYearID=  reader.Get<long>(5)
                    };
                    // When IsNepEnv is false, Date_NPT is rebuilt from Date_ENG as dd/MM/yyyy, so
                    // 25 December 2023 becomes "25/12/2023".
                    if (!Core.Utility.IsNepEnv)
                    {
                        holiday.Date_NPT = holiday.Date_ENG.ToString("dd/MM/yyyy");
                    }
                    return holiday;
                });

            return list.ToList();
        }

        /// <summary>
        /// Gets the list of holidays by name and date.
        /// </summary>
        public List<Holiday> GetAllHolidays(long fiscalYearID, string name, DateTime? dt)
        {
            // There is no status filter, so inactive holidays are included. A null or empty name
            // skips the name test; otherwise it is a LIKE substring match. A null date skips the
            // date test; otherwise Date_ENG must equal the bound value exactly, with no DATE()
            // trimming.
            var list = DbContext.ExecuteList("SELECT ID, Name, Date_ENG, Date_NPT, Status, FiscalYearID FROM Holiday WHERE FiscalYearID = @FiscalYearID AND (COALESCE(@Name, '') = '' OR Name LIKE '%' || @Name || '%') AND (COALESCE(@Date_ENG, '') = '' OR Date_ENG = @Date_ENG)"
                , args =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@Name", name);
                    args.Add("@Date_ENG", dt);
                },
                reader =>
                {
                    var holiday = new Holiday
                    {
                        ID = reader.Get<long>(0),
                        Name = reader.Get<string>(1),
                        Date_ENG = reader.Get<DateTime>(2),
                        Date_NPT = reader.Get<string>(3),
                        Status = reader.Get<int>(4),
                        FiscalYearID = reader.Get<long>(5)
                    };
                    if (!Core.Utility.IsNepEnv)
                    {
                        holiday.Date_NPT = holiday.Date_ENG.ToString("dd/MM/yyyy");
                    }
                    return holiday;
                });

            return list.ToList();
        }

        /// <summary>
        /// Gets the list of holidays by date range.
        /// </summary>
        public List<Holiday> GetAllHolidays(long fiscalYearID, DateTime from, DateTime to)
        {
            // DATE() drops the time part on both sides and BETWEEN includes both ends. For
            // example, a from of 1 January and a to of 31 January include a holiday stored on 31
            // January at any hour. If from is later than to, no rows match. No status filter is
            // applied.
            var list = DbContext.ExecuteList("SELECT ID, Name, Date_ENG, Date_NPT, Status, FiscalYearID FROM Holiday WHERE FiscalYearID = @FiscalYearID AND (DATE(Date_ENG) BETWEEN DATE(@Date_ENG_FROM) AND DATE(@Date_ENG_TO))"
                , args =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@Date_ENG_FROM", from);
                    args.Add("@Date_ENG_TO", to);
                },
                reader =>
                {
                    var holiday = new Holiday
                    {
                        ID = reader.Get<long>(0),
                        Name = reader.Get<string>(1),
                        Date_ENG = reader.Get<DateTime>(2),
                        Date_NPT = reader.Get<string>(3),
                        Status = reader.Get<int>(4),
                        FiscalYearID = reader.Get<long>(5)
                    };
                    if (!Core.Utility.IsNepEnv)
                    {
                        holiday.Date_NPT = holiday.Date_ENG.ToString("dd/MM/yyyy");
                    }
                    return holiday;
                });

            return list.ToList();
        }

        public void Save(Holiday model)
        {
            // Status is taken from the model on insert, while ID is not bound.
            DbContext.ExecuteNonQuery("INSERT INTO Holiday(FiscalYearID, Name, Date_ENG, Date_NPT, Status) VALUES(@FiscalYearID, @Name, @Date_ENG, @Date_NPT, @Status)"
                , args =>
                {
                    args.Add("@FiscalYearID", model.FiscalYearID);
                    args.Add("@Name", model.Name);
                    args.Add("@Date_ENG", model.Date_ENG);
                    args.Add("@Date_NPT", model.Date_NPT);
                    args.Add("@Status", model.Status);
                });
        }

        public void Update(Holiday model)
        {
            // Matches on ID and leaves Status untouched, so this method cannot change a holiday's
            // status.
            DbContext.ExecuteNonQuery("UPDATE Holiday SET FiscalYearID = @FiscalYearID, Name = @Name, Date_ENG = @Date_ENG, Date_NPT = @Date_NPT WHERE ID = @ID"
                , args =>
                {
                    args.Add("@FiscalYearID", model.FiscalYearID);
                    args.Add("@Name", model.Name);
                    args.Add("@Date_ENG", model.Date_ENG);
                    args.Add("@Date_NPT", model.Date_NPT);
                    args.Add("@ID", model.ID);
                });
        }

        public void Delete(long id)
        {
            // Removes the row with this ID; an unknown id removes nothing.
            DbContext.ExecuteNonQuery("DELETE FROM Holiday WHERE ID = @ID", args => args.Add("@ID", id));
        }
    }
}
