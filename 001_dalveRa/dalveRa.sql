-- Schema of dalveRa.sqlite. DbContext runs this file when the database does not exist yet.
CREATE TABLE Device
(
    DeviceID INTEGER PRIMARY KEY AUTOINCREMENT,
    IPAddress TEXT NOT NULL,
    Port INTEGER NOT NULL,
    ModelNo TEXT,
    Name TEXT,
    Status INTEGER NOT NULL DEFAULT 1,
    SerialNo TEXT
);
