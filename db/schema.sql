CREATE EXTENSION IF NOT EXISTS pgcrypto;

CREATE TABLE AppUser (
    Username text PRIMARY KEY,
    PasswordHash text NOT NULL
);

CREATE TABLE BillingQueue (
    BillingQueueId serial PRIMARY KEY,
    BillingEventId text NOT NULL,
    BillingEventMessage text NOT NULL,
    DomainUsernameId int NOT NULL,
    ServerDatacenter text NOT NULL,
    HostServerId text NULL,
    Status text NOT NULL DEFAULT 'Queued',
    HttpResponseCode int NULL,
    ProcessedAt timestamptz NULL
);
