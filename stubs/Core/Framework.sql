-- Stand-in for the Welririx framework (not the maker's code): tables and first rows of the framework's own components.
-- Run first when the database file is created (before src/Database/schema.sql and seed.sql).

CREATE TABLE IF NOT EXISTS WelririxEvent (
    WelririxEventKey   INTEGER PRIMARY KEY AUTOINCREMENT,
    ProductFamilyName  TEXT NOT NULL,
    BusinessObjectName TEXT NOT NULL,
    Name               TEXT NOT NULL,
    UNIQUE (ProductFamilyName, BusinessObjectName, Name)
);

-- A formula. Keys above 1 are real formulas for the billing code, so the rows start at 101.
CREATE TABLE IF NOT EXISTS EventHandler (
    EventHandlerKey    INTEGER PRIMARY KEY AUTOINCREMENT,
    WelririxEventKey   INTEGER NOT NULL REFERENCES WelririxEvent (WelririxEventKey),
    HandlerDisplayName TEXT NOT NULL,
    HandlerText        TEXT NOT NULL DEFAULT ''
);
CREATE INDEX IF NOT EXISTS IX_EventHandler_Event ON EventHandler (WelririxEventKey);

-- Key 1 is the "none" setup.
CREATE TABLE IF NOT EXISTS CorrespondenceProcessSetup (
    CorrespondenceProcessSetupKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Name                          TEXT NOT NULL
);

-- ProcessType: 0 None, 1 Validation, 2 Calculation (UserExceptionProcessType).
CREATE TABLE IF NOT EXISTS UserExceptionCode (
    UserExceptionCodeKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Code                 TEXT NOT NULL UNIQUE,
    Description          TEXT NOT NULL DEFAULT '',
    ProcessType          INTEGER NOT NULL DEFAULT 0
);

-- A user exception code switched on for a process (billing: Process = BillTypeKey).
-- SeverityLevel: 0 None, 1 Notify, 3 Warning3, 4 FailPayment (UserExceptionSeverityLevel).
CREATE TABLE IF NOT EXISTS BatchProcessException (
    BatchProcessExceptionKey INTEGER PRIMARY KEY AUTOINCREMENT,
    UserExceptionCodeKey     INTEGER NOT NULL REFERENCES UserExceptionCode (UserExceptionCodeKey),
    Process                  INTEGER NOT NULL,
    SeverityLevel            INTEGER NOT NULL DEFAULT 1,
    UNIQUE (UserExceptionCodeKey, Process)
);

-- An exception raised by a run under a batch-process exception.
CREATE TABLE IF NOT EXISTS UserException (
    UserExceptionKey         INTEGER PRIMARY KEY AUTOINCREMENT,
    BatchProcessExceptionKey INTEGER NOT NULL REFERENCES BatchProcessException (BatchProcessExceptionKey),
    Message                  TEXT NOT NULL DEFAULT ''
);

INSERT INTO WelririxEvent (WelririxEventKey, ProductFamilyName, BusinessObjectName, Name) VALUES
    (1, 'Billing', 'BillType', 'BillTypeConditionFormula'),
    (2, 'Billing', 'BillType', 'DueDateFormula'),
    (3, 'Billing', 'BillType', 'DelinquentDateFormula'),
    (4, 'Billing', 'BillType', 'ViewBillImage'),
    (5, 'Billing', 'BillType', 'DiscountPenaltyDaysFormula'),
    (6, 'Billing', 'BillTypeMessagesSetup', 'BillTypeMessagesConditionFormula'),
    (7, 'Billing', 'BillTypeInsertSetup', 'BillTypeInsertConditionFormula');

INSERT INTO EventHandler (EventHandlerKey, WelririxEventKey, HandlerDisplayName, HandlerText) VALUES
    (101, 1, 'Always Bill', 'return true;'),
    (102, 1, 'Bill When Balance Due', 'return Account.Balance > 0;'),
    (103, 2, 'Due In 30 Days', 'return Bill.BillDate.AddDays(30);'),
    (104, 2, 'Due End Of Next Month', 'return Bill.BillDate.AddMonths(2).AddDays(-Bill.BillDate.Day);'),
    (105, 3, 'Delinquent 15 Days After Due', 'return Bill.DueDate.AddDays(15);'),
    (106, 4, 'Standard Bill Image', 'return "/images/bills/" + Bill.BillNumber + ".pdf";'),
    (107, 5, 'Discount Within 10 Days', 'return 10;'),
    (108, 6, 'Print When Past Due', 'return Account.PastDueAmount > 0;'),
    (109, 7, 'Insert For New Accounts', 'return Account.OpenDate > Bill.BillDate.AddMonths(-3);');

INSERT INTO CorrespondenceProcessSetup (CorrespondenceProcessSetupKey, Name) VALUES
    (1, 'None'),
    (2, 'Standard Bill Mailing'),
    (3, 'Email Bill Notice'),
    (4, 'Final Notice Letter');

INSERT INTO UserExceptionCode (UserExceptionCodeKey, Code, Description, ProcessType) VALUES
    (1, 'ZEROBILL', 'Bill total is zero', 1),
    (2, 'HIGHBILL', 'Bill total exceeds the high limit', 1),
    (3, 'NEGBAL', 'Account has a credit balance', 1),
    (4, 'NOREADING', 'No meter reading for the period', 2),
    (5, 'ESTREADING', 'Reading was estimated', 2);
