/*
 * Reads and writes employee rows in a SQLite database through DbContext. Each read sends SQL text,
 * an optional callback that binds named parameters, and a reader callback that maps columns by
 * position into an Employee, so the SELECT column order and the Get indexes must stay in step.
 * Queries on VwEmployee fill the department, gender and pay fields, while queries on the Employee
 * table fill only the basic fields. Save, Update and Delete each run one statement, and Update and
 * Delete are keyed by EmployeeID.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using dalveRa.DataAccess;
using dalveRa.Entities;

namespace dalveRa.BusinessAccess
{
    public class BALEmployee : BusinessAccessBase
    {
        /// <summary>
        /// Gets the list of all employees.
        /// </summary>
        public List<Employee> GetAllEmployees()
        {
            // Reads from the VwEmployee view rather than the Employee table, so department name,
            // gender, working hours, salary and the part-time flag are available, and rows come
            // back sorted by name. The column order here is the index order that the reader
            // callback below relies on.
            var sql = @"SELECT E.UserID, E.EmployeeID, E.EmployeeName, E.JoinDate_ENG, E.JoinDate_NPT, E.Photo, E.Status, 
                                E.DepartmentID, E.DepartmentName, E.Gender, E.WorkingHours, E.Salary, E.PartTime
                                FROM VwEmployee E 
                                ORDER BY E.EmployeeName";

            var list = DbContext.ExecuteList(sql, reader => {
                var employee = new Employee
                {
                    UserID = reader.Get<int>(0),
                    EmployeeID = reader.Get<long>(1),
                    EmployeeName = reader.Get<string>(2),
                    JoinDate_ENG = reader.Get<DateTime>(3),
                    JoinDate_NPT = reader.Get<string>(4),
                    Photo = reader.Get<string>(5),
                    Status = reader.Get<int>(6),
                    DepartmentID = reader.Get<long?>(7),
                    DepartmentName = reader.Get<string>(8),
                    Gender = reader.Get<string>(9),
                    WorkingHours = reader.Get<double?>(10),
                    Salary = reader.Get<double?>(11),
                    PartTime = reader.Get<bool?>(12),
                };
                // When IsNepEnv is false, the stored JoinDate_NPT is ignored and replaced with the
                // English join date. For example, a JoinDate_ENG of 5 April 2023 becomes
                // "05/04/2023", with the slash taken from the current culture's date separator.
                if (!Core.Utility.IsNepEnv)
                {
                    employee.JoinDate_NPT = employee.JoinDate_ENG.ToString("dd/MM/yyyy");
                }
                return employee;
            });
            
            return list.ToList();
        }

        /// <summary>
        /// Gets the list of active employee.
        /// </summary>
        public List<Employee> GetAllActiveEmployees(int? userID)
        {
            // Only rows with Status = 1 are returned. A null or 0 userID makes IFNULL yield 0 and
            // skips the user filter, so every active employee is listed, while any other value
            // narrows the result to that user. This query reads the Employee table, so the
            // department and pay fields stay unset.
            var list = DbContext.ExecuteList("SELECT UserID, EmployeeID, EmployeeName, JoinDate_ENG, JoinDate_NPT, Photo, Status FROM Employee WHERE Status = 1 AND (IFNULL(@UserID, 0) = 0 OR UserID = @UserID) ORDER BY EmployeeName"
                , args => args.Add("@UserID", userID), reader => {
                    var employee =  new Employee
                    {
                        UserID = reader.Get<int>(0),
                        EmployeeID = reader.Get<long>(1),
                        EmployeeName = reader.Get<string>(2),
                        JoinDate_ENG = reader.Get<DateTime>(3),
                        JoinDate_NPT = reader.Get<string>(4),
                        Photo = reader.Get<string>(5),
                        Status = reader.Get<int>(6)
                    };
                    // Applies the same Nepali-date override as GetAllEmployees.
                    if (!Core.Utility.IsNepEnv)
                    {
                        employee.JoinDate_NPT = employee.JoinDate_ENG.ToString("dd/MM/yyyy");
                    }
                    return employee;
                });

            return list.ToList();
        }

        public List<Employee> GetAllEmployees(string name, int? userID, DateTime? joinDate, int? deptID)
        {
            // Each filter is skipped when its argument is empty: a null or empty name, a null
            // joinDate, or a null or 0 deptID. The name is matched as a substring through LIKE
            // '%name%'. For userID, COALESCE turns only null into ''; a 0 stays a number, which
            // SQLite never treats as equal to '', so 0 filters on UserID = 0. The join date is
            // compared with = and no DATE() call, so it matches only the value exactly as stored.
            var list = DbContext.ExecuteList("SELECT UserID, EmployeeID, EmployeeName, JoinDate_ENG, JoinDate_NPT, Photo, Status, DepartmentID, DepartmentName, Gender, WorkingHours, Salary, PartTime FROM VwEmployee WHERE (COALESCE(@EmployeeName, '') = '' OR EmployeeName LIKE '%' || @EmployeeName || '%') AND (COALESCE(@UserID, '') = '' OR UserID = @UserID) AND (COALESCE(@JoinDate_ENG, '') = '' OR JoinDate_ENG = @JoinDate_ENG) AND (COALESCE(@DeptID, 0) = 0 OR DepartmentID = @DeptID) ORDER BY EmployeeName"
                , args =>
                {
                    args.Add("@EmployeeName", name);
                    args.Add("@UserID", userID);
                    args.Add("@JoinDate_ENG", joinDate);
                    args.Add("@DeptID", deptID);
                }, reader => {
                    var employee = new Employee
                    {
                        UserID = reader.Get<int>(0),
                        EmployeeID = reader.Get<long>(1),
                        EmployeeName = reader.Get<string>(2),
                        JoinDate_ENG = reader.Get<DateTime>(3),
                        JoinDate_NPT = reader.Get<string>(4),
                        Photo = reader.Get<string>(5),
                        Status = reader.Get<int>(6),
                        DepartmentID= reader.Get<long?>(7),
                        DepartmentName= reader.Get<string>(8),
                        Gender= reader.Get<string>(9),
                        WorkingHours= reader.Get<double?>(10),
                        Salary = reader.Get<double?>(11),
                        PartTime= reader.Get<bool?>(12)
                    };
                    if (!Core.Utility.IsNepEnv)
                    {
                        employee.JoinDate_NPT = employee.JoinDate_ENG.ToString("dd/MM/yyyy");
                    }
                    return employee;
                });

            return list.ToList();
        }

        public List<Employee> GetEmployeeUsers()
        {
            // Lists active employees that have a linked user, excluding null and 0 UserIDs. Only
            // UserID and EmployeeName are filled in on each result.
            var list = DbContext.ExecuteList("SELECT UserID, EmployeeName FROM Employee WHERE Status = 1 AND COALESCE(UserID, 0) <> 0"
                , reader => {
                    var employee = new Employee
                    {
                        UserID = reader.Get<int>(0),
                        EmployeeName = reader.Get<string>(1)
                    };
                    return employee;
                });

            return list.ToList();
        }

        public void Save(Employee model)
        {
            // Photo is always written as NULL and EmployeeID is not bound, so the insert takes
            // neither value from the model.
            DbContext.ExecuteNonQuery(@"INSERT INTO Employee(UserID, EmployeeName, JoinDate_ENG, JoinDate_NPT, Photo, Status, Salary, WorkingHours, PartTime, DepartmentID, Gender)VALUES(@UserID, @EmployeeName, @JoinDate_ENG, @JoinDate_NPT, NULL, @Status, @Salary, @WorkingHours, @PartTime, @DepartmentID, @Gender)"
                , args =>
                {
                    args.Add("@UserID", model.UserID);
                    args.Add("@EmployeeName", model.EmployeeName);
                    args.Add("@JoinDate_ENG", model.JoinDate_ENG);
                    args.Add("@JoinDate_NPT", model.JoinDate_NPT);
                    args.Add("@Status", model.Status);
                    args.Add("@Salary", model.Salary);
                    args.Add("@WorkingHours", model.WorkingHours);
                    args.Add("@PartTime", model.PartTime);
                    args.Add("@DepartmentID", model.DepartmentID);
                    args.Add("@Gender", model.Gender);
                });
        }

        public void Update(Employee model)
        {
            // Rows are matched by EmployeeID. Photo is not in the SET list, so an existing photo
            // is kept. The affected-row count is not read, so an EmployeeID with no matching row
            // changes nothing and gives no signal.
            DbContext.ExecuteNonQuery("UPDATE Employee SET UserID = @UserID, EmployeeName = @EmployeeName, JoinDate_ENG = @JoinDate_ENG, JoinDate_NPT = @JoinDate_NPT, Status = @Status, Salary = @Salary, WorkingHours = @WorkingHours, PartTime = @PartTime, DepartmentID = @DepartmentID, Gender = @Gender WHERE EmployeeID = @EmployeeID"
                , args =>
                {
                    args.Add("@UserID", model.UserID);
                    args.Add("@EmployeeName", model.EmployeeName);
                    args.Add("@JoinDate_ENG", model.JoinDate_ENG);
                    args.Add("@JoinDate_NPT", model.JoinDate_NPT);
                    args.Add("@EmployeeID", model.EmployeeID);
                    args.Add("@Status", model.Status);
                    args.Add("@Salary", model.Salary);
                    args.Add("@WorkingHours", model.WorkingHours);
                    args.Add("@PartTime", model.PartTime);
                    args.Add("@DepartmentID", model.DepartmentID);
                    args.Add("@Gender", model.Gender);
                });
        }

        public void Delete(long id)
        {
            // Removes the single Employee row with this EmployeeID; an unknown id removes nothing.
            DbContext.ExecuteNonQuery("DELETE FROM Employee WHERE EmployeeID = @EmployeeID", args => args.Add("@EmployeeID", id));
        }
    }
}
