/*
 * Loads one record per row of the VwDashboard view with each employee's name, gender, department
 * and absent and leave counts, mapping columns by position, so the SELECT list order must match
 * the reader indexes in GetDailyStatistics.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using dalveRa.Entities;
using dalveRa.Core;
using dalveRa.DataAccess;

namespace dalveRa.BusinessAccess {
  public class BALDashboard : BusinessAccessBase {
    public List<VwDashboard> GetDailyStatistics() {
      string sql = "SELECT UserID, EmployeeName, Gender, DepartmentName, Absent, Leave FROM VwDashboard";
      var lstItems = DbContext.ExecuteList<VwDashboard>(sql, reader => new VwDashboard() {
        UserID = reader.Get<int>(0),
        EmployeeName = reader.Get<string>(1),
        Gender = reader.Get<string>(2),
        Department = reader.Get<string>(3),
        Absent = reader.Get<long>(4),
        Leave = reader.Get<long>(5)
      });
      return lstItems.ToList();
    }
  }
}
