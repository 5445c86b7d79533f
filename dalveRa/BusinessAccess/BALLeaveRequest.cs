/*
 * Lists, creates, changes and removes employee leave records. Reads come from the VwEmployeeLeave
 * view and writes go to the EmployeeLeave table. Each record holds its date range twice, as
 * English DateTime values and as Nepali date strings. When Utility.IsNepEnv is false, the listing
 * replaces the Nepali strings with formatted English dates, so callers can show the same pair of
 * fields in either setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dalveRa.Core;
using dalveRa.DataAccess;
using dalveRa.Entities;

namespace dalveRa.BusinessAccess
{
    public class BALLeaveRequest : BusinessAccessBase
    {
        /// <summary>
        /// Only fiscalYearID is required. Any other filter is switched off by passing null, and
        /// userID or leaveID also by passing 0: COALESCE turns null into 0, and the "= 0 OR" branch
        /// then matches every row. Results come back ordered by employee name.
        /// </summary>
        public IEnumerable<VwEmployeeLeave> GetLeaveRequests(long fiscalYearID, int? userID, int? leaveID, DateTime? leaveFrom, DateTime? leaveTo)
        {
            var query = @"SELECT T1.ID, T1.UserID, T1.LeaveID, T1.LeaveDateFrom_ENG, T1.LeaveDateTo_ENG, T1.LeaveDateFrom_NPT, 
                            T1.LeaveDateTo_NPT, T1.LeaveName, T1.EmployeeName, T1.FiscalYearID
                            FROM VwEmployeeLeave T1
                            WHERE T1.FiscalYearID = @FiscalYearID AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID)
                            AND (COALESCE(@LeaveID, 0) = 0 OR T1.LeaveID = @LeaveID)
                            AND (COALESCE(@LeaveFrom, 0) = 0 OR  DATE(T1.LeaveDateFrom_ENG) >= DATE(@LeaveFrom))
                            AND (COALESCE(@LeaveTo, 0) = 0 OR  DATE(T1.LeaveDateTo_ENG) <= DATE(@LeaveTo))
                            ORDER BY T1.EmployeeName ";
            // DATE() drops the time part on both sides of each comparison. The two bounds test
            // different columns: leaveFrom limits the start date and leaveTo limits the end date.
            // With both set, only requests lying wholly inside the range are returned.
            var leaveRequests = DbContext.ExecuteList(query, args =>
            {
                args.Add("@FiscalYearID", fiscalYearID);
                args.Add("@UserID", userID);
                args.Add("@LeaveID", leaveID);
                args.Add("@LeaveFrom", leaveFrom);
                args.Add("@LeaveTo", leaveTo);
            }, reader =>
                   {
                       var rp = new VwEmployeeLeave
                       {
                           ID = reader.Get<long>(0),
                           UserID = reader.Get<int>(1),
                           LeaveID = reader.Get<int>(2),
                           LeaveDateFrom_ENG = reader.Get<DateTime>(3),
                           LeaveDateTo_ENG = reader.Get<DateTime>(4),
                           LeaveDateFrom_NPT = reader.Get<string>(5),
                           LeaveDateTo_NPT = reader.Get<string>(6),
                           LeaveName = reader.Get<string>(7),
                           EmployeeName = reader.Get<string>(8),
                           FiscalYearID = reader.Get<long>(9),
                       };
                       // The '/' in the format string is the current culture's date separator. For
                       // example, day 5 of month 3 becomes "05/03/" followed by the four-digit
                       // year under a culture that uses '/', and "05-03-" under one that uses '-'.
                       if (!Utility.IsNepEnv)
                       {
                           rp.LeaveDateFrom_NPT = rp.LeaveDateFrom_ENG.ToString("dd/MM/yyyy");
                           rp.LeaveDateTo_NPT = rp.LeaveDateTo_ENG.ToString("dd/MM/yyyy");
                       }
                       return rp;
                   });
            // Copies the mapped rows into a list, so the caller gets results that no longer depend
            // on the reader.
            return Utility.ToList(leaveRequests);
        }

        public void Save(EmployeeLeave model)
        {
            // The database assigns the ID. Both date forms are stored exactly as the model gives
            // them, with no conversion between English and Nepali dates here.
            var query = @"INSERT INTO EmployeeLeave(FiscalYearID, UserID, LeaveID, LeaveDateFrom_ENG, LeaveDateTo_ENG, LeaveDateFrom_NPT, LeaveDateTo_NPT)
                                VALUES(@FiscalYearID ,@UserID, @LeaveID, @LeaveDateFrom_ENG, @LeaveDateTo_ENG, @LeaveDateFrom_NPT, @LeaveDateTo_NPT)";
            DbContext.ExecuteNonQuery(query, args =>
            {
                args.Add("@FiscalYearID", model.FiscalYearID);
                args.Add("@UserID", model.UserID);
                args.Add("@LeaveID", model.LeaveID);
                args.Add("@LeaveDateFrom_ENG", model.LeaveDateFrom_ENG);
                args.Add("@LeaveDateTo_ENG", model.LeaveDateTo_ENG);
                args.Add("@LeaveDateFrom_NPT", model.LeaveDateFrom_NPT);
                args.Add("@LeaveDateTo_NPT", model.LeaveDateTo_NPT);
            });
        }

        public void Update(EmployeeLeave model)
        {
            // Rewrites every column of the row matched by ID, so any field left unset on the model
            // replaces the stored value with the model's default.
            var query = @"UPDATE EmployeeLeave SET FiscalYearID = @FiscalYearID, UserID = @UserID, LeaveID = @LeaveID, LeaveDateFrom_ENG = @LeaveDateFrom_ENG,
                                LeaveDateTo_ENG = @LeaveDateTo_ENG, LeaveDateFrom_NPT = @LeaveDateFrom_NPT, LeaveDateTo_NPT = @LeaveDateTo_NPT
                                WHERE ID = @ID";
            DbContext.ExecuteNonQuery(query, args =>
            {
                args.Add("@FiscalYearID", model.FiscalYearID);
                args.Add("@UserID", model.UserID);
                args.Add("@LeaveID", model.LeaveID);
                args.Add("@LeaveDateFrom_ENG", model.LeaveDateFrom_ENG);
                args.Add("@LeaveDateTo_ENG", model.LeaveDateTo_ENG);
                args.Add("@LeaveDateFrom_NPT", model.LeaveDateFrom_NPT);
                args.Add("@LeaveDateTo_NPT", model.LeaveDateTo_NPT);
                args.Add("@ID", model.ID);
            });
        }

        public void Delete(long id)
        {
            var query = @"DELETE FROM EmployeeLeave WHERE ID = @ID";
            DbContext.ExecuteNonQuery(query, args =>
                                                 {
                                                     args.Add("@ID", id);
                                                 });
        }
    }
}
