/*
 * Stores device users and their fingerprint templates in SQLite and reads them back. Save writes
 * each user in one shared transaction: it upserts the user row, clears stored templates when
 * asked, writes the new templates and then makes sure a matching Employee row exists.
 * SaveTemplates, DeleteTemplate and AddToEmployee take the caller's transaction and never commit,
 * so their writes commit or roll back with Save's. GetAllDeviceUsers reads a view with one row per
 * user and finger pair and folds it back into one DeviceUser per UserID with its finger list.
 */
namespace dalveRa.BusinessAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SQLite;
    using DataAccess;
    using Entities;

    public class BALDeviceUser : BusinessAccessBase
    {
        /// <summary>
        /// All users share one transaction, so if any user fails, nothing from the call is kept. An
        /// empty list commits an empty transaction.
        /// </summary>
        public void Save(List<DeviceUser> users, bool includeFP)
        {
            SQLiteTransaction trans = null;
            try
            {
                trans = DbContext.BeginTransaction();
                foreach (var user in users)
                {
                    // On a uniqueness conflict, INSERT OR REPLACE deletes the conflicting row and
                    // inserts this one. Saving the same user again therefore replaces the row
                    // instead of failing, provided the table has such a constraint.
                    DbContext.ExecuteNonQuery(trans, @"INSERT OR REPLACE INTO DeviceUser(UserID, Name, Password, Privilege, Enabled) VALUES(@UserID, @Name, @Password, @Privilege, @Enabled)",
                           args =>
                           {
                               args.Add("@UserID", user.UserID);
                               args.Add("@Name", user.Name);
                               args.Add("@Password", user.Password);
                               args.Add("@Privilege", user.Privilege);
                               args.Add("@Enabled", user.Enabled);
                           });
                    // When includeFP is true, every stored template for the user is removed first,
                    // so the stored set ends up equal to user.Fingers. When it is false, stored
                    // templates that the new ones do not replace are kept.
                    if(includeFP)
                        this.DeleteTemplate(trans, user.UserID);
                    
                    // Fingers must not be null. Reading Count on null throws, and the catch below
                    // then rolls back the whole batch.
                    if (user.Fingers.Count > 0)
                    {
                        this.SaveTemplates(trans, user.UserID, user.Fingers);
                    }
                    // This runs for every user, whether or not the user has fingers.
                    this.AddToEmployee(trans, user.UserID, user.Name);
                }

                trans.Commit();
            }
            catch (Exception)
            {
                // trans is still null if BeginTransaction itself threw, and there is nothing to
                // roll back.
                if (trans != null)
                    trans.Rollback();
                throw;
            }
            finally
            {
                // Runs on success and on failure, after the commit or rollback.
                this.DbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Writes one row per finger inside the caller's transaction. An empty list writes nothing.
        /// </summary>
        public void SaveTemplates(SQLiteTransaction trans, int userID, List<UserFinger> fingers)
        {
            foreach (var finger in fingers)
            {
                DbContext.ExecuteNonQuery(trans, @"INSERT OR REPLACE INTO FPTemplate(UserID, FPIndex, Template, TplLength, Flag) VALUES(@UserID, @FPIndex, @Template, @TplLength, @Flag)",
                    args =>
                    {
                        args.Add("@UserID", userID);
                        args.Add("@FPIndex", finger.FPIndex);
                        args.Add("@Template", finger.Template);
                        args.Add("@TplLength", finger.TplLength);
                        args.Add("@Flag", finger.Flag);
                    });
            }
        }

        public void DeleteTemplate(SQLiteTransaction trans, int userID)
        {
            DbContext.ExecuteNonQuery(trans, @"DELETE FROM FPTemplate WHERE UserID = @UserID",
                args =>
                {
                    args.Add("@UserID", userID);
                });
        }

        /// <summary>
        /// If any Employee row has this UserID, the UPDATE renames every such row; otherwise one
        /// new row is inserted. For example, UserID 7 with no employee gets a new row with Status
        /// 1, and a later call renames it. Status is left unchanged on update.
        /// </summary>
        public void AddToEmployee(SQLiteTransaction trans, int userID, string name)
        {
            var sql = "SELECT EmployeeID FROM Employee WHERE UserID = @UserID";
            var emp = DbContext.ExecuteList<long>(trans, sql, args => args.Add("@UserID", userID),
                            reader => reader.Get<long>(0)).ToList();

            if (emp.Count > 0)
            {
                sql = "UPDATE Employee SET EmployeeName = @EmployeeName WHERE UserID = @UserID";
                DbContext.ExecuteNonQuery(trans, sql,
                    args =>
                    {
                        args.Add("@UserID", userID);
                        args.Add("@EmployeeName", name);
                    });
            }
            else
            {
                sql = "INSERT INTO Employee(UserID, EmployeeName, Status) VALUES(@UserID, @EmployeeName, @Status)";
                DbContext.ExecuteNonQuery(trans, sql,
                    args =>
                    {
                        args.Add("@UserID", userID);
                        args.Add("@EmployeeName", name);
                        args.Add("@Status", 1);
                    });
            }
        }

        /// <summary>
        /// COALESCE treats a NULL Enabled as enabled, so only rows whose Enabled is explicitly
        /// false are dropped.
        /// </summary>
        public List<DeviceUser> GetAllDeviceUsers()
        {
            var rows = DbContext.ExecuteList("SELECT UserID, Name, Password, Privilege, Enabled, HasFingers, FPIndex, Template, TplLength, Flag FROM VwDeviceUser WHERE COALESCE(Enabled, 1) = 1",
                        reader =>
                    {
                        var row = new {UserID = reader.Get<int>(0), Name = reader.Get<string>(1),
                                        Password = reader.Get<string>(2), Privilege = reader.Get<int?>(3),
                                        Enabled = reader.Get<bool?>(4), HasFingers = reader.Get<long>(5),
                                        FPIndex = reader.Get<int?>(6), Template = reader.Get<string>(7),
                                        TplLength = reader.Get<int?>(8), Flag = reader.Get<int?>(9)};
                        return row;
                    }).ToList();

            // A user with two fingers arrives as two rows with the same user columns and becomes
            // one DeviceUser with two UserFinger entries. A user whose single row has HasFingers
            // other than 1 gets an empty Fingers list. Groups come out in the order their UserID
            // first appears.
            var users = rows.GroupBy(o => o.UserID).Select(o =>
            {
                    var first = o.FirstOrDefault();

                    // User fields come from the group's first row. Null values fall back to
                    // Privilege 0, Enabled true, and 0 for the finger numbers.
                    var deviceUser = new DeviceUser { UserID = o.Key, Name = first.Name, Password = first.Password, Privilege = first.Privilege ?? 0,
                                                Enabled = first.Enabled ?? true,
                                                Fingers = o.Where(x => x.HasFingers == 1).Select(x => new UserFinger
                                                {
                                                    FPIndex = x.FPIndex ?? 0,
                                                    Template = x.Template,
                                                    Flag = x.Flag ?? 0,
                                                    TplLength = x.TplLength ?? 0
                                                }).ToList()
                                               };
                    return deviceUser;
            }); ;

            return users.ToList();
        }

    }
}
