-- The customer's Oracle table that AttendanceImporter.StartImport reads and writes.
CREATE TABLE EMP_ATT_TEMP
(
    EMP_CD VARCHAR2(20),
    ATT_DATE VARCHAR2(10),
    ATT_TIME VARCHAR2(8),
    IpAddress VARCHAR2(40),
    ATT_FLAG VARCHAR2(1)
)
