-- First-run rows of the billing tables. Dates are relative to the day the database is created.
-- Key 1 of PenaltyCode, LineItemSetup and BillType is the "none" row.
-- Bill types: 2 RESWATER (Utility, current, line items, links, inserts, messages, write-off, a bill),
-- 3 RESWATER (Utility, future), 4 COMWATER (Utility, expired), 5 PROPERTY (Tax, current),
-- 6 PERMITS (Sundry, current), 7 STORMWATER (Utility, current, nothing attached: can be deleted).

INSERT INTO PenaltyCode (PenaltyCodeKey, Code, Description) VALUES
    (1, '', 'None'),
    (2, 'LATE10', '10 percent late payment penalty'),
    (3, 'LATE5', '5 percent late payment penalty'),
    (4, 'TAXLATE', 'Tax late payment penalty');

-- TypeIndicator 1 Principal, 2 Penalty, 3 Adjustment, 4 Other; OneOffTypeIndicator 0 normal, 1 one-off,
-- 2 surcharge, 3 discount; IsDiscount 4 = Allow; BillingFamily 2 Sundry, 3 Tax, 4 Utility.
INSERT INTO LineItemSetup (LineItemSetupKey, Code, Description, EffectiveDate, ExpireDate, TypeIndicator, OneOffTypeIndicator, BillingFamily, Designation, IsDiscount, PenaltyCodeKey) VALUES
    (1, '', 'None', NULL, NULL, 0, 0, 0, NULL, 0, 1),
    (2, 'WATER', 'Water usage charge', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 1, 0, 4, NULL, 4, 2),
    (3, 'SEWER', 'Sewer service charge', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 1, 0, 4, NULL, 0, 2),
    (4, 'CONNECT', 'Connection fee', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 1, 1, 4, NULL, 0, 1),
    (5, 'SENIORDISC', 'Senior citizen discount', datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 4, 3, 4, NULL, 0, 1),
    (6, 'LATESUR', 'Late payment surcharge', datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 4, 2, 4, NULL, 0, 1),
    (7, 'PENALTY', 'Late payment penalty', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 2, 0, 4, NULL, 0, 2),
    (8, 'PENWAIVE', 'Penalty waiver', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 3, 0, 4, NULL, 0, 1),
    (9, 'ADJCR', 'Credit adjustment', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 3, 0, 4, 'CR', 0, 1),
    (10, 'EARLYDISC', 'Early payment discount', datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 4, 1, 4, NULL, 0, 1),
    (11, 'DEFPEN', 'Deferred penalty', datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 4, 0, 4, NULL, 0, 2),
    (12, 'METERRENT', 'Meter rental (retired)', datetime('now', 'localtime', 'start of day', '-3 years'), datetime('now', 'localtime', 'start of day', '-30 days'), 1, 0, 4, NULL, 0, 1),
    (13, 'IRRIGATION', 'Irrigation charge', datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 1, 0, 4, NULL, 4, 2),
    (14, 'PROPTAX', 'Property tax', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 1, 0, 3, NULL, 0, 4),
    (15, 'TAXPEN', 'Tax penalty', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 2, 0, 3, NULL, 0, 4),
    (16, 'TAXADJ', 'Tax credit adjustment', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 3, 0, 3, 'CR', 0, 1),
    (17, 'PERMIT', 'Permit fee', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 1, 1, 2, NULL, 0, 1),
    (18, 'SUNDRYADJ', 'Sundry credit adjustment', datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 3, 0, 2, 'CR', 0, 1);

INSERT INTO PaymentApplicationRule (PaymentApplicationRuleKey, Value, DisplayName, DefaultValue, Description) VALUES
    (1, 'OldestFirst', 'Oldest charges first', 1, 'A payment pays the oldest open charges first.'),
    (2, 'PayOrder', 'By line item pay order', 0, 'A payment pays the line items in their pay order.'),
    (3, 'ProRata', 'Pro rata', 0, 'A payment is spread over the open charges in proportion to their balances.');

INSERT INTO TrackBilledReadings (TrackBilledReadingsKey, Id, Value) VALUES
    (1, 'Not tracked', 'NotTracked'),
    (2, 'By bill period', 'BillPeriod'),
    (3, 'By read date', 'ReadDate');

INSERT INTO Messages (MessagesKey, Code, Text) VALUES
    (1, 'THANKS', 'Thank you for your payment.'),
    (2, 'PASTDUE', 'Your account is past due. Please pay promptly to avoid penalties.'),
    (3, 'AUTOPAY', 'Sign up for automatic payments on our web site.'),
    (4, 'HOLIDAY', 'Our offices are closed on public holidays.');

-- Formulas (EventHandler) and correspondence setups come from Framework.sql.
INSERT INTO BillType (BillTypeKey, BillType, Description, BillingFamily, EffectiveDate, ExpireDate, DueDateDays, DelinquentDateDays,
    ConditionFormulaKey, DelinquentDateFormulaKey, ViewBillImageFormulaKey, PenaltyCodeKey, MinAmount, MaxAmount, WaivePenaltyDefaultCodeKey,
    DiscountPenaltyType, DiscountPenaltyLineItemSetupKey, DiscountPenaltyVariance, DiscountPenaltyDaysFormulaKey,
    PaymentApplicationRule, ReadingsTracked, CorrespondenceProcessSetupKey, Comments) VALUES
    (1, '', 'None', 0, NULL, NULL, 0, 0, NULL, NULL, NULL, 1, 0, 0, 1, 0, 1, 0, NULL, 0, 0, 1, ''),
    (2, 'RESWATER', 'Residential water', 4, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 30, 0,
        101, 105, 106, 2, 1.00, 50.00, 8, 3, 10, 2.00, 107, 1, 1, 2, 'Monthly residential water and sewer bill.'),
    (3, 'RESWATER', 'Residential water (next rates)', 4, datetime('now', 'localtime', 'start of day', '+60 days'), NULL, 30, 15,
        101, NULL, NULL, 2, 1.00, 50.00, 8, 0, 1, 0, NULL, 1, 1, 2, ''),
    (4, 'COMWATER', 'Commercial water (retired)', 4, datetime('now', 'localtime', 'start of day', '-3 years'), datetime('now', 'localtime', 'start of day', '-30 days'), 20, 10,
        NULL, NULL, NULL, 3, 0, 0, 1, 0, 1, 0, NULL, 2, 2, 3, ''),
    (5, 'PROPERTY', 'Property tax', 3, datetime('now', 'localtime', 'start of day', '-2 years'), NULL, 60, 30,
        NULL, NULL, NULL, 4, 0, 0, 16, 0, 1, 0, NULL, 1, 0, 4, ''),
    (6, 'PERMITS', 'Permits and licences', 2, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 15, 0,
        NULL, NULL, NULL, 1, 0, 0, 1, 0, 1, 0, NULL, 3, 0, 1, ''),
    (7, 'STORMWATER', 'Storm water fee', 4, datetime('now', 'localtime', 'start of day', '-6 months'), NULL, 30, 0,
        NULL, NULL, NULL, 1, 0, 0, 1, 0, 1, 0, NULL, 0, 0, 1, '');

INSERT INTO BillTypeLineItemSetup (BillTypeLineItemSetupKey, BillTypeKey, LineItemSetupKey, PrintOrder, CalculationOrder, PrincipalPayOrder, PenaltyPayOrder, IsDiscount) VALUES
    (1, 2, 2, 1, 1, 1, 2, 'Y'),
    (2, 2, 3, 2, 2, 3, 4, 'N'),
    (3, 2, 4, 3, 3, 5, NULL, 'N'),
    (4, 2, 5, 0, 4, 6, 7, 'N'),
    (5, 2, 6, 4, 5, 8, 9, 'N'),
    (6, 2, 7, 5, 6, 10, 11, 'N'),
    (7, 2, 10, 0, 0, 12, NULL, 'N'),
    (8, 2, 12, 0, 0, NULL, NULL, 'N'),
    (9, 4, 2, 1, 1, 1, 2, 'N'),
    (10, 5, 14, 1, 1, 1, 2, 'N'),
    (11, 5, 15, 2, 2, 3, 4, 'N'),
    (12, 6, 17, 1, 1, 1, NULL, 'N');

-- SENIORDISC (4) discounts WATER (1); LATESUR (5) surcharges WATER (1) and SEWER (2).
INSERT INTO BillTypeLineItem (BillTypeLineItemKey, Parent, Child) VALUES
    (1, 4, 1),
    (2, 5, 1),
    (3, 5, 2);

INSERT INTO BillTypeInsertSetup (BillTypeInsertSetupKey, BillTypeKey, InsertType, InsertOrder, EffectiveDate, ExpireDate, ConditionalFormulaKey, Comments) VALUES
    (1, 2, 'Water conservation flyer', 1, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, NULL, 'Sent with every bill.'),
    (2, 2, 'Rate change notice', 2, datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), NULL, ''),
    (3, 2, 'Welcome letter', 3, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 109, 'New accounts only.'),
    (4, 5, 'Tax relief programme leaflet', 1, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, NULL, '');

INSERT INTO BillTypeMessagesSetup (BillTypeMessagesSetupKey, BillTypeKey, MessagesKey, EffectiveDate, ExpireDate, PrintOrder, ConditionFormulaKey) VALUES
    (1, 2, 1, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 1, NULL),
    (2, 2, 2, datetime('now', 'localtime', 'start of day', '-1 years'), NULL, 2, 108),
    (3, 5, 3, datetime('now', 'localtime', 'start of day', '-1 years'), datetime('now', 'localtime', 'start of day', '+1 years'), 1, NULL);

INSERT INTO BillTypeWriteOff (BillTypeWriteOffKey, BillTypeKey, BillType, DefaultAdjustmentCodeKey, DropBalanceFrom, DropBalanceTo, AdjustmentReason) VALUES
    (1, 2, 'RESWATER', 9, 0.01, 5.00, 'Small balance write-off');

INSERT INTO Bill (BillKey, BillTypeKey, BillNumber, BillDate) VALUES
    (1, 2, 'B-1001', datetime('now', 'localtime', 'start of day', '-20 days'));

-- User exception codes (Framework.sql) switched on for bill type 2.
INSERT INTO BatchProcessException (UserExceptionCodeKey, Process, SeverityLevel) VALUES
    (1, 2, 1),
    (2, 2, 3);
