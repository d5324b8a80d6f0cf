/*
 * Reads and writes user records through the repository's `Database` helper; every SQL text and
 * parameter name comes from `StringTable.DecodeString`. `LoadUsers` asks `BuildUserSelectQuery`
 * for the SELECT, binds the repository ID and an optional user ID, and turns each row into
 * account, security and profile entities wrapped in one user object. The save methods and group
 * checks run on the caller's transaction. Feature flags such as
 * `SupportsMustChangePasswordAtNextLogon` choose both the SQL variant and the parameter list, so
 * the two must change together.
 */
namespace App{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Xml.Serialization;

    using Newtonsoft.Json;

    using Daldevel;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.Utils;

    public partial class UserRepository : RepositoryBase {
        /// <summary>
        /// Returns null when the repository is inactive and an empty array when no row matches. The
        /// type argument must have a constructor taking (account, security, profile) in that order,
        /// because it is built by reflection below.
        /// </summary>
        protected virtual UserEntity[] LoadUsers<UserEntity>(int repositoryID, Guid? userID = null)
        where UserEntity : Daldevel.RemoteDesktopManager.Business.Entities.UserEntity {
            // Callers must handle null here; it is not an empty array.
            if (!this.IsActive) {
                return null;
            }

            // The same `userID` decides both the query's filter and, below, whether the second
            // parameter is bound, so the SQL and the parameters stay in step.
            string sqlArguments = this.BuildUserSelectQuery(userID);
            List<UserEntity> users = new List<UserEntity>();

            using (IDbConnection connection = this.Database.OpenConnection(null, false)) {
                this.Database.OpenConnection(connection);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // The repository ID is bound on every call, filtered or not.
                parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(57128), repositoryID));
                // The user ID goes through `ToDbValue`, as the IDs do in the save methods.
                if (userID != null) {
                    parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(57147), this.Database.ToDbValue(userID.Value, null)));
                }

                // Each returned row yields exactly one user, in the row order the query gives.
                foreach (DataRow userRow in this.Database.ExecuteDataTable(sqlArguments, parameters.ToArray(), connection).Rows) {
                    /*User infos*/
                    UserSecurityEntity userSecurity = UserSecurityEntity.ToEntity(userRow);
                    UserAccountEntity userAccount = UserAccountEntity.ToEntity(userRow);
                    UserProfileEntity userProfile;
                    // A light query does not read profile columns; a blank profile gets only the
                    // security ID, so the three parts still share one ID.
                    if (this.IsLightQuery) {
                        userProfile = new UserProfileEntity();
                        userProfile.ID = userSecurity.ID;
                    }
                    else {
                        userProfile = UserProfileEntity.ToEntity(userRow);
                    }

                    // If the type lacks a matching public constructor, `Activator.CreateInstance`
                    // throws `MissingMethodException` at run time, not at compile time.
                    UserEntity user = (UserEntity)Activator.CreateInstance(typeof(UserEntity), new object[] { userAccount, userSecurity, userProfile });
                    users.Add(user);
                }
            }

            return users.ToArray();
        }

        /// <summary>
        /// The format gets the base SQL as {0}, the user filter as {1} and the table prefix as {2}.
        /// With no `userID`, the filter is empty; with a `userID`, a non-admin keeps the default
        /// base SQL, while an admin gets the alternate base SQL, and both get the filter.
        /// </summary>
        protected virtual string BuildUserSelectQuery(Guid? userID = null) {
            string sql = StringTable.DecodeString(57162);
            string format = StringTable.DecodeString(59258);
            string whereUser = string.Empty;

            if (userID != null) {
                if (this.IsAdmin) {
                    //An admin is allowed to retrieve other users.
                    sql = StringTable.DecodeString(59650);
                }
                // The filter is added for admins and non-admins alike whenever a user ID is given.
                whereUser = StringTable.DecodeString(59677);
            }

            return String.Format(format, sql, whereUser, this.Database.SQLTablePrefix);
        }

        /// <summary>
        /// Returns true when the scalar query returns any non-null value. Both the group's name and
        /// its ID are bound, unlike `GroupIdExists`, which binds only the ID.
        /// </summary>
        protected virtual Boolean GroupExists(GroupInfoEntity group, IDbTransaction transaction) {
            var parameters = new IDbDataParameter[] {
                this.Database.CreateParameter(StringTable.DecodeString(40216), group.Name),
                this.Database.CreateParameter(StringTable.DecodeString(34640), group.ID)
            };

            return this.Database.ExecuteScalar<object>(String.Format(StringTable.DecodeString(59704), this.Database.SQLTablePrefix), transaction, parameters) != null;
        }

        /// <summary>
        /// Same null-means-absent test as `GroupExists`, but only the group ID is bound.
        /// </summary>
        protected virtual Boolean GroupIdExists(GroupInfoEntity group, IDbTransaction transaction) {
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                this.Database.CreateParameter(StringTable.DecodeString(34640), group.ID),
            };

            return this.Database.ExecuteScalar<object>(String.Format(StringTable.DecodeString(59811), this.Database.SQLTablePrefix), transaction, parameters) != null;
        }

        /// <summary>
        /// Both branches bind the same eleven parameters in the same order; the first adds a
        /// twelfth, the must-change-password flag. A column added to one SQL variant needs its
        /// parameter in both lists where it applies. Both timestamps take `DateTime.UtcNow`, and
        /// both user name and user info ID come from `CurrentUser2` through `LeftMax` with 0.
        /// </summary>
        protected virtual void SaveUserAccount(UserEntity user, IDbTransaction transaction) {
            string sql;
            IDbDataParameter[] parameters;
            if (this.SupportsMustChangePasswordAtNextLogon) {
                sql = StringTable.DecodeString(59890);

                parameters = new IDbDataParameter[] {
                    this.Database.CreateParameter(StringTable.DecodeString(34640), this.Database.ToDbValue(user.UserAccount.ID, null)),
                    this.Database.CreateParameter(StringTable.DecodeString(55236), GetDisplayName(user)),
                    this.Database.CreateParameter(StringTable.DecodeString(55255), user.UserAccount.IsTemplate),
                    this.Database.CreateParameter(StringTable.DecodeString(55278), user.UserAccount.Email),
                    this.Database.CreateParameter(StringTable.DecodeString(39598), user.GetMetaData().ToXml()),
                    this.Database.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow),
                    this.Database.CreateParameter(StringTable.DecodeString(46287), SqlValues.LeftMax(CurrentUser2.UserName2, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(46324), SqlValues.LeftMax(CurrentUser2.CurrentUserInfoId, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                    this.Database.CreateParameter(StringTable.DecodeString(37961), SqlValues.LeftMax(CurrentUser2.UserName2, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(37996), SqlValues.LeftMax(CurrentUser2.CurrentUserInfoId, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(55291), user.UserAccount.UserMustChangePasswordAtNextLogon),
                };
            }
            else {
                sql = StringTable.DecodeString(60412);

                parameters = new IDbDataParameter[] {
                    this.Database.CreateParameter(StringTable.DecodeString(34640), this.Database.ToDbValue(user.UserAccount.ID, null)),
                    this.Database.CreateParameter(StringTable.DecodeString(55236), GetDisplayName(user)),
                    this.Database.CreateParameter(StringTable.DecodeString(55255), user.UserAccount.IsTemplate),
                    this.Database.CreateParameter(StringTable.DecodeString(55278), user.UserAccount.Email),
                    this.Database.CreateParameter(StringTable.DecodeString(39598), user.GetMetaData().ToXml()),
                    this.Database.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow),
                    this.Database.CreateParameter(StringTable.DecodeString(46287), SqlValues.LeftMax(CurrentUser2.UserName2, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(46324), SqlValues.LeftMax(CurrentUser2.CurrentUserInfoId, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                    this.Database.CreateParameter(StringTable.DecodeString(37961), SqlValues.LeftMax(CurrentUser2.UserName2, 0)),
                    this.Database.CreateParameter(StringTable.DecodeString(37996), SqlValues.LeftMax(CurrentUser2.CurrentUserInfoId, 0))
                };
            }

            // Only the table prefix is substituted here; the account SQL has no optional
            // fragments.
            int result = this.Database.ExecuteCommand(String.Format(sql, this.Database.SQLTablePrefix), transaction, parameters, -1);
        }

        /// <summary>
        /// Strings are cut with `LeftMax` before binding: names, company and address to 100, phones
        /// and state to 50, country code to 5, culture to 15. The name parameter comes from
        /// `UserSecurity.Name`, not from the profile.
        /// </summary>
        protected virtual void SaveUserProfile(UserEntity user, IDbTransaction transaction) {
            string sql = StringTable.DecodeString(60858);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(34640), this.Database.ToDbValue(user.UserProfile.ID, null)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(36655), this.Database.ToDbValue(user.UserProfile.UserID, null)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(40216), SqlValues.LeftMax(user.UserSecurity.Name, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61322), SqlValues.LeftMax(user.UserProfile.FirstName, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61343), SqlValues.LeftMax(user.UserProfile.LastName, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61362), SqlValues.LeftMax(user.UserProfile.CompanyName, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61387), SqlValues.LeftMax(user.UserProfile.Phone, 50)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61400), SqlValues.LeftMax(user.UserProfile.Fax, 50)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61409), SqlValues.LeftMax(user.UserProfile.State, 50)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61422), SqlValues.LeftMax(user.UserProfile.Address, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61439), SqlValues.LeftMax(user.UserProfile.CountryCode, 5)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61464), SqlValues.LeftMax(user.UserProfile.CountryName, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61489), SqlValues.LeftMax(user.UserProfile.GravatarEmail, 100)));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow));
            parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61518), SqlValues.LeftMax(user.UserProfile.Culture, 15)));

            // Both fragments start empty, so when neither feature is supported, placeholders {1}
            // and {2} expand to nothing and only the base columns are written.
            string sqlOptional1 = string.Empty;
            string sqlOptional2 = string.Empty;

            // Each supported feature adds a fragment to each placeholder and exactly two
            // parameters. If both flags are on, `sqlOptional1` holds both column fragments in
            // order, the second template fragment appears twice in `sqlOptional2`, and four extra
            // parameters are bound.
            if (this.SupportsUserProfileWorkPhones) {
                sqlOptional1 = StringTable.DecodeString(61535);
                sqlOptional2 = StringTable.DecodeString(61580);
                parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61593), SqlValues.LeftMax(user.UserProfile.Workphone, 50)));
                parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61614), SqlValues.LeftMax(user.UserProfile.CellPhone, 50)));
            }

            if (this.SupportsUserProfileJobAndDepartment)
            {
                // This uses `+=`, so it appends after the work-phone fragments rather than
                // replacing them.
                sqlOptional1 += StringTable.DecodeString(61635);
                sqlOptional2 += StringTable.DecodeString(61580);
                parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61680), SqlValues.LeftMax(user.UserProfile.JobTitle, 200)));
                parameters.Add(this.Database.CreateParameter(StringTable.DecodeString(61699), SqlValues.LeftMax(user.UserProfile.Department, 200)));
            }

            // The template takes the table prefix as {0} and the optional fragments as {1} and
            // {2}.
            sql = String.Format(sql, this.Database.SQLTablePrefix, sqlOptional1, sqlOptional2);
            int result = this.Database.ExecuteCommand(sql, transaction, parameters.ToArray(), -1);
        }
    }
}
