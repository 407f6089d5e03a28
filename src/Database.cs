/*
 * Wraps an Access database reached through OLE DB, with nested static classes for the SignIn
 * table, for the Finger table and its DBInfo date, and for schema and version upkeep. The static
 * constructor reads the provider and data source from app.config before any connection string is
 * built, and every method depends on it. Each write method opens a connection, begins a
 * transaction, binds one command to both and passes that command to an internal worker, which sets
 * the SQL and parameters. The wrapper then commits, or rolls back on OleDbException. Readers fill
 * a DataTable through a data adapter and return null when anything throws.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace SignIn
{
    /// <summary>
    /// Static data-access layer over the local Access database; every public method opens its own
    /// connection and closes it before returning.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Both settings stay empty until the static constructor fills them from app.config;
        /// nothing else writes them.
        /// </summary>
        private static string config_providerName = "";
        private static string config_connectionString = "";
        /// <summary>
        /// A 32-bit process (pointer size 4) gets the Jet 4.0 provider; a 64-bit process gets ACE
        /// 12.0, since Jet has no 64-bit build.
        /// </summary>
        public static string defaultProviderName = IntPtr.Size == 4 ? "Microsoft.Jet.OLEDB.4.0" : "Microsoft.ACE.OLEDB.12.0";
        /// <summary>
        /// Static field initialisers run before the static constructor body, and
        /// config_providerName is still empty at that moment. This field therefore always starts as
        /// defaultProviderName, and only the recomputation in the constructor applies a configured
        /// provider.
        /// </summary>
        public static string providerName = string.IsNullOrEmpty(config_providerName) ? defaultProviderName : config_providerName;

        static Database()
        {
            // app.config is read from the executable's folder, not from the current working
            // directory.
            AppConfig ac = new AppConfig(System.Windows.Forms.Application.StartupPath + @"\app.config");
            // An empty provider value falls back to the default. An empty or null connection
            // string has no fallback and leaves the Data Source part of the connection string
            // empty.
            config_providerName = ac.GetConnectionStrings_providerName("providerName");
            config_connectionString = ac.GetConnectionStrings("connectionString");
            providerName = string.IsNullOrEmpty(config_providerName) ? defaultProviderName : config_providerName;
        }

        private static string connectionString
        {
            // For example, with a 64-bit provider and a configured path of "C:\db\sign.mdb", this
            // yields "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\db\sign.mdb".
            get { return "Provider=" + providerName + ";Data Source=" + config_connectionString; }
        }

        /// <summary>
        /// 数据库连接操作对象
        /// </summary>
        public static string ConnectionString
        {
            get { return connectionString; }
        }
        /// <summary>
        /// 超时时间
        /// </summary>
        public static int TranTimeOut
        {
            // Command timeout in seconds, applied to every transactional command in this class.
            get { return 30; }
        }


        #region SignIn

        /// <summary>
        /// SignIn表数据访问层操作
        /// </summary>
        public class SignIn
        {
            #region SignIn操作

            #region 插入一条数据
            /// <summary>
            /// 插入一条数据
            /// </summary>
            /// <param name="SignName">姓名</param>
            /// <param name="KeyID">ID</param>
            /// <param name="IsEmp">职员标志，学生0，职员1</param>
            /// <param name="SignInID">标志码或工号、学号</param>
            /// <param name="DateAndTime">签到时间</param>
            /// <param name="State">签到状态</param>
            /// <param name="Remark">备注</param>
            /// <param name="AttendID">考勤记录ID</param>
            /// <returns>返回插入的记录ID</returns>
            public static int InsertSignInTran(string SignName, int KeyID, int IsEmp, string SignInID, string DateAndTime, int State, string Remark, int AttendID)
            {
                // Runs the insert and the ID lookup in one transaction, so both commit together or
                // are rolled back together.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    // The connection has to be open before BeginTransaction, because a transaction
                    // can only start on an open connection.
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    // ADO.NET requires a command that runs on a connection with a pending local
                    // transaction to be enlisted in that transaction. Without this assignment the
                    // insert throws InvalidOperationException.
                    Comm.Transaction = Trans;
                    try
                    {
                        int ret = InsertSignIn(Comm, SignName, KeyID, IsEmp, SignInID, DateAndTime, State, Remark, AttendID);
                        // Commit runs only after both the insert and the Max(ID) read inside
                        // InsertSignIn have succeeded.
                        Trans.Commit();
                        return ret;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        // Only OleDbException triggers the rollback here; any other exception
                        // leaves the transaction for disposal of the connection.
                        throw ex;
                    }
                    finally
                    {
                        // The finally block runs after the return value is fixed, so the ID still
                        // reaches the caller. The using block then disposes the connection, which
                        // is already closed.
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            /// <summary>
            /// Takes a command that is already bound to an open connection and transaction, so
            /// callers can group this insert with other work.
            /// </summary>
            internal static int InsertSignIn(OleDbCommand Comm, string SignName, int KeyID, int IsEmp, string SignInID, string DateAndTime, int State, string Remark, int AttendID)
            {

                // The command comes from the caller and may still hold parameters from earlier
                // work. The text is replaced here, and the parameter list is cleared before the
                // nine values are bound.
                Comm.CommandText = @"Insert into SignIn(
                                        SignName,
                                        KeyID,
                                        IsEmp,
                                        SignInID,
                                        DateAndTime,
                                        State,
                                        Remark,
                                        AttendID,
                                        MultipleState)values(
                                        @SignName,
                                        @KeyID,
                                        @IsEmp,
                                        @SignInID,
                                        @DateAndTime,
                                        @State,
                                        @Remark,
                                        @AttendID,
                                        @MultipleState)";
                // OLE DB ignores parameter names and binds by position, so the Add calls below
                // must stay in the same order as the @ markers in the SQL text.
                Comm.Parameters.Clear();

                // The 255 sizes match the VarChar (255) columns that UpdateTo2_001 creates. Remark
                // is bound below without a size because its column is Memo.
                OleDbParameter prm = Comm.Parameters.Add("@SignName", OleDbType.VarChar, 255);
                prm.Value = SignName;
                prm = Comm.Parameters.Add("@KeyID", OleDbType.Integer);
                prm.Value = KeyID;
                prm = Comm.Parameters.Add("@IsEmp", OleDbType.Integer);
                prm.Value = IsEmp;
                prm = Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 255);
                prm.Value = SignInID;
                // The timestamp parameter receives the string as given; the provider converts it,
                // so DateAndTime must be in a format it can parse.
                prm = Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp);
                prm.Value = DateAndTime;
                prm = Comm.Parameters.Add("@State", OleDbType.Integer);
                prm.Value = State;
                prm = Comm.Parameters.Add("@Remark", OleDbType.VarChar);
                prm.Value = Remark;
                prm = Comm.Parameters.Add("@AttendID", OleDbType.Integer);
                prm.Value = AttendID;
                prm = Comm.Parameters.Add("@MultipleState", OleDbType.Integer);
                // New records always start with MultipleState 0.
                prm.Value = 0;

                Comm.ExecuteNonQuery();

                // Returns the highest ID in the table, read through the same command and
                // transaction as the insert, and treats it as the new record's ID.
                Comm.CommandText = "Select Max(ID) from SignIn";
                // ExecuteScalar returns the first column of the first row, which here is the
                // single Max value. The insert's parameters are still attached, but this query has
                // no markers to bind them to.
                object obj = Comm.ExecuteScalar();

                // The row just inserted means Max(ID) cannot be null here. Example: if the highest
                // existing ID is 41 and the counter gives the new row 42, 42 is returned.
                return Convert.ToInt32(obj);
            }
            #endregion

            #region 读取一条或所有数据
            /// <summary>
            /// 读取一条或所有数据
            /// </summary>
            /// <param name="type">筛选类型：0全部，1状态&gt;=-1，2状态&lt;-1</param>
            /// <param name="Date">日期</param>
            /// <param name="orderType">0顺序显示，1倒序显示</param>
            /// <returns>返回Datatable</returns>
            public static DataTable GetSignIn(int type, string Date, int orderType)
            {
                // The connection is never opened here; the data adapter's Fill opens it and closes
                // it again on its own.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    try
                    {

                        // The query selects one calendar day: from Date inclusive to Date plus one
                        // day exclusive. For example, "2020-03-05" covers 2020-03-05 00:00 up to
                        // but not including 2020-03-06 00:00.
                        string strsql = @"Select * from SignIn where DateAndTime >= @StartDate and DateAndTime < @EndDate order by DateAndTime " + (orderType == 0 ? "asc" : "desc");
                        // A type other than 0, 1 or 2 keeps the unfiltered query, the same as 0.
                        switch (type)
                        {
                            case 0:
                                break;
                            // Type 1 keeps states of -1 and above, and type 2 keeps -2 and below.
                            // Together the two filters split the day's rows with no overlap.
                            case 1:
                                strsql = @"Select * from SignIn where DateAndTime >= @StartDate and DateAndTime < @EndDate and State >=-1 order by DateAndTime " + (orderType == 0 ? "asc" : "desc");
                                break;
                            case 2:
                                strsql = @"Select * from SignIn where DateAndTime >= @StartDate and DateAndTime < @EndDate and State <-1 order by DateAndTime " + (orderType == 0 ? "asc" : "desc");
                                break;
                        }
                        // Any orderType other than 0 sorts the newest records first.
                        OleDbCommand cmd = new OleDbCommand(strsql, Conn);
                        // StartDate gets the Date string unchanged and the provider converts it,
                        // while EndDate is computed in .NET. Date must therefore parse the same
                        // way in both places for the range to cover exactly one day.
                        OleDbParameter prm = cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp);
                        prm.Value = Date;
                        prm = cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp);
                        // DateTime.Parse uses the current culture, so Date must parse in that
                        // culture; if it does not, the catch below returns null.
                        prm.Value = DateTime.Parse(Date).AddDays(1);

                        OleDbDataAdapter da = new OleDbDataAdapter();
                        da.SelectCommand = cmd;
                        DataSet ds = new DataSet();
                        da.Fill(ds);

                        // Fill always adds one table for a select, so a day with no sign-ins
                        // returns an empty table, not null. A null result means an exception was
                        // caught.
                        DataTable dt = ds.Tables[0];
                        return dt;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// 读取一条数据
            /// </summary>
            /// <param name="ID">ID</param>
            /// <returns>返回Datatable</returns>
            public static DataTable GetSignIn(int ID)
            {
                // ID is the table's COUNTER primary key, so the table holds one row, or none when
                // no record has that ID.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    try
                    {

                        string strsql = @"Select * from SignIn  where  ID = @ID";
                        OleDbCommand cmd = new OleDbCommand(strsql, Conn);
                        cmd.Parameters.Add("@ID", OleDbType.Integer).Value = ID;

                        OleDbDataAdapter da = new OleDbDataAdapter();
                        da.SelectCommand = cmd;
                        DataSet ds = new DataSet();
                        da.Fill(ds);

                        DataTable dt = ds.Tables[0];
                        return dt;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            #endregion

            #region 删除一条数据
            /// <summary>
            /// 删除一条数据
            /// </summary>
            /// <param name="ID">ID</param>
            /// <returns>返回是否成功</returns>
            public static bool DeleteSignInTran(int ID)
            {
                // Follows the same open, begin, enlist and commit steps as InsertSignInTran. It
                // never returns false, because every failure ends in an exception.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        DeleteSignIn(Comm, ID);
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            /// <summary>
            /// Returns true even when no row matched ID.
            /// </summary>
            internal static bool DeleteSignIn(OleDbCommand Comm, int ID)
            {

                Comm.CommandText = "Delete from SignIn where  ID = @ID";
                Comm.Parameters.Clear();

                OleDbParameter prm = Comm.Parameters.Add("@ID", OleDbType.Integer);
                prm.Value = ID;

                Comm.ExecuteNonQuery();
                return true;
            }
            #endregion

            #region 修改一条数据
            /// <summary>
            /// 修改一条数据
            /// </summary>
            /// <param name="SignName">姓名</param>
            /// <param name="KeyID">ID</param>
            /// <param name="IsEmp">职员标志，学生0，职员1</param>
            /// <param name="State">签到状态</param>
            /// <param name="Remark">备注</param>
            /// <param name="AttendID">考勤记录ID</param>
            /// <param name="ID">ID</param>
            /// <returns>返回是否成功</returns>
            public static bool UpdateSignInTran(string SignName, int KeyID, int IsEmp, int State, string Remark, int AttendID, int ID)
            {
                // This overload rewrites every writable column except SignInID and DateAndTime,
                // which keep their stored values.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        UpdateSignIn(Comm, SignName, KeyID, IsEmp, State, Remark, AttendID, ID);
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            /// <summary>
            /// This overload always resets MultipleState to 0, whatever State is.
            /// </summary>
            internal static bool UpdateSignIn(OleDbCommand Comm, string SignName, int KeyID, int IsEmp, int State, string Remark, int AttendID, int ID)
            {

                // Parameters are positional here too; @ID must stay last because it is last in the
                // SQL text.
                Comm.CommandText = "Update SignIn set  SignName = @SignName, KeyID = @KeyID, IsEmp = @IsEmp, State = @State, Remark = @Remark, AttendID = @AttendID, MultipleState = @MultipleState where  ID = @ID";
                Comm.Parameters.Clear();

                OleDbParameter prm = Comm.Parameters.Add("@SignName", OleDbType.VarChar, 255);
                prm.Value = SignName;
                prm = Comm.Parameters.Add("@KeyID", OleDbType.Integer);
                prm.Value = KeyID;
                prm = Comm.Parameters.Add("@IsEmp", OleDbType.Integer);
                prm.Value = IsEmp;
                prm = Comm.Parameters.Add("@State", OleDbType.Integer);
                prm.Value = State;
                prm = Comm.Parameters.Add("@Remark", OleDbType.VarChar);
                prm.Value = Remark;
                prm = Comm.Parameters.Add("@AttendID", OleDbType.Integer);
                prm.Value = AttendID;
                prm = Comm.Parameters.Add("@MultipleState", OleDbType.Integer);
                prm.Value = 0;
                prm = Comm.Parameters.Add("@ID", OleDbType.Integer);
                prm.Value = ID;

                // When no row has the ID, ExecuteNonQuery changes nothing and true is still
                // returned.
                Comm.ExecuteNonQuery();
                return true;
            }
            public static bool UpdateSignInTran(int State, int AttendID, int ID)
            {
                // Changes only State, AttendID and MultipleState, so the name, type, ID-code, time
                // and remark columns keep their values.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        UpdateSignIn(Comm, State, AttendID,ID);
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            internal static bool UpdateSignIn(OleDbCommand Comm, int State, int AttendID,int ID)
            {

                // Example: State 6 with AttendID 15 sets MultipleState to 1, and a later call with
                // State 2 sets it back to 0.
                Comm.CommandText = "Update SignIn set  State = @State,AttendID=@AttendID,MultipleState = @MultipleState where  ID = @ID";
                Comm.Parameters.Clear();

                OleDbParameter prm = Comm.Parameters.Add("@State", OleDbType.Integer);
                prm.Value = State;
                prm = Comm.Parameters.Add("@AttendID", OleDbType.Integer);
                prm.Value = AttendID;
                prm = Comm.Parameters.Add("@MultipleState", OleDbType.Integer);
                // MultipleState becomes 1 only when State is 6; every other state clears it to 0.
                prm.Value = State == 6 ? 1 : 0;
                prm = Comm.Parameters.Add("@ID", OleDbType.Integer);
                prm.Value = ID;
                Comm.ExecuteNonQuery();
                return true;
            }
            #endregion

            #endregion

            #region 清除数据
            /// <summary>
            /// 清除数据
            /// </summary>
            /// <returns>影响行数</returns>
            public static int ClearData()
            {
                // Deletes every SignIn row in one transaction, so either all rows go or, on an
                // OleDbException, none do.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        Comm.CommandText = "Delete from SignIn";
                        // Returns the number of rows deleted, which is 0 when the table is already
                        // empty.
                        int ret = Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return ret;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            #endregion

        }

        #endregion

        #region Finger

        /// <summary>
        /// Finger表数据访问层操作
        /// </summary>
        public class Finger
        {
            #region Finger操作


            #region 读取一条或所有数据
            /// <summary>
            /// 读取所有数据
            /// </summary>
            /// <returns>返回Datatable</returns>
            public static DataTable GetFinger()
            {
                // Relies on Fill to open and close the connection, as the SignIn readers do. An
                // empty table gives an empty DataTable, and an exception gives null.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    try
                    {

                        // The newest FingerID comes first.
                        string strsql = @"Select * from Finger order by FingerID desc";
                        OleDbCommand cmd = new OleDbCommand(strsql, Conn);


                        OleDbDataAdapter da = new OleDbDataAdapter();
                        da.SelectCommand = cmd;
                        DataSet ds = new DataSet();
                        da.Fill(ds);

                        DataTable dt = ds.Tables[0];
                        return dt;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            public static bool IsFinger(int FingerID)
            {
                // ExecuteScalar needs an open connection, unlike Fill, so this method opens it
                // itself. There is no try block, so database errors reach the caller.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    // FingerID is an int, so concatenating it into the SQL text cannot change the
                    // shape of the query.
                    string strsql = "Select Count(*) from Finger where FingerID =" + FingerID;
                    // Example: FingerID 12 produces "Select Count(*) from Finger where FingerID
                    // =12".
                    OleDbCommand cmd = new OleDbCommand(strsql, Conn);
                    Conn.Open();
                    object count = cmd.ExecuteScalar();

                    // Count(*) comes back from Access as an Int32, which is why the direct (int)
                    // cast works.
                    if ((int)count > 0)
                        return true;
                    else
                        return false;
                }
            }

            /// <summary>
            /// 读取数据总数
            /// </summary>
            /// <returns>返回总数</returns>
            public static int GetFingerCount()
            {
                // Counts every row, so a FingerID stored under two user types counts twice.
                // Database errors propagate, because there is no catch.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();

                    string strsql = "Select count(*) from Finger";
                    OleDbCommand cmd = new OleDbCommand(strsql, Conn);
                    cmd.Connection = Conn;

                    // The direct cast works because Access returns Count as Int32. An empty table
                    // gives 0.
                    return (int)cmd.ExecuteScalar();
                }
            }
            /// <summary>
            /// Returns only the FingerID and UserType columns. The table is empty when no row has
            /// that id, and the result is null when the query throws.
            /// </summary>
            public static DataTable GetFinger(int id)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    try
                    {

                        // Filters by the row's own id, not by FingerID.
                        string strsql = "Select FingerID,UserType from Finger where id = " + id;
                        OleDbCommand cmd = new OleDbCommand(strsql, Conn);


                        OleDbDataAdapter da = new OleDbDataAdapter();
                        da.SelectCommand = cmd;
                        DataSet ds = new DataSet();
                        da.Fill(ds);

                        DataTable dt = ds.Tables[0];
                        return dt;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            #endregion
            /// <summary>
            /// Upsert keyed on the pair (FingerID, UserType): it inserts when the pair is absent
            /// and otherwise replaces FingerCode. It returns the row's id.
            /// </summary>
            public static int AddFinger(int FingerID, string FingerCode, int UserType)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {

                        // Example: FingerID 12 and UserType 1 produce "Select count(*) from Finger
                        // where FingerID=12 and UserType=1".
                        Comm.CommandText = "Select count(*) from Finger where FingerID=" + FingerID + " and UserType=" + UserType;
                        // The existence check and the write share one transaction, so they are
                        // applied together.
                        int i = (int)Comm.ExecuteScalar();
                        // A count of zero inserts a new row. Any positive count takes the update
                        // branch, which rewrites FingerCode on every row that has the pair.
                        if (i == 0)
                        {
                            // The insert leaves DateAndTime null. UserType is always passed, so
                            // the column default of 1 set by UpdateTo2_003 never applies here.
                            Comm.CommandText = "Insert into Finger (FingerID,FingerCode,UserType)values(@FingerID,@FingerCode,@UserType)";
                            Comm.Parameters.Clear();
                            OleDbParameter prm = Comm.Parameters.Add("@FingerID", OleDbType.Integer);
                            prm.Value = FingerID;
                            prm = Comm.Parameters.Add("@FingerCode", OleDbType.VarChar);
                            prm.Value = FingerCode;
                            prm = Comm.Parameters.Add("@UserType", OleDbType.Integer);
                            prm.Value = UserType;

                            Comm.ExecuteNonQuery();

                        }
                        else
                        {
                            // FingerCode is added first because it comes first in the SQL and
                            // binding is positional.
                            Comm.CommandText = "Update Finger set FingerCode=@FingerCode where FingerID=@FingerID and UserType=@UserType";
                            Comm.Parameters.Clear();

                            OleDbParameter prm = Comm.Parameters.Add("@FingerCode", OleDbType.VarChar);
                            prm.Value = FingerCode;
                            prm = Comm.Parameters.Add("@FingerID", OleDbType.Integer);
                            prm.Value = FingerID;
                            prm = Comm.Parameters.Add("@UserType", OleDbType.Integer);
                            prm.Value = UserType;
                            Comm.ExecuteNonQuery();
                        }

                        // The id is read inside the transaction, before the commit, so the
                        // returned value belongs to this write.
                        Comm.CommandText = "Select id from Finger where FingerID=" + FingerID + " and UserType=" + UserType;
                        // The pair exists after either branch, so the scalar is not null here. If
                        // several rows share the pair, the id of the first row the query returns
                        // is used.
                        int ret = (int)Comm.ExecuteScalar();

                        Trans.Commit();
                        return ret;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            /// <summary>
            /// Action 0 deletes the (FingerID, UserType) templates and returns 0. Actions 1 and 2
            /// upsert the pair the same way as the three-argument overload.
            /// </summary>
            public static int AddFinger(int FingerID, string FingerCode, int Action, int UserType)
            {
                // Shares the upsert logic of the three-argument overload and adds a delete path
                // chosen by Action, all inside one transaction.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        // Action 0 skips the upsert block below and, since it is not above 0,
                        // returns 0.
                        if (Action == 0)//删除原记录
                        {
                            // Removes every row with the pair, however many there are. A missing
                            // pair deletes nothing and is not an error.
                            Comm.CommandText = "Delete from Finger where FingerID=" + FingerID + " and UserType=" + UserType;
                            Comm.ExecuteNonQuery();
                        }
                        // Example: Action 1 or 2 with FingerID 12 and UserType 2 inserts the
                        // template if that pair is absent and otherwise overwrites FingerCode. The
                        // two values behave the same here.
                        if (Action == 1 || Action == 2)//添加或增加新记录
                        {
                            Comm.CommandText = "Select count(*) from Finger where FingerID=" + FingerID + " and UserType=" + UserType;
                            int i = (int)Comm.ExecuteScalar();
                            if (i == 0)
                            {
                                Comm.CommandText = "Insert into Finger (FingerID,FingerCode,UserType)values(@FingerID,@FingerCode,@UserType)";
                                Comm.Parameters.Clear();
                                OleDbParameter prm = Comm.Parameters.Add("@FingerID", OleDbType.Integer);
                                prm.Value = FingerID;
                                prm = Comm.Parameters.Add("@FingerCode", OleDbType.VarChar);
                                prm.Value = FingerCode;
                                prm = Comm.Parameters.Add("@UserType", OleDbType.Integer);
                                prm.Value = UserType;

                                Comm.ExecuteNonQuery();
                            }
                            else
                            {
                                Comm.CommandText = "Update Finger set FingerCode=@FingerCode where FingerID=@FingerID and UserType=@UserType";
                                Comm.Parameters.Clear();

                                OleDbParameter prm = Comm.Parameters.Add("@FingerCode", OleDbType.VarChar);
                                prm.Value = FingerCode;
                                prm = Comm.Parameters.Add("@FingerID", OleDbType.Integer);
                                prm.Value = FingerID;
                                prm = Comm.Parameters.Add("@UserType", OleDbType.Integer);
                                prm.Value = UserType;
                                Comm.ExecuteNonQuery();
                            }

                        }

                        // 0 is returned whenever Action is 0 or negative.
                        int ret = 0;
                        // For an Action above 2 nothing is written and only this lookup runs. The
                        // pair must already exist, because a missing pair yields a null scalar and
                        // the int cast then throws.
                        if (Action > 0)
                        {
                            Comm.CommandText = "Select id from Finger where FingerID=" + FingerID + " and UserType=" + UserType;
                            ret = (int)Comm.ExecuteScalar();
                        }

                        Trans.Commit();
                        return ret;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            #endregion

            #region 清除数据
            /// <summary>
            /// 清除数据
            /// </summary>
            /// <returns>影响行数</returns>
            public static int ClearData()
            {
                // Empties the whole Finger table in one transaction and returns the number of rows
                // removed.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        Comm.CommandText = "Delete from Finger";
                        int ret = Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return ret;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            #endregion
            #region DBInfo

            /// <summary>
            /// DBInfo is read as a single row; ExecuteScalar takes the first row's LastFingerDate.
            /// </summary>
            public static DateTime GetLastFingerDate()
            {
                // Opens the connection itself because ExecuteScalar needs it open. Errors
                // propagate, and that includes an empty DBInfo, whose null scalar makes the
                // DateTime cast throw.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    //读取指纹库日期记录
                    string strsql = "Select LastFingerDate from DBInfo";
                    OleDbCommand cmd = new OleDbCommand(strsql, Conn);
                    cmd.Connection = Conn;
                    Conn.Open();
                    // The direct cast needs a non-null date in that first row.
                    return (DateTime)cmd.ExecuteScalar();
                }
            }

            /// <summary>
            /// 修改指纹库日期
            /// </summary>
            /// <returns>返回是否成功</returns>
            public static bool UpdateLastFingerDate(DateTime LastFingerDate)
            {
                // Writes the value that GetLastFingerDate reads back, inside a transaction of its
                // own.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {

                        // There is no WHERE clause, so every DBInfo row gets the new date.
                        Comm.CommandText = "Update DBInfo set  LastFingerDate = @LastFingerDate";
                        Comm.Parameters.Clear();

                        OleDbParameter prm = Comm.Parameters.Add("@LastFingerDate", OleDbType.DBTimeStamp);
                        // The date is passed as a string built with the current culture and is
                        // parsed back by the provider.
                        prm.Value = LastFingerDate.ToString();

                        Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            #endregion

        }
        #endregion

        #region Data

        /// <summary>
        /// Data表数据访问层操作
        /// </summary>
        public class Data
        {
            #region Data操作

            #region 读取一条或所有数据
            /// <summary>
            /// 读取数据库版本号
            /// </summary>
            /// <returns>返回版本号</returns>
            public static decimal GetDbVersion()
            {
                // If DBInfo has no rows, ExecuteScalar returns null, the string cast passes it
                // through and decimal.Parse throws ArgumentNullException. A DBNull value makes the
                // string cast itself throw.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    string strsql = "Select VersionID from DBInfo";
                    OleDbCommand cmd = new OleDbCommand(strsql, Conn);
                    cmd.Connection = Conn;
                    Conn.Open();
                    // VersionID is stored as text and parsed with the zh-CN culture, so a value
                    // like "2.003" reads as 2.003 regardless of the machine's culture.
                    return decimal.Parse((string)cmd.ExecuteScalar(), Config.iFormatProvider);
                }
            }

            /// <summary>
            /// 修改数据库版本号
            /// </summary>
            /// <param name="VersionID">VersionID</param>
            /// <returns>返回是否成功</returns>
            public static bool UpdateDbVersionID(string VersionID)
            {
                // The text is stored as given, so it must be a value that GetDbVersion can parse
                // with the zh-CN culture, such as "2.003".
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {

                        // There is no WHERE clause, so every row in DBInfo is updated.
                        Comm.CommandText = "Update DBInfo set  VersionID = @VersionID";
                        Comm.Parameters.Clear();

                        OleDbParameter prm = Comm.Parameters.Add("@VersionID", OleDbType.VarChar);
                        prm.Value = VersionID;

                        Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            #endregion

            #region 数据库更新2.001
            /// <summary>
            /// 新建SignIn表
            /// </summary>
            /// <returns>返回是否成功</returns>
            public static bool UpdateTo2_001()
            {
                // Creates the SignIn table with the columns InsertSignIn and UpdateSignIn write
                // to. It fails if the table already exists.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    // The ID column is a COUNTER, which lets InsertSignIn leave ID out of the
                    // insert and read the new value back through Max(ID).
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        //新建SignIn
                        string strsql = @"
                                        CREATE TABLE [SignIn](
                                        [ID]   COUNTER PRIMARY KEY  ,
                                        [SignName] VarChar (255)  NULL ,
                                        [KeyID] Int   NULL ,
                                        [IsEmp] Int   NULL ,
                                        [SignInID] VarChar (255)  NULL ,
                                        [DateAndTime] DateTime   NULL ,
                                        [State] Int   NULL ,
                                        [Remark] Memo   NULL ,
                                        [MultipleState] Int   NULL ,
                                        [AttendID] Int   NULL )";
                        // Access DDL runs inside the transaction, so a failure here rolls back.
                        Comm.CommandText = strsql;
                        Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            #endregion

            #region 数据库更新2.003
            /// <summary>
            /// 重建Finger表
            /// </summary>
            /// <returns>返回是否成功</returns>
            public static bool UpdateTo2_003()
            {
                // Drops and recreates Finger, so every stored template is lost and the table
                // starts empty.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        //重建Finger
                        Comm.CommandText = "drop table Finger";
                        // The drop fails when Finger does not exist, which leads to a rollback and
                        // a rethrown exception. The step therefore only completes on a database
                        // that still has the table.
                        Comm.ExecuteNonQuery();
                        // The new schema has UserType with a default of 1, and AddFinger keys its
                        // upserts on UserType together with FingerID.
                        string strsql = @"
                                        CREATE TABLE [Finger](
                                        [ID]   COUNTER PRIMARY KEY  ,
                                        [FingerID] Int   NULL ,
                                        [FingerCode] Memo   NULL ,
                                        [DateAndTime] DateTime   NULL ,
                                        [UserType] Int   NULL DEFAULT 1)";
                        Comm.CommandText = strsql;
                        Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return true;

                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            #endregion

            #endregion
        }
        #endregion

    }
}
