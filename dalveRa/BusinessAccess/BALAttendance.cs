/*
 * Handles attendance punches in a SQLite store and builds the daily attendance report from them.
 * UpdateAttLogs imports device punches, using FindLogs as a duplicate check and AddNewLog to
 * insert, all inside one transaction. GenerateAttLogReport loads employees, punches and holidays,
 * then walks each employee's days in the range. For each day it sorts out weekly holidays,
 * holidays, leave and presence, and writes one row through AddOrUpdateLogReport.
 * AddOrUpdateAllowances then runs once per employee. The batch methods share the inherited
 * DbContext and its single transaction, commit only at the end, and close the connection in
 * finally.
 */
using dalveRa.Core;
using dalveRa.Core.Calendars;
using System;
using System.Collections.Generic;
using System.Linq;
using dalveRa.DataAccess;
using dalveRa.Core.Helpers;
using dalveRa.Entities;
using System.Data.SQLite;
using System.Data;

namespace dalveRa.BusinessAccess
{
    public class BALAttendance : BusinessAccessBase
    {

        /// <summary>
        /// Inserts only the punches whose UserID and AttDateTime are not already stored, and
        /// returns how many were inserted. Every lookup and insert shares one transaction, so an
        /// exception rolls back the whole batch and is then rethrown to the caller.
        /// </summary>
        public int UpdateAttLogs(long deviceID, IEnumerable<AttendanceLog> attLogs)
        {
            int count = 0;
            SQLiteTransaction transaction = null;
            try
            {
                 transaction = DbContext.BeginTransaction();

                foreach (var attLog in attLogs)
                {
                    // UserID is overwritten with EnrollmentNo before anything else, so both the
                    // duplicate lookup and the insert key on the enrollment number.
                    attLog.UserID = attLog.EnrollmentNo;
                    // The lookup runs inside the same transaction as the earlier inserts of this
                    // batch, so a punch repeated within the input is inserted and counted once.
                    var list = this.FindLogs(transaction, attLog);
                    if (list.Count <= 0)
                    {
                        AddNewLog(transaction, attLog);
                        count += 1;
                    }
                }
                transaction.Commit();
            }
            catch (Exception)
            {
                // The transaction stays null when BeginTransaction itself throws, so rollback is
                // attempted only once it exists.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                throw;
            }
            finally
            {
                DbContext.CloseConnection();
            }

            return count;
        }

        /// <summary>
        /// Returns rows with exactly this UserID and full AttDateTime, time included, not just the
        /// date. Columns are mapped by position, so the SELECT order must stay in step with the
        /// reader indexes.
        /// </summary>
        public List<AttendanceLog> FindLogs(SQLiteTransaction trans, AttendanceLog log)
        {
            const string SELECT_QUERY = "SELECT UserID, AttDateTime, AttDateTime_NPT, VerifyMode, InOutMode FROM Attendance WHERE UserID = @UserID AND AttDateTime = @AttDateTime";

            var query = DbContext.ExecuteList(trans, SELECT_QUERY, args =>
            {
                args.Add("@UserID", log.UserID);
                args.Add("@AttDateTime", log.AttDateTime);

            }, reader => new AttendanceLog()
            {
                UserID = reader.Get<int>(index: 0),
                AttDateTime = reader.Get<DateTime>(index: 1),
                AttDateTime_NPT = reader.Get<string>(index: 2),
                VerifyMode = reader.Get<int>(index: 3),
                InOutMode = reader.Get<int>(index: 4)
            });

            return Utility.ToList(query);
        }
        /// <summary>
        /// Moves one stored punch to a new time, finding it by UserID and OldAttDateTime, outside
        /// any transaction. The caller must supply AttDateTime_NPT already formatted, because
        /// nothing here derives it. When no row matches, nothing changes and no error is raised.
        /// </summary>
        public void UpdateAttLog(AttendanceAdjustmentLog log)
        {
            const string UPDATE_QUERY = "UPDATE Attendance SET AttDateTime = @AttDateTime, AttDateTime_NPT = @AttDateTime_NPT WHERE UserID = @UserID AND AttDateTime = @OldAttDateTime";
            DbContext.ExecuteNonQuery(UPDATE_QUERY, args =>
            {
                args.Add("@UserID", log.UserID);
                args.Add("@AttDateTime", log.AttDateTime);
                args.Add("@AttDateTime_NPT", log.AttDateTime_NPT);
                args.Add("@OldAttDateTime", log.OldAttDateTime);
            });
        }
        /// <summary>
        /// Inserts one punch inside the caller's transaction and derives the Nepali text itself. A
        /// failed conversion throws, which makes UpdateAttLogs roll back the whole import.
        /// </summary>
        public void AddNewLog(SQLiteTransaction trans, AttendanceLog log)
        {
            var englishDateTime = log.AttDateTime;
            var englishNepaliDate = Calendar.ConverToNepaliDateTime(dateTime: englishDateTime);
            if (englishNepaliDate == null)
            {
                throw new Exception(message: $"English date: {englishDateTime.ToString()} could not be converted to Nepali date.");
            }
            // The text is the converted date's ToString followed by a zero-padded 24-hour time, so
            // a punch at 9 h 5 min 3 s ends in "09:05:03".
            var nepDateAndTime = $"{englishNepaliDate.ToString()} {englishDateTime.Hour:D2}:{englishDateTime.Minute:D2}:{englishDateTime.Second:D2}";

            const string INSERT_QUERY = "INSERT INTO Attendance(UserID, AttDateTime, AttDateTime_NPT, VerifyMode, InOutMode) VALUES(@UserID, @AttDateTime, @AttDateTime_NPT, @VerifyMode, @InOutMode)";
            DbContext.ExecuteNonQuery(trans, INSERT_QUERY, args =>
            {
                args.Add("@UserID", log.UserID);
                args.Add("@AttDateTime", log.AttDateTime);
                args.Add("@AttDateTime_NPT", nepDateAndTime);
                args.Add("@VerifyMode", log.VerifyMode);
                args.Add("@InOutMode", log.InOutMode);
            });
        }

        /// <summary>
        /// Inserts the same way as the overload above, but without a transaction and calling
        /// ToString directly on the conversion result.
        /// </summary>
        public void AddNewLog(AttendanceLog log)
        {
            var englishDateTime = log.AttDateTime;
            var nepaliDate = Calendar.ConverToNepaliDateTime(dateTime: englishDateTime).ToString();
            var nepDateAndTime = $"{nepaliDate} {englishDateTime.Hour:D2}:{englishDateTime.Minute:D2}:{englishDateTime.Second:D2}";

            const string INSERT_QUERY = "INSERT INTO Attendance(UserID, AttDateTime, AttDateTime_NPT, VerifyMode, InOutMode) VALUES(@UserID, @AttDateTime, @AttDateTime_NPT, @VerifyMode, @InOutMode)";
            DbContext.ExecuteNonQuery(INSERT_QUERY, args =>
            {
                args.Add("@UserID", log.UserID);
                args.Add("@AttDateTime", log.AttDateTime);
                args.Add("@AttDateTime_NPT", nepDateAndTime);
                args.Add("@VerifyMode", log.VerifyMode);
                args.Add("@InOutMode", log.InOutMode);
            });
        }

        /// <summary>
        /// A null or 0 userID returns every user, through IFNULL. DATE() drops the time parts, so
        /// both bounds cover whole days: from the 2nd to the 5th includes a punch at 23:59 on the
        /// 5th.
        /// </summary>
        public List<AttendanceLog> GetAttendanceData(int? userID, DateTime dtFrom, DateTime dtTo)
        {
            const string SELECT_QUERY = @"SELECT UserID, AttDateTime, AttDateTime_NPT, VerifyMode, InOutMode FROM Attendance WHERE (IFNULL(@UserID, 0) = 0 OR UserID = @UserID) AND DATE(AttDateTime) BETWEEN DATE(@DateFom) AND DATE(@DateTo)";

            var query = DbContext.ExecuteList(SELECT_QUERY, args =>
            {
                args.Add("@UserID", userID);
                args.Add("@DateFom", dtFrom);
                args.Add("@DateTo", dtTo);

            }, reader => new AttendanceLog()
            {
                UserID = reader.Get<int>(index: 0),
                AttDateTime = reader.Get<DateTime>(index: 1),
                AttDateTime_NPT = reader.Get<string>(index: 2),
                VerifyMode = reader.Get<int>(index: 3),
                InOutMode = reader.Get<int>(index: 4)
            });
            return query.ToList();
        }

        /// <summary>
        /// Runs two statements in one command. INSERT OR IGNORE creates the row, or is skipped on a
        /// constraint conflict. The UPDATE then writes the current values to the row matching
        /// FiscalYearID, UserID and AttDateTime_ENG. Either way the row ends up holding this log's
        /// values, which makes regenerating a range overwrite the earlier results.
        /// </summary>
        public void AddOrUpdateLogReport(SQLiteTransaction trans, AttendanceReportLog log)
        {
            string INSERT_UPDATE_QUERY = "INSERT OR IGNORE INTO AttendanceReport(FiscalYearID, UserID, AttDateTime_ENG, AttDateTime_NPT, CheckedIn, CheckedOut, Status, Remarks, WorkedHours, DayName, HalfDayLeave) " +
                                " VALUES(@FiscalYearID, @UserID, @AttDateTime_ENG, @AttDateTime_NPT, @CheckedIn, @CheckedOut, @Status, @Remarks, @WorkedHours, @DayName, @HalfDayLeave); "
                            + "UPDATE AttendanceReport SET AttDateTime_NPT = @AttDateTime_NPT, CheckedIn = @CheckedIn, CheckedOut = @CheckedOut, Status = @Status, Remarks = @Remarks, WorkedHours = @WorkedHours, DayName = @DayName, HalfDayLeave = @HalfDayLeave WHERE FiscalYearID = @FiscalYearID " +
                            " AND UserID = @UserID AND AttDateTime_ENG = @AttDateTime_ENG";
            DbContext.ExecuteNonQuery(trans, INSERT_UPDATE_QUERY, args =>
            {
                args.Add("@FiscalYearID", log.FiscalYearID);
                args.Add("@UserID", log.UserID);
                args.Add("@AttDateTime_ENG", log.AttDateTime);
                args.Add("@AttDateTime_NPT", log.AttDateTime_NPT);
                args.Add("@CheckedIn", log.CheckedIn);
                args.Add("@CheckedOut", log.CheckedOut);
                args.Add("@Status", log.Status);
                args.Add("@Remarks", log.Remarks);
                args.Add("@WorkedHours", log.WorkedHours);
                args.Add("@DayName", log.DayName);
                args.Add("@HalfDayLeave", log.HalfDay);
            });
        }



        /// <summary>
        /// A null or 0 userID matches every user, and a null or -1 weekDay matches every day,
        /// through COALESCE. GenerateAttLogReport compares Value with (int)DayOfWeek, where Sunday
        /// is 0.
        /// </summary>
        public List<VwWeekend> GetWeekends(SQLiteTransaction trans, long fiscalYearID, int? userID, int? weekDay)
        {
            const string SELECT_QUERY = @"SELECT ID, UserID, Name, Value, EmployeeName, FiscalYearID FROM VwWeekend " +
                                        "WHERE FiscalYearID = @FiscalYearID AND (COALESCE(@UserID, 0) = 0 OR UserID = @UserID) AND (COALESCE(@Value, -1) = -1 OR Value = @Value)";
            var query = DbContext.ExecuteList(trans, SELECT_QUERY, args =>
            {
                args.Add("@FiscalYearID", fiscalYearID);
                args.Add("@UserID", userID);
                args.Add("@Value", weekDay);
            }, reader => new VwWeekend()
            {
                ID = reader.Get<long>(index: 0),
                UserID = reader.Get<int>(index: 1),
                Name = reader.Get<string>(index: 2),
                Value = reader.Get<int>(index: 3),
                EmployeeName = reader.Get<string>(index: 4),
                FiscalYearID = reader.Get<long>(index: 5)
            });

            return query.ToList();
        }

        /// <summary>
        /// Returns the leaves whose inclusive date range covers dt. For example, a leave from the
        /// 10th to the 12th matches a dt on the 10th, 11th or 12th.
        /// </summary>
        public List<EmployeeLeave> GetEmployeeLeaves(SQLiteTransaction trans, long fiscalYearID, int userID, DateTime dt)
        {
            const string SELECT_QUERY = @"SELECT UserID, LeaveDateFrom_ENG, LeaveDateTo_ENG, LeaveName, FiscalYearID, HalfDay FROM VwEmployeeLeave T1 WHERE T1.FiscalYearID = @FiscalYearID AND T1.UserID = @UserID " +
                                        "AND (DATE(@dt) BETWEEN DATE(T1.LeaveDateFrom_ENG) AND DATE(T1.LeaveDateTo_ENG))";
            var query = DbContext.ExecuteList(trans, SELECT_QUERY, args =>
            {
                args.Add("@FiscalYearID", fiscalYearID);
                args.Add("@UserID", userID);
                args.Add("@dt", dt);
            }, reader => new EmployeeLeave()
            {
                UserID = reader.Get<int>(index: 0),
                LeaveDateFrom_ENG = reader.Get<DateTime>(index: 1),
                LeaveDateTo_ENG = reader.Get<DateTime>(index: 2),
                LeaveName = reader.Get<string>(index: 3),
                FiscalYearID = reader.Get<long>(index: 4),
                HalfDay = reader.Get<bool>(index: 5)
            });

            return query.ToList();
        }

        /// <summary>
        /// Writes one AttendanceReport row per employee per day from the join date on, then that
        /// employee's allowance rows. The whole run shares one transaction, so any failure leaves
        /// no partial report.
        /// </summary>
        public void GenerateAttLogReport(int? userID, long fiscalYearID, DateTime from, DateTime to)
        {
            SQLiteTransaction transaction = null;
            BALEmployee balEmployee = null;
            BALHoliday balHoliday = null;
            try
            {
                balEmployee = new BALEmployee();
                balHoliday = new BALHoliday();
                // Employees, punches and holidays are read before the transaction begins. Punches
                // are fetched once for the whole range and filtered in memory per employee and
                // day.
                var employees = balEmployee.GetAllActiveEmployees(userID);
                var attLogs = GetAttendanceData(userID, from, to);
                var holidays = balHoliday.GetAllHolidays(fiscalYearID);

                transaction = DbContext.BeginTransaction();
                // Whole calendar days between the bounds; the loop runs while i <= totalDays, so
                // both end dates are included. For example, 1st to 3rd gives 2.0 and days 0, 1
                // and 2.
                var totalDays = (to.Date - from.Date).TotalDays;
                foreach (var employee in employees)
                {
                    for (int i = 0; i <= totalDays; i++)
                    {
                        // AddDays keeps the time of day of from, so dtOnLoop, and the AttDateTime
                        // stored from it, carry that time.
                        var dtOnLoop = from.AddDays(i);
                        // Days before the join date get no report row at all. The comparison
                        // includes time of day, because dtOnLoop carries from's time.
                        if (dtOnLoop < employee.JoinDate_ENG)
                        {
                            continue;
                        }
                        var remarks = "Absent";
                        var summaryRemarks = string.Empty;
                        // Punches are matched by calendar date only, so all punches of that day
                        // count, whatever their time.
                        var logs = attLogs.FindAll(o => o.UserID == employee.UserID && o.AttDateTime.Date == dtOnLoop.Date);
                        var logReport = new AttendanceReportLog()
                        {
                            FiscalYearID = fiscalYearID,
                            UserID = employee.UserID,
                            AttDateTime = dtOnLoop,
                            AttDateTime_NPT = Calendar.ConverToNepaliDateTime(dtOnLoop).ToString(),
                            DayName = dtOnLoop.DayOfWeek.ToString()
                        };
                        // With no punches, the checks run in a fixed order: a weekly holiday
                        // first, then a holiday, then leave. When none applies, the day stays
                        // "Absent".
                        if (logs.Count <= 0)
                        {
                            // Weekends are queried again for every day, inside the transaction,
                            // rather than once per employee.
                            var weekends = GetWeekends(transaction, fiscalYearID, employee.UserID, null).Select(o => o.Value).ToList();
                            var dayNum = (int)dtOnLoop.DayOfWeek;
                            if (weekends.Contains(dayNum))
                            {
                                remarks = "Weekly holiday";
                            }
                            else
                            {
                                var holiday = holidays.Find(o => o.Date_ENG.Date == dtOnLoop.Date);
                                if (holiday != null)
                                {
                                    remarks = "Holiday";
                                    summaryRemarks = holiday.Name;
                                }
                                else
                                {
                                    var leaves = GetEmployeeLeaves(transaction, fiscalYearID, employee.UserID, dtOnLoop.Date);
                                    if (leaves.Count > 0)
                                    {
                                        remarks = "Leave";
                                        logReport.HalfDay = leaves[0].HalfDay;
                                        summaryRemarks = leaves[0].LeaveName;
                                    }
                                }
                            }
                        }
                        else
                        {
                            DateTime? checkedIn = null, checkedOut = null;
                            // A single punch sets only CheckedIn, so CheckedOut and WorkedHours
                            // stay unset.
                            if (logs.Count < 2)
                            {
                                checkedIn = logs[0].AttDateTime;
                            }
                            else
                            {
                                // With two or more punches, the earliest is the check-in and the
                                // latest the check-out. Punches in between are ignored.
                                checkedIn = logs.Min(o => (DateTime?)o.AttDateTime);
                                checkedOut = logs.Max(o => (DateTime?)o.AttDateTime);
                            }
                            logReport.CheckedIn = checkedIn;
                            logReport.CheckedOut = checkedOut;
                            if (checkedIn != null && checkedOut != null)
                            {
                                var workedHours = checkedOut - checkedIn;
                                // WorkedHours is stored as a DateTime: the loop day plus the
                                // duration. Check-in 09:00 and check-out 17:30 give 8.5 h, so with
                                // a from at midnight the stored time reads 08:30:00.
                                logReport.WorkedHours = dtOnLoop.AddMilliseconds(workedHours.Value.TotalMilliseconds);
                            }
                            var weekends = GetWeekends(transaction, fiscalYearID, employee.UserID, null).Select(o => o.Value).ToList();
                            var holiday = holidays.Find(o => o.Date_ENG.Date == dtOnLoop.Date);
                            var dayNum = (int)dtOnLoop.DayOfWeek;
                            // With punches, the status is "WP" on a weekly holiday and "HP" on a
                            // holiday, taking the holiday's name. Otherwise it is "Present".
                            if (weekends.Contains(dayNum))
                            {
                                remarks = "WP";
                            }
                            else if (holiday != null)
                            {
                                remarks = "HP";
                                summaryRemarks = holiday.Name;
                            }
                            else
                            {
                                remarks = "Present";
                            }

                            // Leave is checked after the presence status and overrides it even
                            // when punches exist. Only the first matching leave supplies HalfDay
                            // and the name.
                            var leaves = GetEmployeeLeaves(transaction, fiscalYearID, employee.UserID, dtOnLoop.Date);
                            if (leaves.Count > 0)
                            {
                                remarks = "Leave";
                                logReport.HalfDay = leaves[0].HalfDay;
                                summaryRemarks = leaves[0].LeaveName;
                            }
                        }
                        // Status holds the category, and Remarks holds the holiday or leave name,
                        // which is empty in every other case.
                        logReport.Status = remarks;
                        logReport.Remarks = summaryRemarks;
                        AddOrUpdateLogReport(transaction, logReport);
                    }
                    // Allowances are written once per employee, after all of that employee's days,
                    // tagged with the full requested range.
                    AddOrUpdateAllowances(transaction, employee.UserID, fiscalYearID, from, to);

                }
                transaction.Commit();
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                throw;
            }
            finally
            {
                // The connection is closed and both helper objects are disposed on success and on
                // failure.
                DbContext.CloseConnection();
                balEmployee.Dispose();
                balHoliday.Dispose();
            }
        }

        #region Adjustment
        /// <summary>
        /// Records a manual correction for one day, with each statement outside any transaction.
        /// When both times are non-zero, it writes check-in and check-out punches with VerifyMode 1
        /// and InOutMode 0, plus a "Present" report row. Otherwise it writes no punches and an
        /// "Absent" row whose CheckedIn, CheckedOut and WorkedHours are null.
        /// </summary>
        public void AdjustAttendanceLog(AbsentLogArgs model)
        {
            var insertQuery = "INSERT OR REPLACE INTO Attendance(UserID, AttDateTime, AttDateTime_NPT, VerifyMode, InOutMode) VALUES(@UserID, @AttDateTime, @AttDateTime_NPT, @VerifyMode, @InOutMode)";
            // Times are built by adding only the hours, minutes and seconds of each TimeSpan to
            // AbsentDate. For example, AbsentDate at midnight plus TimeFrom 09:30:00 gives 09:30.
            DateTime checkedInDateTime = model.AbsentDate.AddHours(model.TimeFrom.Hours).AddMinutes(model.TimeFrom.Minutes).AddSeconds(model.TimeFrom.Seconds);
            DateTime checkedOutDateTime = model.AbsentDate.AddHours(model.TimeTo.Hours).AddMinutes(model.TimeTo.Minutes).AddSeconds(model.TimeTo.Seconds);
            var attDateNpt = Calendar.ConverToNepaliDateTime(model.AbsentDate).ToString();
            var isAbsentReasonApplied = true;
            var status = "Absent";
            // If either time is zero, the day counts as absent. TimeFrom 09:00 with TimeTo 00:00
            // therefore gives "Absent" and no punches.
            if (model.TimeFrom != TimeSpan.Zero && model.TimeTo != TimeSpan.Zero)
            {
                status = "Present";
                isAbsentReasonApplied = false;
                var nepDateAndTime = $"{attDateNpt} {checkedInDateTime.Hour:D2}:{checkedInDateTime.Minute:D2}:{checkedInDateTime.Second:D2}";
                DbContext.ExecuteNonQuery(insertQuery, args =>
                {
                    args.Add("@UserID", model.UserID);
                    args.Add("@AttDateTime", checkedInDateTime);
                    args.Add("@AttDateTime_NPT", nepDateAndTime);
                    args.Add("@VerifyMode", 1);
                    args.Add("@InOutMode", 0);
                });

                // The second punch reuses the same Nepali date, with the check-out time appended.
                nepDateAndTime = $"{attDateNpt} {checkedOutDateTime.Hour:D2}:{checkedOutDateTime.Minute:D2}:{checkedOutDateTime.Second:D2}";
                DbContext.ExecuteNonQuery(insertQuery, args =>
                {
                    args.Add("@UserID", model.UserID);
                    args.Add("@AttDateTime", checkedOutDateTime);
                    args.Add("@AttDateTime_NPT", nepDateAndTime);
                    args.Add("@VerifyMode", 1);
                    args.Add("@InOutMode", 0);
                });
            }
            // The worked time is computed in both branches, but it is written only for a present
            // day, as AbsentDate plus the duration.
            var workedHourTimeSpan = checkedOutDateTime - checkedInDateTime;
            var workedHours = model.AbsentDate.AddMilliseconds(workedHourTimeSpan.TotalMilliseconds);
            var dayName = model.AbsentDate.DayOfWeek.ToString();
            // The report row is written with INSERT OR REPLACE, so a conflicting generated row is
            // replaced. Remarks is emptied, the caller's note goes to Remarks2, and Adjusted
            // records the flag.
            insertQuery = @"INSERT OR REPLACE INTO AttendanceReport(FiscalYearID, UserID, AttDateTime_ENG, AttDateTime_NPT, CheckedIn, CheckedOut, Status, Remarks, WorkedHours, DayName, Remarks2, Adjusted) " +
                            " VALUES(@FiscalYearID, @UserID, @AttDateTime_ENG, @AttDateTime_NPT, @CheckedIn, @CheckedOut, @Status, @Remarks, @WorkedHours, @DayName, @Remarks2, @Adjusted); ";
            DbContext.ExecuteNonQuery(insertQuery, args =>
            {
                args.Add("@FiscalYearID", model.FiscalYearID);
                args.Add("@UserID", model.UserID);
                args.Add("@AttDateTime_ENG", model.AbsentDate);
                args.Add("@AttDateTime_NPT", attDateNpt);
                args.Add("@CheckedIn", isAbsentReasonApplied ? (DateTime?)null : checkedInDateTime);
                args.Add("@CheckedOut", isAbsentReasonApplied ? (DateTime?)null : checkedOutDateTime);
                args.Add("@Status", status);
                args.Add("@Remarks", string.Empty);
                args.Add("@Remarks2", model.Remarks);
                args.Add("@WorkedHours", isAbsentReasonApplied ? (DateTime?)null : workedHours);
                args.Add("@DayName", dayName);
                args.Add("@Adjusted", model.Adjusted);
            });
        }
        #endregion

        #region Allowance
        /// <summary>
        /// Copies each allowance currently set for the user into EmployeeAllowanceReport, tagged
        /// with the fiscal year and the range's dates without time. Nothing is written when the
        /// user has none. INSERT OR REPLACE lets a rerun replace a conflicting row instead of
        /// failing.
        /// </summary>
        public void AddOrUpdateAllowances(SQLiteTransaction trans, int userID, long fiscalYearID, DateTime dtFrom, DateTime dtTo)
        {
            var employeeAllowances = GetEmployeeAllowanceReport(trans, userID);
            if (employeeAllowances.Count > 0)
            {
                const string INSERT_QUERY = @"INSERT OR REPLACE INTO EmployeeAllowanceReport(FiscalYearID, UserID, DateFrom, DateTo, AllowanceID, AllowanceAmount)
                            VALUES(@FiscalYearID, @UserID, @DateFrom, @DateTo, @AllowanceID, @AllowanceAmount)";
                foreach (var allowance in employeeAllowances)
                {
                    DbContext.ExecuteNonQuery(trans, INSERT_QUERY, args =>
                    {
                        args.Add("@FiscalYearID", fiscalYearID);
                        args.Add("@UserID", userID);
                        args.Add("@DateFrom", dtFrom.Date);
                        args.Add("@DateTo", dtTo.Date);
                        args.Add("@AllowanceID", allowance.AllowanceID);
                        args.Add("@AllowanceAmount", allowance.AllowanceAmount);
                    });
                }
            }
        }

        /// <summary>
        /// Reads the user's current EmployeeAllowance settings inside the caller's transaction.
        /// AllowanceAmount may be null.
        /// </summary>
        public List<EmployeeAllowance> GetEmployeeAllowanceReport(SQLiteTransaction trans, int userID)
        {
            const string SELECT_QUERY = @"SELECT
                                        EA.AllowanceID,
                                        EA.AllowanceAmount 
                                    FROM EmployeeAllowance EA
                                    WHERE EA.UserID = @UserID";
            var query = DbContext.ExecuteList(trans, SELECT_QUERY, args => args.Add("@UserID", userID), reader => new EmployeeAllowance
            {
                AllowanceID = reader.Get<int>(index: 0),
                AllowanceAmount = reader.Get<decimal?>(index: 1)
            });

            return query.ToList();
        } 
        #endregion

        #region Adjustment
        /// <summary>
        /// Uses the same user and inclusive whole-day filter as GetAttendanceData, but reads
        /// VwAttendance and adds EmployeeName to each row.
        /// </summary>
        public List<AttendanceAdjustmentLog> GetAttendanceAdjustmentData(int? userID, DateTime dtFrom, DateTime dtTo)
        {
            const string SELECT_QUERY = @"SELECT UserID, AttDateTime, AttDateTime_NPT, VerifyMode, InOutMode, EmployeeName FROM VwAttendance WHERE (IFNULL(@UserID, 0) = 0 OR UserID = @UserID) AND DATE(AttDateTime) BETWEEN DATE(@DateFom) AND DATE(@DateTo)";

            var query = DbContext.ExecuteList(SELECT_QUERY, args =>
            {
                args.Add("@UserID", userID);
                args.Add("@DateFom", dtFrom);
                args.Add("@DateTo", dtTo);

            }, reader => new AttendanceAdjustmentLog()
            {
                UserID = reader.Get<int>(index: 0),
                AttDateTime = reader.Get<DateTime>(index: 1),
                AttDateTime_NPT = reader.Get<string>(index: 2),
                VerifyMode = reader.Get<int>(index: 3),
                InOutMode = reader.Get<int>(index: 4),
                EmployeeName = reader.Get<string>(index: 5)
            });
            return query.ToList();
        } 
        #endregion
    }
}
