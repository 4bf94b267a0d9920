// Stand-in for the Welririx framework (not the maker's code): Result, ResultSeverity, Converter, NullDefault.
using System;
using System.Globalization;

namespace Welririx.Core
{
    /// <summary>None, Information and Warning count as success.</summary>
    public enum ResultSeverity { None, Information, Warning, Medium, Error, Critical, SystemError, FatalError, Fatal }

    /// <summary>Outcome of an operation; combined with + (failure wins, the first failure is kept).</summary>
    public class Result
    {
        public Result() { Message = ""; Severity = ResultSeverity.None; }
        public Result(object source, long code, string message) : this(source, code, ResultSeverity.Error, message, null) { }
        public Result(object source, long code, ResultSeverity severity, string message) : this(source, code, severity, message, null) { }
        public Result(object source, long code, ResultSeverity severity, string message, Exception ex)
        {
            Source = source; Code = code; Severity = severity; Message = message ?? ""; Exception = ex;
        }

        /// <summary>A fresh success every time.</summary>
        public static Result Success { get { return new Result(); } }
        /// <summary>A success that reports a load without a row.</summary>
        public static Result NoDataFound(object source) { return new Result { Source = source, IsNoDataFound = true }; }

        public object Source { get; private set; }
        public long Code { get; private set; }
        public string Message { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public Exception Exception { get; private set; }
        public bool IsNoDataFound { get; private set; }
        public bool IsSuccess { get { return Severity <= ResultSeverity.Warning; } }

        public static Result operator +(Result a, Result b)
        {
            if (a == null) return b == null ? new Result() : b.Copy();
            if (b == null) return a.Copy();
            if (!a.IsSuccess)
            {
                Result r = a.Copy();
                if (!b.IsSuccess && b.Severity > r.Severity) r.Severity = b.Severity;
                if (r.Exception == null) r.Exception = b.Exception;
                return r;
            }
            if (!b.IsSuccess) return b.Copy();
            Result s = b.Copy();
            if (s.Code == 0) s.Code = a.Code;
            if (s.Severity < a.Severity) s.Severity = a.Severity;
            s.IsNoDataFound = a.IsNoDataFound || b.IsNoDataFound;
            s.Message = Join(a.Message, b.Message);
            if (s.Exception == null) s.Exception = a.Exception;
            if (s.Source == null) s.Source = a.Source;
            return s;
        }

        /// <summary>Throws when the result is a failure.</summary>
        public void Assert()
        {
            if (!IsSuccess) throw new InvalidOperationException("Result " + Code + ": " + Message, Exception);
        }

        public override string ToString() { return Message; }

        private Result Copy() { return (Result)MemberwiseClone(); }

        private static string Join(string x, string y)
        {
            if (string.IsNullOrEmpty(x)) return y ?? "";
            if (string.IsNullOrEmpty(y)) return x;
            return x + Environment.NewLine + y;
        }
    }

    /// <summary>Lenient conversions: null, DBNull and "" give the type's default.</summary>
    public static class Converter
    {
        private static bool Empty(object v) { return v == null || v is DBNull || (v is string && ((string)v).Trim().Length == 0); }

        public static int CastToInt(object v)
        {
            if (Empty(v)) return 0;
            if (v is Enum) return Convert.ToInt32(v);
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is string)
            {
                int i; decimal d;
                string s = ((string)v).Trim();
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return (int)d;
                return 0;
            }
            try { return Convert.ToInt32(v, CultureInfo.InvariantCulture); } catch { return 0; }
        }

        public static string CastToString(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime) return ((DateTime)v).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static decimal CastToDecimal(object v)
        {
            if (Empty(v)) return 0m;
            if (v is string)
            {
                decimal d;
                return decimal.TryParse(((string)v).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0m;
            }
            try { return Convert.ToDecimal(v, CultureInfo.InvariantCulture); } catch { return 0m; }
        }

        public static DateTime CastToDateTime(object v)
        {
            if (Empty(v)) return DateTime.MinValue;
            if (v is DateTime) return (DateTime)v;
            DateTime d;
            string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
            return DateTime.MinValue;
        }

        public static bool CastToBool(object v)
        {
            if (Empty(v)) return false;
            if (v is bool) return (bool)v;
            if (v is string)
            {
                string s = ((string)v).Trim();
                bool b;
                if (bool.TryParse(s, out b)) return b;
                return s == "1" || s.Equals("Y", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase) || s.Equals("on", StringComparison.OrdinalIgnoreCase);
            }
            try { return Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0m; } catch { return false; }
        }
    }

    /// <summary>The "blank" values of each type.</summary>
    public static class NullDefault
    {
        public static readonly string StringDefault = "";
        public static readonly int IntDefault = 0;
        public static readonly decimal DecimalDefault = 0m;
        public static readonly bool BoolDefault = false;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }
}
