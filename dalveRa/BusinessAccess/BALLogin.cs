/*
 * Checks a user name and password against AppUser. On success it fills the returned profile with
 * the current fiscal year, creating a default fiscal year first if none exists. Passwords are
 * stored and compared only as CryptoHelper.ToMd5 output, and ChangePassword writes that same form,
 * so both methods must keep the same hashing call.
 */
using System.Linq;
using dalveRa.Core.Security;
using dalveRa.DataAccess;
using dalveRa.Entities;

namespace dalveRa.BusinessAccess
{
    public class BALLogin : BusinessAccessBase
    {
        public bool Authenticate(string userName, string password, out AppUser profile)
        {
            // An out parameter must be assigned on every path, so profile stays null on each
            // failure and is set only at the end of a success.
            profile = null;

            var user = DbContext.ExecuteList("SELECT ID, UserName, Password FROM AppUser WHERE UserName = @UserName", args => 
                                                                                    args.Add("@UserName", userName),
                                                                                    reader => new AppUser()
                                                                                                   {
                                                                                                       ID = reader.Get<long>(0),
                                                                                                       UserName = reader.Get<string>(1),
                                                                                                       Password = reader.Get<string>(2)
                                                                                                   }).FirstOrDefault();  

            if (user == null)
                return false;

            // Hashing happens only after the user row is found. The ordinal comparison is exact
            // and case-sensitive, so the stored text must match the ToMd5 output character for
            // character.
            var encPwd = CryptoHelper.ToMd5(password);
            if(string.CompareOrdinal(user.Password, encPwd) != 0)
            {
                return false;
            }

            // Stays "N/A", with no fiscal year fields set, if no default year can be read even
            // after SetupFiscalYear. The using block disposes the BALFiscalYear instance
            // afterwards.
            user.FiscalYearName = "N/A";
            using(var fyContext = new BALFiscalYear())
            {
                fyContext.SetupFiscalYear();
                var fiscalYear = fyContext.GetCurrentFiscalYear();
                if (fiscalYear != null)
                {
                    user.FiscalYearID = fiscalYear.ID;
                    user.FiscalYearName = fiscalYear.Name;
                    user.FiscalYearStartDate_ENG = fiscalYear.StartDate_ENG;
                    user.FiscalYearStartDate_NPT = fiscalYear.StartDate_NPT;
                }
            }

            profile = user;
            return true;
        }

        public void ChangePassword(string userName, string newPassword)
        { 
            // Updates by user name without checking the old password; an unknown user name matches
            // no row and changes nothing.
            var encPwd = CryptoHelper.ToMd5(newPassword);
            const string query = "UPDATE AppUser SET Password = @Password WHERE UserName = @UserName";
            DbContext.ExecuteNonQuery(query, args =>
                                                 {
                                                     args.Add("@UserName", userName);
                                                     args.Add("@Password", encPwd);
                                                 });
        }
    }
}
