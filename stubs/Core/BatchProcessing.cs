// Stand-in for the Welririx framework (not the maker's code): batch-process exceptions and user exception codes.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.BatchProcessing
{
    public enum UserExceptionSeverityLevel { None = 0, Notify = 1, Warning3 = 3, FailPayment = 4 }

    public enum UserExceptionProcessType { None = 0, Validation = 1, Calculation = 2 }

    public interface IUserExceptionCode : IComponent
    {
        int UserExceptionCodeKey { get; set; }
        string Code { get; }
        string Description { get; }
        UserExceptionProcessType ProcessType { get; }
    }

    public interface IBatchProcessException : IComponent
    {
        int BatchProcessExceptionKey { get; set; }
        IUserExceptionCode UserExceptionCode { get; }
        UserExceptionSeverityLevel SeverityLevel { get; set; }
        int Process { get; set; }
        Result DeleteBatchProcessException();
    }

    public interface IBatchProcessExceptionCollection : IComponentCollection
    {
        Result LoadBillTypeExceptions(int billTypeKey);
        Result AddBatchProcessExceptions();
    }

    public interface IUserExceptionCollection : IComponentCollection
    {
        int BatchProcessException { get; set; }
    }

    /// <summary>Row of UserExceptionCode(UserExceptionCodeKey, Code, Description, ProcessType).</summary>
    [Serializable]
    public class UserExceptionCode : Business.Component, IUserExceptionCode
    {
        public UserExceptionCode() : base("UserExceptionCode", "UserExceptionCodeKey") { }

        public int UserExceptionCodeKey { get { return Key; } set { Key = value; } }
        public string Code { get { return GetString("Code"); } set { Set("Code", value); } }
        public string Description { get { return GetString("Description"); } set { Set("Description", value); } }
        public UserExceptionProcessType ProcessType { get { return (UserExceptionProcessType)GetInt("ProcessType"); } set { Set("ProcessType", value); } }
    }

    /// <summary>
    /// Row of BatchProcessException(BatchProcessExceptionKey, UserExceptionCodeKey, Process, SeverityLevel):
    /// a user exception code switched on for a process (for billing: Process = BillTypeKey).
    /// </summary>
    [Serializable]
    public class BatchProcessException : Business.Component, IBatchProcessException
    {
        private readonly UserExceptionCode m_code = new UserExceptionCode();

        public BatchProcessException() : base("BatchProcessException", "BatchProcessExceptionKey") { }

        public int BatchProcessExceptionKey { get { return Key; } set { Key = value; } }
        public IUserExceptionCode UserExceptionCode { get { return m_code; } }
        public UserExceptionSeverityLevel SeverityLevel { get { return (UserExceptionSeverityLevel)GetInt("SeverityLevel"); } set { Set("SeverityLevel", value); } }
        public int Process { get { return GetInt("Process"); } set { Set("Process", value); } }

        public override Result Add() { Sync(); return base.Add(); }
        public override Result Update() { Sync(); return base.Update(); }
        public Result DeleteBatchProcessException() { return Delete(); }

        public override Result Clear() { m_code.Clear(); return base.Clear(); }

        protected internal override void LoadFrom(DataRow row)
        {
            base.LoadFrom(row);
            m_code.Clear();
            m_code.User = User;
            m_code.UserExceptionCodeKey = GetInt("UserExceptionCodeKey");
            if (m_code.UserExceptionCodeKey > 0) m_code.LoadByKey();
        }

        private void Sync() { Set("UserExceptionCodeKey", m_code.UserExceptionCodeKey); }
    }

    /// <summary>The exceptions of a process; Add() collects new ones, AddBatchProcessExceptions() saves them.</summary>
    [Serializable]
    public class BatchProcessExceptionCollection : ComponentCollection<BatchProcessException>, IBatchProcessExceptionCollection
    {
        private readonly List<BatchProcessException> m_added = new List<BatchProcessException>();

        public Result LoadBillTypeExceptions(int billTypeKey)
        {
            m_added.Clear();
            return LoadFromSql("SELECT b.* FROM BatchProcessException b LEFT JOIN UserExceptionCode u ON u.UserExceptionCodeKey = b.UserExceptionCodeKey"
                + " WHERE b.Process = @p0 ORDER BY u.Code, b.BatchProcessExceptionKey", billTypeKey);
        }

        public override Result Add(object component)
        {
            Result res = base.Add(component);
            if (res.IsSuccess) m_added.Add((BatchProcessException)component);
            return res;
        }

        /// <summary>Saves the exceptions added since the last load, in one transaction; a code already on the process is skipped.</summary>
        public Result AddBatchProcessExceptions()
        {
            Result res = Result.Success;
            try { Database.BeginTransaction(); }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
            foreach (BatchProcessException e in m_added)
            {
                if (e.BatchProcessExceptionKey > 0) continue;
                object existing = Database.Scalar("SELECT BatchProcessExceptionKey FROM BatchProcessException WHERE UserExceptionCodeKey = @p0 AND Process = @p1",
                    e.UserExceptionCode.UserExceptionCodeKey, e.Process);
                if (existing != null) { e.BatchProcessExceptionKey = Convert.ToInt32(existing); continue; }
                res += e.Add();
                if (!res.IsSuccess) break;
            }
            try
            {
                if (res.IsSuccess) { Database.CommitTransaction(); m_added.Clear(); }
                else Database.RollbackTransaction();
            }
            catch (Exception ex) { res += Database.ErrorResult(this, ex); }
            return res;
        }

        public override void Clear() { m_added.Clear(); base.Clear(); }
    }

    /// <summary>Row of UserException(UserExceptionKey, BatchProcessExceptionKey, Message): an exception raised by a run.</summary>
    [Serializable]
    public class UserException : Business.Component
    {
        public UserException() : base("UserException", "UserExceptionKey") { }

        public int UserExceptionKey { get { return Key; } set { Key = value; } }
        public int BatchProcessExceptionKey { get { return GetInt("BatchProcessExceptionKey"); } set { Set("BatchProcessExceptionKey", value); } }
        public string Message { get { return GetString("Message"); } set { Set("Message", value); } }
    }

    /// <summary>The user exceptions raised under one batch-process exception (filter BatchProcessException = its key).</summary>
    [Serializable]
    public class UserExceptionCollection : ComponentCollection<UserException>, IUserExceptionCollection
    {
        public int BatchProcessException { get; set; }

        public override Result Load()
        {
            return LoadFromSql("SELECT * FROM UserException WHERE BatchProcessExceptionKey = @p0 ORDER BY UserExceptionKey", BatchProcessException);
        }
    }
}
