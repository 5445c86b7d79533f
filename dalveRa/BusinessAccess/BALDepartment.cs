/*
 * Lists, inserts, updates and deletes rows of the Department table through the inherited
 * DbContext, each as a single statement with no explicit transaction; callers pick rows by
 * DepartmentID.
 */
using System.Linq;
using System.Collections.Generic;
using System.Data.SQLite;
using dalveRa.Entities;
using dalveRa.DataAccess;

namespace dalveRa.BusinessAccess {
  /// <summary>
  /// Department data access
  /// </summary>
  public class BALDepartment : BusinessAccessBase {
    
    /// <summary>
    /// Returns the list of Department
    /// </summary>
    public List<Department> GetDepartments() {
      string sql = "SELECT DepartmentID, DepartmentName FROM Department";
      var lstItems = DbContext.ExecuteList<Department>(sql, reader => new Department() {
        DepartmentID = reader.Get<long>(0),
        DepartmentName = reader.Get<string>(1)
      });
      return lstItems.ToList();
    }

    /// <summary>
    /// Save department
    /// </summary>
    public void Save(Department entity) {
      // No DepartmentID is supplied, so the new row's key comes from the table's own definition
      // and is not written back to the entity.
      string sql = "INSERT INTO Department(DepartmentName) VALUES(@DepartmentName)";
      DbContext.ExecuteNonQuery(sql, args => {
        args.Add("@DepartmentName", entity.DepartmentName);
      });
    }

    /// <summary>
    /// Update department
    /// </summary>
    public void Update(Department entity) {
      // An entity whose DepartmentID matches no row changes nothing.
      string sql = "UPDATE Department SET DepartmentName = @DepartmentName WHERE DepartmentID = @DepartmentID";
      DbContext.ExecuteNonQuery(sql, args => {
        args.Add("@DepartmentName", entity.DepartmentName);
        args.Add("@DepartmentID", entity.DepartmentID);
      });
    }

    /// <summary>
    /// Delete department
    /// </summary>
    public void Delete(long id) {
      // Deleting an ID that matches no row removes nothing.
      string sql = "DELETE FROM Department WHERE DepartmentID = @DepartmentID";
      DbContext.ExecuteNonQuery(sql, args => {
        args.Add("@DepartmentID", id);
      });
    }
  }
}
