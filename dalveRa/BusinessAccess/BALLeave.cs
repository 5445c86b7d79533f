/*
 * Manages leave types in the Leave table through the inherited DbContext. It also answers whether
 * a user checked in on a given Nepali date. New leave types are created active, and updates keep
 * their existing Active value.
 */
using System.Collections.Generic;
using System.Linq;
using dalveRa.Core;
using dalveRa.DataAccess;
using System;
using dalveRa.Entities;


namespace dalveRa.BusinessAccess
{
    public class BALLeave : BusinessAccessBase
    {
        /// <summary>
        /// Maps each row by column position and copies the results into a list with Utility.ToList
        /// before returning.
        /// </summary>
        public IEnumerable<Leave> GetLeaves()
        {
            var query = @"SELECT ID, LeaveName, Active, HalfDay FROM Leave";
            var leaves =
                DbContext.ExecuteList(query, reader => new Leave
                                                                {
                                                                    ID = reader.Get<long>(0),
                                                                    LeaveName = reader.Get<string>(1),
                                                                    Active = reader.Get<bool>(2),
                                                                    HalfDay = reader.Get<bool>(3)
                                                                });
            return Utility.ToList(leaves);
        }

        /// <summary>
        /// Reads CheckedIn from the attendance report view for one user on one Nepali date string,
        /// which must match AttDateTime_NPT as stored. A database null becomes an empty string, and
        /// only the first returned row decides the answer. A non-empty value means present, while
        /// no rows or an empty first value mean not present.
        /// </summary>
        public bool IsPresent(string nDate, int userId) {
            var presentQuery = @"SELECT CheckedIn FROM VwAttendanceReport WHERE AttDateTime_NPT = @AttDateTime_NPT AND UserID = @UserID";
            var checkedIns = DbContext.ExecuteList(presentQuery, args =>
            {
                args.Add("@AttDateTime_NPT", nDate);
                args.Add("@UserID", userId);
            }, reader => reader.IsDBNull(0) ? string.Empty : Convert.ToString(reader.GetValue(0))).ToList();
            if (checkedIns.Count > 0) {
                if (checkedIns[0] != string.Empty) return true;
            }
            return false;
        }

        public void Save(Leave model)
        {
            // Active is written as the literal 1 rather than taken from the model, so every new
            // leave type starts active.
            var query = @"INSERT INTO Leave(LeaveName, Active, HalfDay) VALUES(@LeaveName, 1, @HalfDay)";
            DbContext.ExecuteNonQuery(query, args =>
            {
                args.Add("@LeaveName", model.LeaveName);
                args.Add("@HalfDay", model.HalfDay);
            });
        }

        public void Update(Leave model)
        {
            // Leaves Active unchanged. The order of args.Add calls does not matter, because each
            // parameter is bound by name.
            var query = @"UPDATE Leave SET LeaveName = @LeaveName, HalfDay = @HalfDay WHERE ID = @ID";
            DbContext.ExecuteNonQuery(query, args =>
            {
                args.Add("@LeaveName", model.LeaveName);
                args.Add("@ID", model.ID);
                args.Add("@HalfDay", model.HalfDay);
            });
        }

        public void Delete(long id)
        {
            var query = @"DELETE FROM Leave WHERE ID = @ID";
            DbContext.ExecuteNonQuery(query, args =>
                                                 {
                                                     args.Add("@ID", id);
                                                 });
        }
    }
}
