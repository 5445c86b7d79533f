/*
 * Manages weekly off-days per employee and fiscal year in the Weekend table. The two GetWeekends
 * overloads run the same filtered query on the VwWeekend view. One runs on its own, and the other
 * runs inside a transaction the caller supplies, so it sees that transaction's pending writes.
 * Save, Update and Delete each change a single row without a transaction. MapToAllEmployees
 * replaces every weekend row of a fiscal year with one chosen weekday for each employee that has a
 * positive UserID, all inside one transaction.
 */
namespace dalveRa.BusinessAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SQLite;

    using DataAccess;
    using Entities;

    public class BALWeekend : BusinessAccessBase
    {
        /// <summary>
        /// A null or 0 userID returns all users. A null weekDay returns all days. The weekday
        /// filter uses -1 as its "off" value because 0 is a real day value: weekDay 0 gives
        /// COALESCE(0, -1) = 0, which is not -1, so only rows with Value 0 are returned.
        /// </summary>
        public List<VwWeekend> GetWeekends(long fiscalYearID, int? userID, int? weekDay)
        {
            var sql = @"SELECT ID, UserID, Name, Value, EmployeeName, FiscalYearID FROM VwWeekend WHERE FiscalYearID = @FiscalYearID AND (COALESCE(@UserID, 0) = 0 OR UserID = @UserID) AND (COALESCE(@Value, -1) = -1 OR Value = @Value)";
            var rows = DbContext.ExecuteList(sql,
                                            (args) =>
                                            {
                                                args.Add("@FiscalYearID", fiscalYearID);
                                                args.Add("@UserID", userID);
                                                args.Add("@Value", weekDay);
                                            },
                        reader =>
                        {
                            var row = new VwWeekend
                            {
                                ID = reader.Get<long>(0),
                                UserID = reader.Get<int>(1),
                                Name = reader.Get<string>(2),
                                Value = reader.Get<int>(3),
                                EmployeeName = reader.Get<string>(4),
                                FiscalYearID = reader.Get<long>(5)
                            };
                            return row;
                        });
            return rows.ToList();
        }

        /// <summary>
        /// Same query and mapping as the overload above, but it runs on the caller's transaction.
        /// The caller commits and closes the connection.
        /// </summary>
        public List<VwWeekend> GetWeekends(SQLiteTransaction trans, long fiscalYearID, int? userID, int? weekDay)
        {
            var sql = @"SELECT ID, UserID, Name, Value, EmployeeName, FiscalYearID FROM VwWeekend WHERE FiscalYearID = @FiscalYearID AND (COALESCE(@UserID, 0) = 0 OR UserID = @UserID) AND (COALESCE(@Value, -1) = -1 OR Value = @Value)";
            var rows = DbContext.ExecuteList(trans, sql,
                                            (args) =>
                                            {
                                                args.Add("@FiscalYearID", fiscalYearID);
                                                args.Add("@UserID", userID);
                                                args.Add("@Value", weekDay);
                                            },
                        reader =>
                        {
                            var row = new VwWeekend
                            {
                                ID = reader.Get<long>(0),
                                UserID = reader.Get<int>(1),
                                Name = reader.Get<string>(2),
                                Value = reader.Get<int>(3),
                                EmployeeName = reader.Get<string>(4),
                                FiscalYearID = reader.Get<long>(5)
                            };
                            return row;
                        });
            return rows.ToList();
        }

        /// <summary>
        /// Inserts without checking for an existing row. A second call for the same user and fiscal
        /// year adds another row unless a table constraint rejects it.
        /// </summary>
        public void Save(Weekend model)
        {
            DbContext.ExecuteNonQuery(@"INSERT INTO Weekend(FiscalYearID, UserID, Name, Value) VALUES(@FiscalYearID, @UserID, @Name, @Value)",
                                    (args) =>
                                    {
                                        args.Add("@FiscalYearID", model.FiscalYearID);
                                        args.Add("@UserID", model.UserID);
                                        args.Add("@Name", model.Name);
                                        args.Add("@Value", model.Value);
                                    });
        }

        /// <summary>
        /// The row is found by ID, and all four data columns are overwritten from the model.
        /// </summary>
        public void Update(Weekend model)
        {
            DbContext.ExecuteNonQuery(@"UPDATE Weekend SET FiscalYearID = @FiscalYearID, UserID = @UserID, Name = @Name, Value = @Value WHERE ID = @ID",
                                    (args) =>
                                    {
                                        args.Add("@FiscalYearID", model.FiscalYearID);
                                        args.Add("@UserID", model.UserID);
                                        args.Add("@Name", model.Name);
                                        args.Add("@Value", model.Value);
                                        args.Add("@ID", model.ID);
                                    });
        }

        /// <summary>
        /// An ID that matches no row deletes nothing and raises no error.
        /// </summary>
        public void Delete(long id)
        {
            DbContext.ExecuteNonQuery(@"DELETE FROM Weekend WHERE ID = @ID",
                                     (args) => args.Add("@ID", id));
        }

        /// <summary>
        /// Deletes every Weekend row of the fiscal year first, including rows set up earlier for
        /// single users. It then inserts weekDay and weekDayName for each employee, so afterwards
        /// every mapped employee has exactly one weekend row for that year.
        /// </summary>
        public void MapToAllEmployees(long fiscalYearID, List<Employee> employees, int weekDay, string weekDayName)
        {
            SQLiteTransaction trans = null;
            try
            {
                trans = DbContext.BeginTransaction();
                string sql = @"DELETE FROM Weekend WHERE FiscalYearID = @FiscalYearID";
                DbContext.ExecuteNonQuery(trans, sql,
                   (args) =>
                   {
                       args.Add("@FiscalYearID", fiscalYearID);
                   });

                sql = @"INSERT INTO Weekend(FiscalYearID, UserID, Name, Value) VALUES(@FiscalYearID, @UserID, @Name, @Value)";
                foreach (var employee in employees)
                {
                    // Employees whose UserID is 0 or negative are skipped and end up with no
                    // weekend row for the year.
                    if (!(employee.UserID > 0))
                        continue;

                    DbContext.ExecuteNonQuery(trans, sql,
                    (args) =>
                    {
                        args.Add("@FiscalYearID", fiscalYearID);
                        args.Add("@UserID", employee.UserID);
                        args.Add("@Name", weekDayName);
                        args.Add("@Value", weekDay);
                    });
                }
                // The delete and the inserts become visible together. If any step fails, the
                // rollback keeps the previous weekend rows.
                trans.Commit();
            }
            catch (Exception)
            {
                // trans is null if BeginTransaction threw, and then there is nothing to roll back.
                if (trans != null)
                    trans.Rollback();
                throw;
            }
        }
    }
}
