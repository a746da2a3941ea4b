-- Stand-in for the Symantec CMDB on SQL Server: the dbo.vuser view that GetUser reads, as a PostgreSQL table.
-- Text is citext, as SQL Server's default collation compares without case; the column that the query names
-- unquoted is stored as lowercase name, since PostgreSQL folds unquoted names.
CREATE EXTENSION IF NOT EXISTS citext;

-- T-SQL's string concatenation.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

CREATE SCHEMA dbo;

CREATE TABLE dbo.vuser (
	"Guid" uuid PRIMARY KEY,
	name citext,
	"Domain" citext,
	"Personal Title" citext,
	"Given Name" citext,
	"Initials" citext,
	"Surname" citext,
	"Display Name" citext,
	"Office Location" citext,
	"Office Telephone" citext,
	"Email" citext,
	"Job Title" citext,
	"Department" citext,
	"Company" citext,
	"Home Telephone" citext,
	"Mobile" citext,
	"Pager" citext,
	"Facsimile" citext,
	"Street Address" citext,
	"PO Box" citext,
	"City" citext,
	"State" citext,
	"Zip" citext,
	"Country" citext
);

INSERT INTO dbo.vuser VALUES
	('8f1c2a7e-1d3b-4c5a-9e6f-0a1b2c3d4e01', 'jsmith', 'CORP', 'Mr', 'John', 'JS', 'Smith', 'John Smith', 'London HQ',
	 '+44 20 7946 0001', 'john.smith@example.com', 'Systems Analyst', 'IT', 'Example Ltd', '+44 20 7946 0101',
	 '+44 7700 900001', '+44 7700 900101', '+44 20 7946 0201', '1 High Street', 'PO 11', 'London', 'Greater London',
	 'EC1A 1AA', 'United Kingdom'),
	('8f1c2a7e-1d3b-4c5a-9e6f-0a1b2c3d4e02', 'ASMITHERS', 'CORP', NULL, 'Anna', NULL, 'Smithers', 'Anna Smithers', 'Leeds',
	 '+44 113 496 0002', 'anna.smithers@example.com', 'Service Desk Lead', 'Support', 'Example Ltd', NULL,
	 '+44 7700 900002', NULL, NULL, '2 Park Row', NULL, 'Leeds', 'West Yorkshire', 'LS1 5AB', 'United Kingdom'),
	('8f1c2a7e-1d3b-4c5a-9e6f-0a1b2c3d4e03', 'kjones', 'CORP', 'Ms', 'Karen', 'KJ', 'Jones', 'Karen Jones', 'Cardiff',
	 '+44 29 2018 0003', 'karen.jones@example.com', 'Accountant', 'Finance', 'Example Ltd', NULL,
	 NULL, NULL, NULL, '3 Queen Street', NULL, 'Cardiff', NULL, 'CF10 2BU', 'United Kingdom'),
	('8f1c2a7e-1d3b-4c5a-9e6f-0a1b2c3d4e04', 'mgarcia', 'EMEA', NULL, 'Maria', NULL, 'Garcia', 'Maria Garcia', NULL,
	 NULL, 'maria.garcia@example.com', NULL, 'Sales', 'Example SL', NULL,
	 NULL, NULL, NULL, NULL, NULL, 'Madrid', NULL, '28013', 'Spain');
