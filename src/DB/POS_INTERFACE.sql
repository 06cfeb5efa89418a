-- Payment interface settings, per store (FDBH, -1 for every store) and till (VAL4).
CREATE TABLE POS_INTERFACE (
    ID        INTEGER NOT NULL,
    FDBH      INTEGER NOT NULL,
    NAME      TEXT,
    APPKEY    TEXT,
    APPSECRET TEXT,
    URL       TEXT,
    VAL1      TEXT,
    VAL2      TEXT,
    VAL3      TEXT,
    VAL4      TEXT,
    VAL5      TEXT,
    VAL6      TEXT,
    VAL7      TEXT,
    VAL8      TEXT,
    VAL9      TEXT
);
