/*
 * Lists overtime for approval and saves approval decisions. GetNotApprovedOTForApproval reads
 * pending overtime at or above a threshold taken from the settings. GetApprovedOTForEdit reads
 * overtime that is already approved, together with its OT row ID and approved minutes. Both apply
 * the same optional filters, format times as HH:MM and, when Utility.IsNepEnv is false, replace
 * AttDateTime_NPT with the English date. SaveOT writes the decisions back in one transaction:
 * items carrying an ID (as returned by GetApprovedOTForEdit) update that row, and all others
 * insert a new one.
 */
namespace dalveRa.BusinessAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SQLite;

    using DataAccess;
    using Entities;
    using Core;
    using Common;

    public class BALOT : BusinessAccessBase
    {
        /// <summary>
        /// Only fiscalYearID is always applied. A null or 0 userID or departmentID, a null or empty
        /// gender, and a null date each switch that filter off.
        /// </summary>
        public List<VwOTApproval> GetNotApprovedOTForApproval(long fiscalYearID, int? userID, long? departmentID, string gender, DateTime? dateFrom, DateTime? dateTo)
        {
            // OT and the OT_MINUTES threshold are in minutes; the query multiplies OT by 60 to get
            // seconds for time(). For example, OT 95 becomes time(5700, 'unixepoch') = 01:35:00,
            // which is shown as "01:35". Rows below the threshold are left out.
            int otMinutes = AppSettings.Get<int>("OT_MINUTES");
            // Each COALESCE(@X, 0) = 0 test turns a NULL parameter into 0, which makes the OR true
            // and switches that filter off; passing 0 has the same effect. Dates are compared with
            // DATE(), so a dateTo that includes a time of day still covers every record on that
            // day. The LEFT JOIN keeps rows that have no department, with a null DepartmentName.
            var sql = @"SELECT 
                                    UserID,
                                    DepartmentName,
                                    Name,
                                    AttDateTime_ENG,
                                    AttDateTime_NPT,
                                    strftime('%H:%M', CheckedIn) AS IN_TIME,
                                    strftime('%H:%M', CheckedOut) AS OUT_TIME,   
                                    strftime('%H:%M', workedhours) as ATT_HOURS,
                                    strftime('%H:%M', time(OT * 60, 'unixepoch')) as OT_HOURS,
                                    WorkingHours
                                FROM VwNotApprovedOT T1
                                LEFT JOIN Department T2 ON T2.DepartmentID = T1.DepartmentID
                                WHERE OT >= @OT
                                AND T1.FiscalYearID = @FiscalYearID 
                                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID) 
                                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID) 
                                AND (COALESCE(@Gender, '') = '' OR T1.Gender = @Gender) 
                                AND (COALESCE(@DateFrom, 0) = 0 OR  DATE(T1.AttDateTime_ENG) >= DATE(@DateFrom))
                                AND (COALESCE(@DateTo, 0) = 0 OR  DATE(T1.AttDateTime_ENG) <= DATE(@DateTo))
                                ORDER BY Name";
            var rows = DbContext.ExecuteList(sql, args =>
                                                    {
                                                        args.Add("@OT", otMinutes);
                                                        args.Add("@FiscalYearID", fiscalYearID);
                                                        args.Add("@UserID", userID);
                                                        args.Add("@DepartmentID", departmentID);
                                                        args.Add("@Gender", gender);
                                                        args.Add("@DateFrom", dateFrom);
                                                        args.Add("@DateTo", dateTo);
                                                    }, reader =>
                                                        {
                                                            // The reader positions follow the column order of
                                                            // the SELECT. Adding or reordering columns means
                                                            // changing these indexes to match.
                                                            var em = new VwOTApproval
                                                            {
                                                                UserID = reader.Get<int>(0),
                                                                Department = reader.Get<string>(1),
                                                                Name = reader.Get<string>(2),
                                                                AttDateTime_ENG = reader.Get<DateTime>(3), 
                                                                AttDateTime_NPT = reader.Get<string>(4),
                                                                InTime = reader.Get<string>(5),
                                                                OutTime = reader.Get<string>(6),
                                                                AttHours = reader.Get<string>(7),
                                                                OTHours = reader.Get<string>(8),
                                                                DutyHours = reader.Get<int?>(9)
                                                            };
                                                            // For pending overtime, the permitted value starts
                                                            // at the full overtime that was worked. The approver
                                                            // edits down from there.
                                                            em.OTPermit = em.OTHours;
                                                            // The "/" in a custom .NET date format is the
                                                            // current culture's date separator. The text
                                                            // therefore shows day, month and four-digit year
                                                            // joined by that separator.
                                                            if (!Utility.IsNepEnv)
                                                            {
                                                                em.AttDateTime_NPT = em.AttDateTime_ENG.ToString("dd/MM/yyyy");
                                                            }
                                                            return em;
                                                        });
            return rows.ToList();
        }

        /// <summary>
        /// Unlike the pending list, this list has no minimum-overtime threshold: every approved
        /// record in the fiscal year that passes the filters is returned. The filter parameters
        /// behave as in GetNotApprovedOTForApproval.
        /// </summary>
        public List<VwOTApproval> GetApprovedOTForEdit(long fiscalYearID, int? userID, long? departmentID, string gender, DateTime? dateFrom, DateTime? dateTo)
        {
            var sql = @"SELECT                                    
                                    UserID,
                                    DepartmentName,
                                    Name,
                                    AttDateTime_ENG,
                                    AttDateTime_NPT,
                                    strftime('%H:%M', CheckedIn) AS IN_TIME,
                                    strftime('%H:%M', CheckedOut) AS OUT_TIME,   
                                    strftime('%H:%M', workedhours) as ATT_HOURS,
                                    strftime('%H:%M', time(OT * 60, 'unixepoch')) as OT_HOURS,
                                    WorkingHours,
                                    ID,
                                    ApprovedMinutes
                                FROM VwApprovedOT T1
                                LEFT JOIN Department T2 ON T2.DepartmentID = T1.DepartmentID
                                WHERE T1.FiscalYearID = @FiscalYearID 
                                AND (COALESCE(@UserID, 0) = 0 OR T1.UserID = @UserID) 
                                AND (COALESCE(@DepartmentID, 0) = 0 OR T1.DepartmentID = @DepartmentID) 
                                AND (COALESCE(@Gender, '') = '' OR T1.Gender = @Gender) 
                                AND (COALESCE(@DateFrom, 0) = 0 OR  DATE(T1.AttDateTime_ENG) >= DATE(@DateFrom))
                                AND (COALESCE(@DateTo, 0) = 0 OR  DATE(T1.AttDateTime_ENG) <= DATE(@DateTo))
                                ORDER BY Name";

            var rows = DbContext.ExecuteList(sql, args =>
            {
                args.Add("@FiscalYearID", fiscalYearID);
                args.Add("@UserID", userID);
                args.Add("@DepartmentID", departmentID);
                args.Add("@Gender", gender);
                args.Add("@DateFrom", dateFrom);
                args.Add("@DateTo", dateTo);
            }, reader =>
            {
                var em = new VwOTApproval
                {
                    UserID = reader.Get<int>(0),
                    Department = reader.Get<string>(1),
                    Name = reader.Get<string>(2),
                    AttDateTime_ENG = reader.Get<DateTime>(3),
                    AttDateTime_NPT = reader.Get<string>(4),
                    InTime = reader.Get<string>(5),
                    OutTime = reader.Get<string>(6),
                    AttHours = reader.Get<string>(7),
                    OTHours = reader.Get<string>(8),
                    DutyHours = reader.Get<int?>(9),
                    ID = reader.Get<long>(10)
                };
                // OTPermit here shows the approved minutes, not the worked overtime in OTHours.
                // For example, 135 approved minutes becomes "02:15".
                int otMinutes = reader.Get<int>(11);
                TimeSpan appOt = TimeSpan.FromMinutes(otMinutes);
                // TimeSpan.Hours is only the hour part within a day, so 1500 minutes (1 day 1
                // hour) is formatted as "01:00".
                em.OTPermit =  String.Format("{0:D2}:{1:D2}", appOt.Hours, appOt.Minutes);
                if (!Utility.IsNepEnv)
                {
                    em.AttDateTime_NPT = em.AttDateTime_ENG.ToString("dd/MM/yyyy");
                }
                return em;
            });
            return rows.ToList();
        }

        /// <summary>
        /// Items are handled in list order inside one transaction. An ID greater than 0 means
        /// update, and 0 or a negative ID means insert.
        /// </summary>
        public void SaveOT(List<OTApproval> items)
        {
            SQLiteTransaction trans = null;
            try
            {
                trans = DbContext.BeginTransaction();
                foreach (var item in items)
                {
                    if (item.ID > 0)
                    {
                        // Every listed column is overwritten from the item, including UserID and
                        // AttDateTime_ENG, and not only the approval fields.
                        var sql = @"UPDATE OT SET
                                    UserID = @UserID, 
                                    AttDateTime_ENG = @AttDateTime_ENG, 
                                    ApprovedMinutes = @ApprovedMinutes, 
                                    ApprovedDateTime_ENG = @ApprovedDateTime_ENG, 
                                    ApprovedDateTime_NPT = @ApprovedDateTime_NPT
                                    WHERE ID = @ID";
                        DbContext.ExecuteNonQuery(trans, sql,
                                                    (args) =>
                                                    {
                                                        args.Add("@ID", item.ID);
                                                        args.Add("@UserID", item.UserID);
                                                        args.Add("@AttDateTime_ENG", item.AttDateTime_ENG);
                                                        args.Add("@ApprovedMinutes", item.ApprovedMinutes);
                                                        args.Add("@ApprovedDateTime_ENG", item.ApprovedDateTime_ENG);
                                                        args.Add("@ApprovedDateTime_NPT", item.ApprovedDateTime_NPT);
                                                    });
                    }
                    else
                    {
                        // The new row's ID is assigned by the database. item.ID is not updated, so
                        // saving the same item again inserts a second row.
                        var sql = @"INSERT INTO OT (UserID, AttDateTime_ENG, ApprovedMinutes, ApprovedDateTime_ENG, ApprovedDateTime_NPT)
                            VALUES(@UserID, @AttDateTime_ENG, @ApprovedMinutes, @ApprovedDateTime_ENG, @ApprovedDateTime_NPT)";
                        DbContext.ExecuteNonQuery(trans, sql,
                                                    (args) =>
                                                    {
                                                        args.Add("@UserID", item.UserID);
                                                        args.Add("@AttDateTime_ENG", item.AttDateTime_ENG);
                                                        args.Add("@ApprovedMinutes", item.ApprovedMinutes);
                                                        args.Add("@ApprovedDateTime_ENG", item.ApprovedDateTime_ENG);
                                                        args.Add("@ApprovedDateTime_NPT", item.ApprovedDateTime_NPT);
                                                    });
                    }
                }

                // Commits only after every item has been written, so either all approvals are
                // stored or none.
                trans.Commit();
            }
            catch (Exception)
            {
                // trans is null if BeginTransaction threw, and then there is nothing to roll back.
                if (trans != null)
                    trans.Rollback();
                throw;
            }
            finally
            {
                // Runs after the commit or the rollback, on both success and failure.
                this.DbContext.CloseConnection();
            }
        }
    }
}
