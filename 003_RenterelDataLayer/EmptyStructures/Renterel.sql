-- Empty administratie (SQLite), copied by SQLite.Administratie.CreateEmptyAdministratie.
-- Current layout, settings dbversion 62: CheckDatabaseVersion runs no upgrade step and UpdateIndexes adds the indexes.
-- Declared types are read back by System.Data.SQLite: int -> Int32 for (int)/enum casts, bigint -> Int64 for (long),
-- money -> Decimal, bit -> Boolean, datetime -> DateTime, nchar/varchar/text -> String, blob -> byte[].
-- Build: python3 -c "import sqlite3; sqlite3.connect('Renterel.db3').executescript(open('Renterel.sql').read())"
PRAGMA encoding = 'UTF-16le';
PRAGMA page_size = 8192;

CREATE TABLE [settings] ([key] TEXT, [value] TEXT);
INSERT INTO [settings] ([key], [value]) VALUES ('dbversion', '62');

CREATE TABLE [keys] ([tablename] TEXT, [lastvalue] INTEGER);

CREATE TABLE [mutatie] ([id] int, [rek] bigint, [tgr] bigint, [boeknr] int, [bedrag] money, [btw] money, [originalbtw] money,
  [parentid] int, [description] varchar, [datum] datetime, [afschriftnr] int, [originalbedrag] money, [originalvaluta] nchar(3),
  [boekjaar] int, [periode] int, [status] int, [deleted] int, [openingsbalans] bit, [guid] nchar(48), [btwcode] bigint,
  [mutatiefiles] VARCHAR, [extra] VARCHAR, [rektype] int, [tgrtype] int, [type] int, [week] int, [maand] int,
  [created] datetime, [modified] datetime);

CREATE TABLE [boekjaar] ([id] int, [jaar] int, [description] varchar, [actief] bit, [deleted] int, [startdatum] datetime,
  [einddatum] datetime, [factuurnummer] int, [bonnummer] int, [ordernummer] int, [lock] bit, [created] datetime, [modified] datetime);

CREATE TABLE [btwgroep] ([id] int, [code] bigint, [description] varchar, [percentage] money, [deleted] int, [extra] VARCHAR,
  [created] datetime, [modified] datetime);

CREATE TABLE [rapport] ([id] int, [code] bigint, [description] varchar, [deleted] int, [system] bit, [filters] VARCHAR,
  [niettotaliseren] int, [created] datetime, [modified] datetime);
CREATE TABLE [rapportlink] ([rapportid] int, [type] int, [code] bigint, [fkid] int, [rank] int);

CREATE TABLE [rekeningschema] ([id] int, [code] bigint, [description] varchar, [type] int, [subtype] int, [btwcode] bigint,
  [defaultdesc] varchar, [balansvw] int, [parentid] int, [deleted] int, [defaulttgr] bigint, [extra] VARCHAR,
  [created] datetime, [modified] datetime);
CREATE TABLE [rekeningkaart_subrekeningkaart] ([rekid] int, [subrekid] int, [rek] bigint, [subrek] bigint);

CREATE TABLE [debcred] ([id] int, [code] bigint, [naam] varchar, [type] int, [adresvestigingid] int, [adresfactuurid] int,
  [adresverzendid] int, [btwnummer] varchar, [rekeningnr] varchar, [zoekcode] varchar, [parentid] int, [deleted] int,
  [kortingspercentage] money, [memo] varchar, [extra1] varchar, [extra2] varchar, [extra3] varchar, [extra4] varchar,
  [extra5] varchar, [extra6] varchar, [extra7] varchar, [extra8] varchar, [extra9] varchar, [extra10] varchar,
  [created] datetime, [modified] datetime);

CREATE TABLE [adres] ([id] int, [naam1] varchar, [naam2] varchar, [adres] varchar, [postcode] varchar, [plaats] varchar,
  [staat] varchar, [land] varchar, [tel] varchar, [fax] varchar, [mail] varchar, [format] varchar, [deleted] int, [type] int,
  [created] datetime, [modified] datetime);

CREATE TABLE [artikel] ([id] int, [nummer] varchar, [sortnumeriek] nchar(32), [omschrijving] varchar, [verkoopprijs] money,
  [valuta] nchar(3), [korting] money, [eenheid] varchar, [omzetkaart] bigint, [btwinclusief] bit, [voorraad] money,
  [inkoopprijs] money, [ivaluta] nchar(3), [minvoorraad] money, [bestelaantal] money, [leverancier] varchar, [zoekcode] varchar,
  [deleted] int, [memo] varchar, [btwcode] bigint, [extra1] varchar, [extra2] varchar, [extra3] varchar, [extra4] varchar,
  [extra5] varchar, [extra6] varchar, [extra7] varchar, [extra8] varchar, [extra9] varchar, [extra10] varchar,
  [created] datetime, [modified] datetime);

CREATE TABLE [factuur] ([id] int, [nummer] int, [datum] datetime, [lock] bit, [deleted] int, [doorgeboekt] int, [boekjaar] int,
  [type] int, [extnummer] int, [debxml] varchar, [subtype] int DEFAULT 0, [debcode] bigint, [naam] varchar, [adresid] int,
  [btwnummer] nchar(50), [totaal] money, [totaalbtw] money, [valuta] nchar(3), [created] datetime, [modified] datetime);
CREATE TABLE [factuurregel] ([id] int, [factuurid] int, [rank] int, [type] int, [artikelnummer] varchar, [omzetkaartnr] bigint,
  [omschrijving] varchar, [aantal] money, [prijs] money, [prijsper] money, [prijsincbtw] bit, [btwcode] bigint,
  [btwpercentage] money, [kortingspercentage] money, [kortingsbedrag] money, [regeltotaal] money, [btwtotaal] money,
  [btw] money, [extra] varchar);

CREATE TABLE [files] ([directory] nchar(128), [filename] nchar(128), [created] datetime, [modified] datetime, [data] blob,
  [npart] int, [nparts] int, [length] int);

CREATE TABLE [RenterelInstance] ([id] int, [guid] nchar(48), [ip] nchar(48), [port] nchar(6), [lastpoll] datetime,
  [created] datetime, [modified] datetime);
-- Older name of RenterelInstance; still counted by GetListenerCount, indexed by UpdateIndexes and listed in Tables().
CREATE TABLE [arproinstance] ([id] int, [guid] nchar(48), [ip] nchar(48), [port] nchar(6), [lastpoll] datetime,
  [created] datetime, [modified] datetime);
CREATE TABLE [DatabaseEvent] ([id] int, [guid] nchar(48), [timestamp] datetime, [eventcode] nchar(32), [eventdata] VARCHAR);

CREATE TABLE [Valuta] ([id] int, [code3] nchar(4), [code1] nchar(3), [description] nchar(60), [deleted] int);
CREATE TABLE [ExchangeRate] ([id] int, [from] nchar(4), [to] nchar(4), [xchg] money, [deleted] int);

CREATE TABLE [Criteria] ([id] int, [code] nchar(48), [criteria] VARCHAR, [values] VARCHAR, [rank] int, [volgnr] int);
CREATE TABLE [BankSettings] ([ID] int, [Name] nchar(100), [FileType] nchar(10), [Rek] varchar, [Last] varchar,
  [FileName] nchar(512), [Volgnr] int);

CREATE TABLE [ShopData] ([id] int, [cboid] nchar(128), [newcboid] nchar(128), [data] TEXT, [status] int, [table] nchar(128),
  [debcode] nchar(128), [date] datetime);
