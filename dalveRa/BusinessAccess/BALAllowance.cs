/*
 * Reads and writes the Allowance table and the EmployeeAllowance table, which links users to
 * allowance amounts, through the DbContext inherited from BusinessAccessBase. The two GetNew
 * methods compute the next ID as one more than the current maximum. The two batch save methods
 * read that ID before opening a transaction, hand consecutive values from it to new rows and run
 * every statement on that transaction. On any failure they roll back and rethrow, and they close
 * the connection in every case. Reads and the single delete run without an explicit transaction.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Collections.Generic;
using dalveRa.Entities;
using dalveRa.DataAccess;

namespace dalveRa.BusinessAccess {
  public class BALAllowance : BusinessAccessBase {
    /// <summary>
    /// Get the new ID for Allowance
    /// </summary>
    public long GetNewID() {
      // COALESCE turns the NULL maximum of an empty table into 0, so an empty table yields 1 and a
      // table whose highest ID is 7 yields 8; the aggregate always returns exactly one row.
      string sql = "SELECT (COALESCE(max(ID), 0) + 1) AS ID FROM Allowance";
      var lstItems = DbContext.ExecuteList<long>(sql, reader => reader.GetInt64(0));
      return lstItems.FirstOrDefault();
    }

    /// <summary>
    /// Get the new ID for EmployeeAllowance
    /// </summary>
    public long GetNewEmployeeAllowanceID() {
      // Same rule as GetNewID, applied to EmployeeAllowance.
      string sql = "SELECT (COALESCE(MAX(ID), 0) + 1) AS ID FROM EmployeeAllowance";
      var lstItems = DbContext.ExecuteList<long>(sql, reader => reader.GetInt64(0));
      return lstItems.FirstOrDefault();
    }

    /// <summary>
    /// GetAllowances
    /// </summary>
    public List<Allowance> GetAllowances() {
      string sql = "SELECT ID, AllowanceName FROM Allowance";
      var lstItems = DbContext.ExecuteList<Allowance>(sql, reader => new Allowance() {
        ID = reader.Get<long>(0),
        AllowanceName = reader.Get<string>(1)
      });
      return lstItems.ToList();
    }

    /// <summary>
    /// Save Allowance
    /// </summary>
    /// <param name="items"></param>
    public void Save(List<Allowance> items) {
      SQLiteTransaction tran = null;
      try {
        string sql = "INSERT OR REPLACE INTO Allowance(ID, AllowanceName) VALUES(@ID, @AllowanceName)";
        // Read before the transaction opens, and new items are numbered upward from it in list
        // order: with a highest ID of 7, two new items get 8 and 9.
        long id = this.GetNewID();
        tran = DbContext.BeginTransaction();
        foreach (var item in items) {
          // Items with a positive ID keep it, so INSERT OR REPLACE overwrites the row with that
          // ID; an assigned ID is written back onto the item, so the caller sees it.
          if (item.ID <= 0)
            item.ID = id++;
          DbContext.ExecuteNonQuery(tran, sql, CommandType.Text, args => {
            args.Add("@ID", item.ID);
            args.Add("@AllowanceName", item.AllowanceName);
          });
        }
        // Commit happens only after every row succeeded; any exception goes to the catch, which
        // undoes the whole batch and rethrows the original exception.
        tran.Commit();
      }
      catch (Exception) {
        if (tran != null) {
          tran.Rollback();
        }
        throw;
      }
      finally {
        DbContext.CloseConnection();
      }
    }

    /// <summary>
    /// Delete Allowance
    /// </summary>
    /// <param name="id"></param>
    public void Delete(long id) {
      string sql = "DELETE FROM Allowance WHERE ID = @ID";
      // Runs without a transaction; an ID with no row deletes nothing, and this statement leaves
      // EmployeeAllowance rows alone.
      DbContext.ExecuteNonQuery(sql, CommandType.Text, args => {
        args.Add("@ID", id);
      });
    }

    /// <summary>
    /// Gets the Employee Allowance list
    /// </summary>
    public List<EmployeeAllowance> GetEmployeeAllowances(int userID) {
      // Every allowance is listed, joined to this user's amount where one exists: for allowances 1
      // and 2 with a saved amount only for 1, the rows are (1, name, amount) and (2, name, NULL).
      // The user filter is applied inside the subquery, before the outer join, so other users'
      // amounts never attach.
      string sql = @"SELECT 
                                        A.ID,
                                        A.AllowanceName,
                                        EA.AllowanceAmount 
                                    FROM 
                                    Allowance A
                                    LEFT JOIN
                                    (
                                        SELECT
                                            A.ID,
                                            EA.UserID,
                                            EA.AllowanceAmount 
                                        FROM Allowance A
                                        JOIN EmployeeAllowance EA ON EA.AllowanceID = A.ID
                                        WHERE EA.UserID = @UserID
                                    ) EA ON A.ID = EA.ID";
      // The nullable decimal keeps the NULL of an unassigned allowance apart from a zero amount,
      // and UserID is filled from the argument because the query does not return it.
      var lstItems = DbContext.ExecuteList<EmployeeAllowance>(sql, args => args.Add("@UserID", userID), reader => new EmployeeAllowance() {
        AllowanceID = reader.Get<long>(0),
        AllowanceName = reader.Get<string>(1),
        AllowanceAmount = reader.Get<decimal?>(2),
        UserID = userID
      });
      return lstItems.ToList();
    }

    /// <summary>
    /// Save Employee Allowance
    /// </summary>
    /// <param name="items"></param>
    public void SaveEmployeeAllowances(List<EmployeeAllowance> items) {
      SQLiteTransaction tran = null;
      try {
        string sql = @"INSERT OR REPLACE INTO EmployeeAllowance(ID, UserID, AllowanceID, AllowanceAmount) 
                            VALUES(COALESCE((SELECT ID FROM EmployeeAllowance WHERE UserID = @UserID AND AllowanceID = @AllowanceID), @ID), @UserID, @AllowanceID, @AllowanceAmount)";
        // Same order as Save: the next ID is read first, then the transaction opens.
        long id = this.GetNewEmployeeAllowanceID();
        tran = DbContext.BeginTransaction();
        //for selected items
        var lstItems = items.Where(o => o.Selected).ToList();
        // Only items marked Selected are written here.
        foreach (var item in lstItems) {
          if (item.AllowanceID <= 0)
            item.AllowanceID = id++;
          DbContext.ExecuteNonQuery(tran, sql, CommandType.Text, args => {
            // The user's own row for this allowance keeps its ID; a new row takes the next one.
            args.Add("@ID", id++);
            args.Add("@UserID", item.UserID);
            args.Add("@AllowanceID", item.AllowanceID);
            args.Add("@AllowanceAmount", item.AllowanceAmount);
          });
        }
        //for unselected alowances
        var lstUnselected = items.Where(o => !o.Selected && o.AllowanceID > 0).ToList();

        // Unselected items with a positive AllowanceID lose this user's row for that allowance,
        // inside the same transaction as the writes, so the writes and deletes commit or roll back
        // together.
        foreach (var item in lstUnselected) {
          sql = "DELETE FROM EmployeeAllowance WHERE UserID = @UserID AND AllowanceID = @AllowanceID";
          DbContext.ExecuteNonQuery(tran, sql, args => { args.Add("@UserID", item.UserID); args.Add("@AllowanceID", item.AllowanceID); });
        }
        // Reached only if every insert and delete succeeded.
        tran.Commit();
      }
      catch (Exception) {
        if (tran != null) {
          tran.Rollback();
        }
        throw;
      }
      finally {
        DbContext.CloseConnection();
      }
    }
  }
}
