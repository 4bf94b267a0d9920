-- Billing tables (Bill Type Setup). Run after the framework's Framework.sql, before seed.sql.
-- A table per component class, a column per property, key <Class>Key; a reference to another
-- component is its key column. Key 1 is the "none" row of PenaltyCode, LineItemSetup and BillType.
-- Formula columns hold an EventHandlerKey, NULL for none. Dates are stored as DATETIME, NULL when not set.

CREATE TABLE PenaltyCode (
    PenaltyCodeKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Code           TEXT NOT NULL DEFAULT '',
    Description    TEXT NOT NULL DEFAULT ''
);

-- TypeIndicator: 0 None, 1 Principal, 2 Penalty, 3 Adjustment, 4 Other, 5 DiscountPenalty.
-- OneOffTypeIndicator: 0 normal, 1 one-off, 2 surcharge (recoverable), 3 discount. IsDiscount: 4 = Allow.
CREATE TABLE LineItemSetup (
    LineItemSetupKey           INTEGER PRIMARY KEY AUTOINCREMENT,
    Code                       TEXT NOT NULL DEFAULT '',
    Description                TEXT NOT NULL DEFAULT '',
    EffectiveDate              DATETIME,
    ExpireDate                 DATETIME,
    TypeIndicator              INTEGER NOT NULL DEFAULT 0,
    OneOffTypeIndicator        INTEGER NOT NULL DEFAULT 0,
    BillingFamily              INTEGER NOT NULL DEFAULT 0,
    Designation                TEXT,
    IsDiscount                 INTEGER NOT NULL DEFAULT 0,
    PenaltyCodeKey             INTEGER NOT NULL DEFAULT 1 REFERENCES PenaltyCode (PenaltyCodeKey),
    SettlementLineItemSetupKey INTEGER REFERENCES LineItemSetup (LineItemSetupKey)
);

-- BillingFamily: 0 none, 1 CDR, 2 Sundry, 3 Tax, 4 Utility, 5 OneTime, 6 TransOut.
-- DiscountPenaltyType: 0 None (Cash), 2 Penalty, 3 Discount, 4 Deferred, 5 Posted.
-- PaymentApplicationRule and ReadingsTracked: the enum values (see those tables below).
CREATE TABLE BillType (
    BillTypeKey                     INTEGER PRIMARY KEY AUTOINCREMENT,
    BillType                        TEXT NOT NULL DEFAULT '',
    Description                     TEXT NOT NULL DEFAULT '',
    BillingFamily                   INTEGER NOT NULL DEFAULT 0,
    EffectiveDate                   DATETIME,
    ExpireDate                      DATETIME,
    DueDateDays                     INTEGER NOT NULL DEFAULT 0,
    DueDateFormulaKey               INTEGER REFERENCES EventHandler (EventHandlerKey),
    DelinquentDateDays              INTEGER NOT NULL DEFAULT 0,
    DelinquentDateFormulaKey        INTEGER REFERENCES EventHandler (EventHandlerKey),
    IsDelinquencyExempt             INTEGER NOT NULL DEFAULT 0,
    ConditionFormulaKey             INTEGER REFERENCES EventHandler (EventHandlerKey),
    ViewBillImageFormulaKey         INTEGER REFERENCES EventHandler (EventHandlerKey),
    PenaltyCodeKey                  INTEGER NOT NULL DEFAULT 1 REFERENCES PenaltyCode (PenaltyCodeKey),
    MinAmount                       NUMERIC NOT NULL DEFAULT 0,
    MaxAmount                       NUMERIC NOT NULL DEFAULT 0,
    MinCharge                       NUMERIC NOT NULL DEFAULT 0,
    IsPenaltyPenalized              INTEGER NOT NULL DEFAULT 0,
    IsPenaltyAged                   INTEGER NOT NULL DEFAULT 0,
    IsPenalizedAll                  INTEGER NOT NULL DEFAULT 0,
    WaivePenaltyDefaultCodeKey      INTEGER NOT NULL DEFAULT 1 REFERENCES LineItemSetup (LineItemSetupKey),
    DiscountPenaltyType             INTEGER NOT NULL DEFAULT 0,
    DiscountPenaltyLineItemSetupKey INTEGER NOT NULL DEFAULT 1 REFERENCES LineItemSetup (LineItemSetupKey),
    DiscountPenaltyVariance         NUMERIC NOT NULL DEFAULT 0,
    DiscountPenaltyDays             INTEGER NOT NULL DEFAULT 0,
    DiscountPenaltyDaysFormulaKey   INTEGER REFERENCES EventHandler (EventHandlerKey),
    PaymentApplicationRule          INTEGER NOT NULL DEFAULT 0,
    PayDepositFirst                 INTEGER NOT NULL DEFAULT 0,
    ReadingsTracked                 INTEGER NOT NULL DEFAULT 0,
    BillPeriod                      INTEGER NOT NULL DEFAULT 0,
    UseWinterAverage                INTEGER NOT NULL DEFAULT 0,
    PayOrder                        INTEGER NOT NULL DEFAULT 0,
    CorrespondenceProcessSetupKey   INTEGER NOT NULL DEFAULT 1 REFERENCES CorrespondenceProcessSetup (CorrespondenceProcessSetupKey),
    InterimBillRun                  INTEGER NOT NULL DEFAULT 0,
    CollResolution                  TEXT NOT NULL DEFAULT '',
    CollAlertResolution             TEXT NOT NULL DEFAULT '',
    CollStatus                      TEXT NOT NULL DEFAULT '',
    LiensResolution                 TEXT NOT NULL DEFAULT '',
    LiensAlertResolution            TEXT NOT NULL DEFAULT '',
    LiensStatus                     TEXT NOT NULL DEFAULT '',
    Comments                        TEXT NOT NULL DEFAULT ''
);

-- Orders are positions from 1; 0 or NULL = not printed / calculated / paid. IsDiscount 'Y' or 'N'.
CREATE TABLE BillTypeLineItemSetup (
    BillTypeLineItemSetupKey INTEGER PRIMARY KEY AUTOINCREMENT,
    BillTypeKey              INTEGER NOT NULL REFERENCES BillType (BillTypeKey),
    LineItemSetupKey         INTEGER NOT NULL REFERENCES LineItemSetup (LineItemSetupKey),
    PrintOrder               INTEGER DEFAULT 0,
    CalculationOrder         INTEGER DEFAULT 0,
    PrincipalPayOrder        INTEGER,
    PenaltyPayOrder          INTEGER,
    IsDiscount               TEXT NOT NULL DEFAULT 'N',
    UNIQUE (BillTypeKey, LineItemSetupKey)
);

-- A surcharge or discount line (Parent) applied to another line of the same bill type (Child).
CREATE TABLE BillTypeLineItem (
    BillTypeLineItemKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Parent              INTEGER NOT NULL REFERENCES BillTypeLineItemSetup (BillTypeLineItemSetupKey),
    Child               INTEGER NOT NULL REFERENCES BillTypeLineItemSetup (BillTypeLineItemSetupKey),
    UNIQUE (Parent, Child)
);

CREATE TABLE BillTypeInsertSetup (
    BillTypeInsertSetupKey INTEGER PRIMARY KEY AUTOINCREMENT,
    BillTypeKey            INTEGER NOT NULL REFERENCES BillType (BillTypeKey),
    InsertType             TEXT NOT NULL DEFAULT '',
    InsertOrder            INTEGER NOT NULL DEFAULT 0,
    EffectiveDate          DATETIME,
    ExpireDate             DATETIME,
    ConditionalFormulaKey  INTEGER REFERENCES EventHandler (EventHandlerKey),
    Comments               TEXT NOT NULL DEFAULT ''
);

CREATE TABLE Messages (
    MessagesKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Code        TEXT NOT NULL DEFAULT '',
    Text        TEXT NOT NULL DEFAULT ''
);

CREATE TABLE BillTypeMessagesSetup (
    BillTypeMessagesSetupKey INTEGER PRIMARY KEY AUTOINCREMENT,
    BillTypeKey              INTEGER NOT NULL REFERENCES BillType (BillTypeKey),
    MessagesKey              INTEGER NOT NULL REFERENCES Messages (MessagesKey),
    EffectiveDate            DATETIME,
    ExpireDate               DATETIME,
    PrintOrder               INTEGER NOT NULL DEFAULT 0,
    ConditionFormulaKey      INTEGER REFERENCES EventHandler (EventHandlerKey)
);

CREATE TABLE BillTypeWriteOff (
    BillTypeWriteOffKey      INTEGER PRIMARY KEY AUTOINCREMENT,
    BillTypeKey              INTEGER NOT NULL UNIQUE REFERENCES BillType (BillTypeKey),
    BillType                 TEXT NOT NULL DEFAULT '',
    DefaultAdjustmentCodeKey INTEGER NOT NULL DEFAULT 1 REFERENCES LineItemSetup (LineItemSetupKey),
    DropBalanceFrom          NUMERIC NOT NULL DEFAULT 0,
    DropBalanceTo            NUMERIC NOT NULL DEFAULT 0,
    AdjustmentReason         TEXT NOT NULL DEFAULT ''
);

-- Bills, here only so that a bill type in use cannot be deleted.
CREATE TABLE Bill (
    BillKey     INTEGER PRIMARY KEY AUTOINCREMENT,
    BillTypeKey INTEGER NOT NULL REFERENCES BillType (BillTypeKey),
    BillNumber  TEXT NOT NULL DEFAULT '',
    BillDate    DATETIME
);

-- Lists of the bill type detail tab. Value is the enum member name; DefaultValue 1 marks the default rule.
CREATE TABLE PaymentApplicationRule (
    PaymentApplicationRuleKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Value                     TEXT NOT NULL UNIQUE,
    DisplayName               TEXT NOT NULL,
    DefaultValue              INTEGER NOT NULL DEFAULT 0,
    Description               TEXT NOT NULL DEFAULT ''
);

CREATE TABLE TrackBilledReadings (
    TrackBilledReadingsKey INTEGER PRIMARY KEY AUTOINCREMENT,
    Id                     TEXT NOT NULL,
    Value                  TEXT NOT NULL UNIQUE
);
