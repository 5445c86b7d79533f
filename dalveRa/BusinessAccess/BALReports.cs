/*
 * Builds attendance, statistics, salary and punch-log reports by running parameterized queries,
 * mostly against the VwAttendanceReport view, and shaping the rows into report objects or a grid
 * table. Each method follows the same path: DbContext.ExecuteList receives the SQL, a callback
 * that binds parameters, and a mapper that turns each reader row into an object by column
 * position, and the result is then turned into a list. Optional filters share one pattern: a null
 * or zero ID, or a null or empty string or date, switches that WHERE condition off. The summary
 * methods regroup per-status rows per employee in memory, and GetStatisticsSummary also pulls
 * holidays and weekends from BALHoliday and BALWeekend.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using dalveRa.Entities;
using dalveRa.Core;
using dalveRa.DataAccess;

namespace dalveRa.BusinessAccess
{
    /// <summary>
    /// Holds no fields, so every call runs its own query and builds its result from scratch, with
    /// nothing carried between calls.
    /// </summary>
    public class BALReports : BusinessAccessBase
    {
        /// <summary>
        /// Returns one entry per view row for a single calendar day of the fiscal year, ordered by
        /// UserID, with approved overtime from the OT table for the same user and day. Because
        /// DATE() is applied to both sides, only the date part of dt matters. A userID or
        /// departmentID of null or 0, or a null or empty status, turns that filter off.
        /// </summary>
        public List<AttendanceReportLog> GetDailyAttendance(long fiscalYearID, DateTime dt, int? userID, int? departmentID, string status)
        {
            var dbResult = DbContext.ExecuteList(@"SELECT T1.UserID, T1.AttDateTime_ENG, T1.AttDateTime_NPT, T1.CheckedIn, T1.CheckedOut, T1.Status, T1.Remarks, 
                                                T1.WorkedHours, T1.DayName, T1.Name, T1.FiscalYearID, T1.Remarks2, T1.WorkingHours AS DutyHours, T2.ApprovedMinutes AS OTMinutes,
                T1.HalfDayLeave, T1.DepartmentName
                FROM VwAttendanceReport T1 LEFT JOIN OT T2 ON T2.UserID = T1.UserID AND DATE(T2.AttDateTime_ENG) = DATE(T1.AttDateTime_ENG)  
                WHERE T1.FiscalYearID = @FiscalYearID 
                AND DATE(T1.AttDateTime_ENG) = DATE(@AttDateTime_ENG)  
                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID)  
                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID) 
                AND (COALESCE(@Status, '') = '' OR T1.Status = @Status)
                ORDER BY T1.UserID ASC",
                (args) =>
                {
                    // Each name must match a placeholder in the SQL; userID, departmentID and
                    // status may be null, which the COALESCE tests in the query treat as no
                    // filter.
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@AttDateTime_ENG", dt);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                    args.Add("@Status", status);
                },
            (reader) =>
            {
                // Reader positions follow the SELECT order. Index 12 is WorkingHours under the
                // alias DutyHours, and index 13 is the OT ApprovedMinutes, which is null when the
                // left join finds no overtime row. Reordering the SELECT means changing these
                // indexes too.
                var log = new AttendanceReportLog
                {
                    UserID = reader.Get<int>(0),
                    AttDateTime = reader.Get<DateTime>(1),
                    AttDateTime_NPT = reader.Get<string>(2),
                    CheckedIn = reader.Get<DateTime?>(3),
                    CheckedOut = reader.Get<DateTime?>(4),
                    Status = reader.Get<string>(5),
                    Remarks = reader.Get<string>(6),
                    WorkedHours = reader.Get<DateTime?>(7),
                    DayName = reader.Get<string>(8),
                    Name = reader.Get<string>(9),
                    FiscalYearID = reader.Get<long>(10),
                    Remarks2 = reader.Get<string>(11),
                    DutyHours = reader.Get<int?>(12),
                    OTMinutes = reader.Get<int?>(13),
                    HalfDay = reader.Get<bool>(14),
                    DepartmentName = reader.Get<string>(15),
                };
                // Remarks is rewritten to start with the status, so a row with Status Leave and
                // Remarks sick yields Leave (sick). With no remark it becomes just the status
                // text. Status itself is left unchanged.
                if (!string.IsNullOrEmpty(log.Remarks)) {
                    log.Remarks = string.Format("{0} ({1})", log.Status, log.Remarks);
                } else {
                    log.Remarks = log.Status;
                }
                // Outside the Nepali-date environment, the NPT text from the view is replaced by
                // the English date, written as two-digit day, two-digit month and four-digit year.
                if (!Utility.IsNepEnv)
                {
                    log.AttDateTime_NPT = log.AttDateTime.ToString("dd/MM/yyyy");
                }
                return log;
            });
            return dbResult.ToList();
        }
        /// <summary>
        /// Returns the same row shape as the daily report over an inclusive date range, ordered by
        /// UserID, with no status filter. HalfDay and DepartmentName are neither selected nor set
        /// here.
        /// </summary>
        public List<AttendanceReportLog> GetMonthlyAttendance(long fiscalYearID, DateTime dtFrom, DateTime dtTo, int? userID, int? departmentID)
        {
            // BETWEEN on DATE() values includes both end days whatever time of day dtFrom and dtTo
            // carry.
            var dbResult = DbContext.ExecuteList(@"SELECT 
                T1.UserID, T1.AttDateTime_ENG, T1.AttDateTime_NPT, T1.CheckedIn, T1.CheckedOut, T1.Status, T1.Remarks, 
                                                   T1.WorkedHours, T1.DayName, T1.Name, FiscalYearID, Remarks2, T1.WorkingHours AS DutyHours, T2.ApprovedMinutes AS OTMinutes FROM VwAttendanceReport T1 LEFT JOIN OT T2 ON T2.UserID = T1.UserID AND DATE(T2.AttDateTime_ENG) = DATE(T1.AttDateTime_ENG)
                WHERE T1.FiscalYearID = @FiscalYearID 
                AND DATE(T1.AttDateTime_ENG) BETWEEN DATE(@DateFrom) AND DATE(@DateTo)  
                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID)
                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID)
                ORDER BY T1.UserID ASC",
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                },
            (reader) =>
            {
                var log = new AttendanceReportLog
                {
                    UserID = reader.Get<int>(0),
                    AttDateTime = reader.Get<DateTime>(1),
                    AttDateTime_NPT = reader.Get<string>(2),
                    CheckedIn = reader.Get<DateTime?>(3),
                    CheckedOut = reader.Get<DateTime?>(4),
                    Status = reader.Get<string>(5),
                    Remarks = reader.Get<string>(6),
                    WorkedHours = reader.Get<DateTime?>(7),
                    DayName = reader.Get<string>(8),
                    Name = reader.Get<string>(9),
                    FiscalYearID = reader.Get<long>(10),
                    Remarks2 = reader.Get<string>(11),
                    DutyHours = reader.Get<int?>(12),
                    OTMinutes = reader.Get<int?>(13),

                };
                // Unlike the daily report, the remark is folded into Status, and Remarks keeps its
                // raw value. Rows without a remark keep their plain status.
                if (!string.IsNullOrEmpty(log.Remarks))
                {
                    log.Status = string.Format("{0} ({1})", log.Status, log.Remarks);
                }
                if (!Utility.IsNepEnv)
                {
                    log.AttDateTime_NPT = log.AttDateTime.ToString("dd/MM/yyyy");
                }
                
                return log;
            });
            return dbResult.ToList();
        }
        /// <summary>
        /// Counts each employee's days per status in the range, then pivots the counts into one
        /// summary per employee, ordered by UserID. Department is not a filter here.
        /// </summary>
        public List<VwStatisticSummary> GetStatistics(long fiscalYearID, DateTime dtFrom, DateTime dtTo, int? userID)
        {
            // Grouping by UserID, Name and Status yields at most one row per status per employee,
            // so the Max calls further down simply pick that row's count.
            var dbResult = DbContext.ExecuteList(@"SELECT  
                UserID, Name, Status, CAST(COUNT(UserID) AS INT) AS Total  
                FROM VwAttendanceReport T1 
                WHERE FiscalYearID = @FiscalYearID  
                AND DATE(T1.AttDateTime_ENG) BETWEEN DATE(@DateFrom) AND DATE(@DateTo)  
                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID) 
                GROUP BY UserID, Name, Status
                ORDER BY Name ASC",
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                },
            (reader) =>
            {
                var log = new VwStatistic
                {
                    UserID = reader.Get<int>(0),
                    Name = reader.Get<string>(1),
                    Status = reader.Get<string>(2),
                    Total = reader.Get<long>(3)
                };
                return log;
            });

            var dbList = dbResult.ToList();
            // Present, WP and HP all count toward Present. For example, counts of 18, 2 and 1 give
            // a Present of 21.
            string[] statuses = new string[] { "Present", "WP", "HP" };
            // Max over nullable Totals returns null when a status is missing, so Absent,
            // WeeklyHoliday and Holiday stay null for an employee without such rows. Sum over
            // nullable values returns 0 when nothing matches, so Present is 0 rather than null.
            var summary = dbList.GroupBy(o => new
            {
                UserID = o.UserID,
                Name = o.Name
            })
                .Select(o => new VwStatisticSummary()
                {
                    UserID = o.Key.UserID,
                    Name = o.Key.Name,
                    Absent = o.Where(x=>x.Status == "Absent").Max(x=>(long?)x.Total),
                    WeeklyHoliday = o.Where(x=>x.Status == "Weekly holiday").Max(x=>(long?)x.Total),
                    Holiday = o.Where(x=>x.Status == "Holiday").Max(x=>(long?)x.Total),
                    Present  = (decimal?)o.Where(x=>statuses.Contains(x.Status)).Sum(x=>(long?)x.Total),
                }).OrderBy(o => o.UserID)
                .ToList();
            return summary;
        }
        /// <summary>
        /// Lists absent days and, when adjusted is true, also the adjusted rows, whatever their
        /// status.
        /// </summary>
        public List<AbsentLog> GetAbsentList(long fiscalYearID, int? userID, DateTime? dt, bool adjusted)
        {
            // With @Adjusted = 1, the match also takes rows flagged Adjusted in the view. A null
            // dt turns the date filter off. Otherwise AttDateTime_ENG must equal dt exactly, time
            // included, because no DATE() is applied here. Rows come ordered by UserID.
            var dbResult = DbContext.ExecuteList(@"SELECT 
                    FiscalYearID , UserID, Name, AttDateTime_ENG, AttDateTime_NPT, Remarks2  
                    FROM VwAttendanceReport
                    WHERE FiscalYearID = @FiscalYearID 
                    AND (Status = 'Absent' OR (@Adjusted = 1 AND Adjusted = 1))
                    AND (COALESCE(@UserID, 0) = 0 OR UserID = @UserID) 
                    AND (COALESCE(@AttDateTime_ENG, '') = '' OR AttDateTime_ENG = @AttDateTime_ENG) 
                    ORDER BY UserID ASC",
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@UserID", userID);
                    args.Add("@AttDateTime_ENG", dt);
                    args.Add("@Adjusted", adjusted);
                },
            (reader) =>
            {
                // Every entry gets Status Manage, whatever status the view row had; the query does
                // not select the status.
                var log = new AbsentLog
                {
                    FiscalYearID = reader.Get<long>(0),
                    UserID = reader.Get<int>(1),
                    EmployeeName = reader.Get<string>(2),
                    AttDateTime_ENG = reader.Get<DateTime>(3),
                    AttDateTime_NPT = reader.Get<string>(4),
                    Remarks2 = reader.Get<string>(5),
                    Status = "Manage",
                };
                if (!Utility.IsNepEnv)
                {
                    log.AttDateTime_NPT = log.AttDateTime_ENG.ToString("dd/MM/yyyy");
                }
                return log;
            });
            return dbResult.ToList();
        }

        /// <summary>
        /// Produces one summary per employee and department over the range, ordered by name. Day
        /// counts are weighted so that half-day-leave rows count 0.5. Query totals are combined
        /// with holiday and weekend data fetched separately, and daysInMonth is copied into
        /// TotalDays unchanged.
        /// </summary>
        public List<VwStatisticSummary> GetStatisticsSummary(long fiscalYearID, DateTime dtFrom, DateTime dtTo, int? userID, int? departmentID, int daysInMonth)
        {
            // Total adds 0.5 for each row with HalfDayLeave = 1 and 1.0 for every other row;
            // PresentHalfDay adds only the 0.5 parts. A Leave group with one half-day row and one
            // full-day row gives a Total of 1.5 and a PresentHalfDay of 0.5.
            var dbResult = DbContext.ExecuteList(@"SELECT 
                UserID, Name, DepartmentName, Status, 
                CAST(SUM(CASE WHEN T1.HalfDayLeave = 1 THEN 0.5 ELSE 1.0 END) AS DECIMAL (10, 2)) AS Total,
                CAST(SUM(CASE WHEN T1.HalfDayLeave = 1 THEN 0.5 ELSE 0 END) AS DECIMAL(10, 2)) AS PresentHalfDay 
                FROM VwAttendanceReport T1 
                WHERE FiscalYearID = @FiscalYearID  
                AND DATE(T1.AttDateTime_ENG) BETWEEN DATE(@DateFrom) AND DATE(@DateTo)  
                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID) 
                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID) 
                GROUP BY UserID, Name, DepartmentName, Status
                ORDER BY Name ASC",
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                },
            (reader) =>
            {
                var log = new VwStatistic
                {
                    UserID = reader.Get<int>(0),
                    Name = reader.Get<string>(1),
                    DepartmentName = reader.Get<string>(2),
                    Status = reader.Get<string>(3),
                    Total = reader.Get<decimal>(4),
                    PresentHalfDay = reader.Get<decimal>(5),
                };
                return log;
            });

            var dbList = dbResult.ToList();
            // Holidays are fetched once for the whole range, and their count is given to every
            // employee alike as Holiday.
            var holidays = new BALHoliday().GetAllHolidays(fiscalYearID, dtFrom, dtTo);

            // Weekend Name values are grouped per UserID, so getTotalWeekends can find an employee
            // once and then test each date against that list.
            var weekends = new BALWeekend().GetWeekends(fiscalYearID, null, null)
                .GroupBy(o => o.UserID)
                .Select(o => new
                {
                    UserID = o.Key,
                    Weekends = o.Select(x => x.Name).ToList()
                }).ToList();
            // Adds the Present, WP and HP totals to the half-day part of Leave, so the worked half
            // of a half-day leave counts as presence. A missing status adds 0. Example: Present
            // 20, WP 2, no HP and a Leave PresentHalfDay of 0.5 give 22.5.
            Func<List<VwStatistic>, decimal> getTotalPresentDays = (list) =>
            {
                decimal presents = list.Where(x => x.Status == "Present").Max(x => (decimal?)x.Total).GetValueOrDefault();
                decimal wp = list.Where(x => x.Status == "WP").Max(x => (decimal?)x.Total).GetValueOrDefault();
                decimal hp = list.Where(x => x.Status == "HP").Max(x => (decimal?)x.Total).GetValueOrDefault();
                decimal leave = list.Where(x => x.Status == "Leave").Max(x => (decimal?)x.PresentHalfDay).GetValueOrDefault();
                return presents + wp + hp + leave;
            };
            // Counts the dates from dtFrom through dtTo whose DayOfWeek name, such as Saturday,
            // appears in the employee's weekend list; an employee with no weekend entries gets 0.
            // With dtFrom on a Monday and dtTo six days later, days is 6, seven dates are checked,
            // and a Saturday-only list gives 1.
            Func<int, long> getTotalWeekends = (uid) =>
            {
                var weekend = weekends.Find(o => o.UserID == uid);
                if (weekend == null) return 0;
                // TotalDays can be fractional when the two values differ in time of day. The i <=
                // days test then stops at the last whole day, so 6.5 runs i from 0 to 6.
                double days = (dtTo - dtFrom).TotalDays;
                long weekendDays = 0;
                for (int i = 0; i <= days; i++)
                {
                    string day = dtFrom.AddDays(i).DayOfWeek.ToString();
                    if (weekend.Weekends.Contains(day))
                        weekendDays++;
                }
                return weekendDays;
            };
            // Since the query also groups by Status, each status occurs at most once in an
            // employee's group, and each Max returns that status's weighted total, or 0 when the
            // status is missing.
            var summary = dbList.GroupBy(o => new
            {
                UserID = o.UserID,
                Name = o.Name,
                DepartmentName = o.DepartmentName
            })
                .Select(o => new VwStatisticSummary()
                {
                    UserID = o.Key.UserID,
                    Name = o.Key.Name,
                    DepartmentName = o.Key.DepartmentName,
                    Absent = o.Where(x => x.Status == "Absent").Max(x => (long?)x.Total).GetValueOrDefault(),
                    Present = getTotalPresentDays(o.ToList()),
                    Leave = o.Where(x => x.Status == "Leave").Max(x => (decimal?)x.Total).GetValueOrDefault(),
                    WeeklyHoliday = getTotalWeekends(o.Key.UserID),
                    Holiday = holidays.Count,
                    TotalDays = daysInMonth,
                }).OrderBy(o => o.Name)
                .ToList();
            return summary;
        }

        /// <summary>
        /// Builds a grid with one header row of weekday names, followed by one row per employee
        /// whose cells hold a short status code for each day. Name and DepartmentName take columns
        /// 0 and 1, and day i of the range goes in column i + 2. The 32 day columns therefore fit
        /// ranges of up to 32 days inclusive.
        /// </summary>
        public DataTable GetMonthlyPresentAbsent(long fiscalYearID, DateTime dtFrom, DateTime dtTo, int? userID, int? departmentID)
        {
            DataTable dt = new DataTable();
            //Set maximum
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("DepartmentName", typeof(string));
            // Cells are addressed by position later, so the generated names Column1 to Column32
            // are not used after this loop.
            for (int i = 1; i <= 32; i++)
            {
                DataColumn dc = new DataColumn("Column" + i, typeof(string));
                dt.Columns.Add(dc);
            }

            // The loops run i from 0 through totalDays, so a range from the 1st to the 30th of a
            // month fills 30 day columns.
            var totalDays = (dtTo - dtFrom).TotalDays;
            var headerRow = dt.NewRow();
            for (int i = 0; i <= totalDays; i++)
            {
                var day = dtFrom.AddDays(i);
                // The ddd format gives the current culture's abbreviated day name. Name and
                // DepartmentName are not set on the header row.
                var dayName = day.ToString("ddd");
                headerRow[i + 2] = dayName;

            }
            dt.Rows.Add(headerRow);
            // IsPresent is 1 when either a check-in or a check-out was recorded, so a single punch
            // on a holiday, weekly holiday or leave day is shown as presence in the grid.
            var dbResult = DbContext.ExecuteList(@"SELECT 
                Name, AttDateTime_ENG, Status, 
                    (CASE WHEN CheckedIn IS NOT NULL OR CheckedOut IS NOT NULL THEN 1 ELSE 0 END) AS IsPresent, T1.HalfDayLeave,
                    T1.DepartmentName, UserID
                FROM VwAttendanceReport T1 
                WHERE FiscalYearID = @FiscalYearID  
                AND DATE(AttDateTime_ENG) BETWEEN DATE(@DateFrom) AND DATE(@DateTo) 
                AND (COALESCE(@UserID, 0) = 0 OR UserID = @UserID) 
                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID) 
                ORDER BY Name ASC",
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                },
                (reader) =>
                {
                    var log = new
                    {
                        Name = reader.Get<string>(0),
                        AttDateTime = reader.Get<DateTime>(1),
                        Status = reader.Get<string>(2),
                        IsPresent = reader.Get<long>(3) == 1,
                        HalfDayLeave = reader.Get<bool>(4),
                        DepartmentName = reader.Get<string>(5),
                        UserID = reader.Get<int>(6)
                    };
                    return log;
                });

            var dbList = dbResult.ToList();

            // Rows are grouped by employee, so two employees with the same name in the same
            // department get a grid row each.
            var groupByUsers = dbList.GroupBy(o => new
            {
                UserID = o.UserID,
                Name = o.Name,
                DepartmentName = o.DepartmentName
            }).ToList();
            // Groups keep the Name order that the query returned, because GroupBy lists groups in
            // order of their first appearance.
            foreach (var g in groupByUsers)
            {
                var row = dt.NewRow();
                row["Name"] = g.Key.Name;
                row["DepartmentName"] = g.Key.DepartmentName;
                for (int i = 0; i <= totalDays; i++)
                {
                    DateTime day = dtFrom.AddDays(i);
                    string status = string.Empty;
                    // The full DateTime values are compared, so a day matches only when the stored
                    // AttDateTime equals dtFrom plus i days exactly. A day with no match leaves
                    // its cell empty.
                    var item = g.FirstOrDefault(o => o.AttDateTime == day);
                    if (item != null)
                    {
                        // Holiday, weekly holiday and leave map to H, W and L, with a P prefix
                        // when a punch exists and 1/2 added for a half-day leave; a half-day leave
                        // with a punch gives PL 1/2. Present, WP and HP map to P, WP and HP, and
                        // any other status, such as Absent, shows A.
                        switch(item.Status)
                        {
                            case "Holiday":
                                status = "H";
                                if (item.IsPresent)
                                    status = "PH";
                                break;
                            case "Weekly holiday":
                                status = "W";
                                if (item.IsPresent)
                                    status = "PW";
                                break;
                            case "Leave":
                                status = "L";
                                if (item.HalfDayLeave)
                                    status = "L 1/2";
                                if(item.IsPresent)
                                {
                                    status = "PL";
                                    if (item.HalfDayLeave)
                                        status = "PL 1/2";
                                }
                                break;
                            case "Present":
                                status = "P";
                                break;
                            case "WP":
                                status = "WP";
                                break;
                            case "HP":
                                status = "HP";
                                break;
                            default:
                                status = "A";
                                break;
                        }
                    }
                    // The i + 2 offset matches the header row, so each code sits under its weekday
                    // name.
                    row[i + 2] = status;
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Lists active employees (Status 1) with their approved overtime minutes summed over the
        /// range, and each allowance whose period lies inside the range. An employee with several
        /// such allowances appears once per allowance. An employee with none appears once with null
        /// allowance fields. OTMinutes is null when no approved overtime falls in the range.
        /// </summary>
        public List<VwSalarySheet> GetSalarySheet(long fiscalYearID, DateTime dtFrom, DateTime dtTo, int? userID, int? departmentID)
        {
            // COALESCE sets WorkingHours to 0 when it is unset, which is what lets the reader take
            // it as a non-nullable double.
            string query = @"SELECT E.UserID, E.EmployeeName, E.DepartmentName, E.Salary, OT.OTMinutes, EAR.AllowanceName, 
                            EAR.AllowanceAmount, COALESCE(E.WorkingHours, 0) AS WorkingHours
                        FROM VwEmployee E
                        LEFT JOIN 
                        (
                            SELECT OT.UserID, SUM(OT.ApprovedMinutes) AS OTMinutes
                            FROM VwApprovedOT OT
                            WHERE OT.FiscalYearID = @FiscalYearID AND DATE(OT.AttDateTime_ENG) BETWEEN DATE(@DateFrom) AND DATE(@DateTo)
                            GROUP BY OT.UserID
                        ) OT ON OT.UserID = E.UserID
                        LEFT JOIN
                        ( 
                            SELECT EAR.UserID, A.AllowanceName, EAR.AllowanceAmount
                            FROM EmployeeAllowanceReport EAR
                            JOIN Allowance A ON A.ID = EAR.AllowanceID
                            WHERE FiscalYearID = @FiscalYearID AND DateFrom >= @DateFrom AND DateTo <= @DateTo
                        ) EAR ON EAR.UserID = E.UserID 
                        WHERE (E.Status = 1)
                        AND (COALESCE(@UserID, 0) = 0 OR E.UserID = @UserID) 
                        AND(COALESCE(@DepartmentID, 0) = 0 OR E.DepartmentID = @DepartmentID) ";

            var dbResult = DbContext.ExecuteList(query,
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                },
                (reader) =>
                {
                    var log = new VwSalarySheet()
                    {
                        UserID = reader.Get<int>(0),
                        EmployeeName = reader.Get<string>(1),
                        DepartmentName = reader.Get<string>(2),
                        Salary = reader.Get<double?>(3),
                        OTMinutes = reader.Get<int?>(4),
                        AllowanceName = reader.Get<string>(5),
                        AllowanceAmount = reader.Get<decimal?>(6),
                        WorkingHours = reader.Get<double>(7)
                    };
                    // The UserID is appended in brackets with no space, so an employee with UserID
                    // 42 is shown as the name followed by [42].
                    log.EmployeeName = log.EmployeeName + "[" + log.UserID + "]";
                    return log;
                });
            return dbResult.ToList();
        }
		
		/// <summary>
		/// Returns raw punch records from Attendance for active employees, with no fiscal-year
		/// filter; a null date leaves that side of the range open. The inner join drops punches
		/// whose UserID has no Employee row, and a missing department gives a null Department. The
		/// SQL has no ORDER BY, so the database decides the row order.
		/// </summary>
		public List<VwAttendanceLog> GetAttendanceLogs(DateTime? dtFrom, DateTime? dtTo, int? userID, int? departmentID)
        {
            var dbResult = DbContext.ExecuteList(@"SELECT 
                    T1.UserID,
                    T2.EmployeeName || ' [' || T1.UserID || ']' AS Name, 
                    T1.AttDateTime,
                    T1.AttDateTime_NPT,
                    T1.InOutMode,
                    T1.VerifyMode,
                    T3.DepartmentName
                FROM Attendance T1
                JOIN Employee T2 ON T2.UserID = T1.UserID
                LEFT JOIN Department T3 ON T3.DepartmentID = T2.DepartmentID
                WHERE T2.Status = 1
                AND (COALESCE(@DateFrom, '') = '' OR DATE(T1.AttDateTime) >= DATE(@DateFrom)) 
                AND (COALESCE(@DateTo, '') = '' OR DATE(T1.AttDateTime) <= DATE(@DateTo)) 
                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID) 
                AND (COALESCE(@DepartmentID, 0) = 0 OR T2.DepartmentID = @DepartmentID)",
                (args) =>
                {
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                },
                (reader) =>
                {
                    var log = new VwAttendanceLog
                    {
                        UserID = reader.Get<int>(0),
                        EmployeeName = reader.Get<string>(1),
                        AttDateTime_ENG = reader.Get<DateTime>(2),
                        AttDateTime_NPT = reader.Get<string>(3),
                        InOutMode = reader.Get<int>(4),
                        VerifyMode = reader.Get<int>(5),
                        Department = reader.Get<string>(6),
                    };
                    if (!Utility.IsNepEnv)
                    {
                        log.AttDateTime_NPT = log.AttDateTime_ENG.ToString("dd/MM/yyyy");
                    }
                    return log;
                });
            return dbResult.ToList();
        }

        /// <summary>
        /// Returns UserID, duty hours, worked time and the half-day flag for every view row in the
        /// fiscal year and optional date range that has a worked time. The query does not compare
        /// WorkedHours with WorkingHours, so all such rows come back.
        /// </summary>
        public List<WorkedLog> GetInsufficientWorkedLogs(long fiscalYearID, DateTime? dtFrom, DateTime? dtTo, int? userID, int? departmentID)
        {
            // The COALESCE(WorkedHours, '') <> '' test drops rows whose worked time is null or
            // empty, and the reader then takes WorkedHours as a non-nullable DateTime.
            var dbResult = DbContext.ExecuteList(@"SELECT T1.UserID, T1.WorkingHours, T1.WorkedHours, T1.HalfDayLeave
                FROM VwAttendanceReport T1
                WHERE COALESCE(WorkedHours, '') <> ''
                AND T1.FiscalYearID = @FiscalYearID
                AND (COALESCE(@DateFrom, '') = '' OR DATE(T1.AttDateTime_ENG) >= DATE(@DateFrom)) 
                AND (COALESCE(@DateTo, '') = '' OR DATE(T1.AttDateTime_ENG) <= DATE(@DateTo)) 
                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID) 
                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID)",
                (args) =>
                {
                    args.Add("@FiscalYearID", fiscalYearID);
                    args.Add("@DateFrom", dtFrom);
                    args.Add("@DateTo", dtTo);
                    args.Add("@UserID", userID);
                    args.Add("@DepartmentID", departmentID);
                },
                (reader) =>
                {
                    var log = new WorkedLog
                    {
                        UserID = reader.Get<int>(0),
                        WorkingHours = reader.Get<int>(1),
                        WorkedHours = reader.Get<DateTime>(2),
                        HalfDayLeave = reader.Get<bool>(3),
                    };
                    return log;
                });
            return dbResult.ToList();
        }
    }
}
