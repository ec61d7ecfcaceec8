/*
 * Lists the fields a clause can refer to. None is pinned to 0 and every later member counts up by
 * one in declared order, so the position of a member is its value. Inserting or reordering members
 * shifts the value of every member after it.
 */
namespace CommonTypes.Clauses
{
  public enum ClauseEntity
  {
    /// <summary>
    /// Because None is 0, default(ClauseEntity) is None. The values then run Never 1, Always 2, ID
    /// 3, Description 4 and so on.
    /// </summary>
    None = 0,
    Never,
    Always,

    ID,
    Description,
    Code,

    Percentage,

    RekNr,
    TgrNr,
    BoekNr,
    Bedrag,

    Btw,

    ParentID,
    Datum,
    AfschriftNr,

    OriginalBedrag,
    OriginalValuta,

    Boekjaar,
    Periode,

    Type,

    BTWCode,
    DefaultDesc,

    BalansVW,

    Status,

    Deleted,
    Created,
    Modified,

    Naam1,
    Naam2,
    Adres,
    Postcode,
    Naam,
    ZoekCode,
    Plaats,
    Staat,
    Land,
    Tel,
    Fax,
    Mail,

    Format,

    AdresVestigingID,
    AdresFactuurID,
    AdresVerzendID,


    BTWNummer,


    Nummer,
    Omschrijving,
    VerkoopPrijs,
    Korting,
    Eenheid,
    OmzetKaartNr,
    BTWInclusief,
    Voorraad,
    InkoopPrijs,
    MinVoorraad,
    BestelAantal,
    Leverancier,


    Aantal,
    ArtikelNummer,
    Prijs,


    Lock,

    FactuurID,
    Doorgeboekt,
    Rank,


    RekeningNr,
    Jaar,

    Actief,


    Memo,
    AbsBedrag,
    AbsBtw,


    SubType,
    RekType,
    TgrType,
    StartDatum,
    EindDatum,

    Openingsbalans,

    DBNaam,
    DBServer,
    UserName,
    Password,


    FactuurNummer,
    BonNummer,
    OrderNummer,


    System,

    Filters,
    NietTotaliseren,

    /// <summary>
    /// Extra1 to Extra10 are ten consecutive values, so Extra1 + (n - 1) is Extran.
    /// </summary>
    Extra1,
    Extra2,
    Extra3,
    Extra4,
    Extra5,
    Extra6,
    Extra7,
    Extra8,
    Extra9,
    Extra10,

    /// <summary>
    /// The Vestiging, Verzend and Factuur groups list the same seven suffixes in the same order
    /// (Plaats, Postcode, Adres, Naam1, Naam2, Staat, Land), so matching members are exactly seven
    /// apart.
    /// </summary>
    AdresVestigingPlaats,
    AdresVestigingPostcode,
    AdresVestigingAdres,
    AdresVestigingNaam1,
    AdresVestigingNaam2,
    AdresVestigingStaat,
    AdresVestigingLand,

    AdresVerzendPlaats,
    AdresVerzendPostcode,
    AdresVerzendAdres,
    AdresVerzendNaam1,
    AdresVerzendNaam2,
    AdresVerzendStaat,
    AdresVerzendLand,

    AdresFactuurPlaats,
    AdresFactuurPostcode,
    AdresFactuurAdres,
    AdresFactuurNaam1,
    AdresFactuurNaam2,
    AdresFactuurStaat,
    AdresFactuurLand,


    Valuta,

    TotaalBTW,
    Totaal,
    RegelTotaal,
    BTWTotaal,
    ExtNummer,


    Xml,


    LastFQPath,
    Target,
    WindowsName,
    Settings,
    Guid,

    EventCode,
    EventData,


    IP,
    LastPoll,
    Port,
    Timestamp,


    PrijsPer,
    PrijsIncBTW,
    KortingPercentage,
    KortingBedrag,
    Extra,
    BTWPercentage,
    DebXml,

    Month,
    Week,
    Code3,
    Code1,

    From,
    To,
    Xchg,
    OriginalBtw,
    SortNumeriek,
    Criteria,
    Values,
    Name,

    FileType,
    Rek,
    Last,
    FileName,
    Volgnr,
    Source,
    MutatieFiles,
    RenterelSettings,
    DefaultTgr,
    Data,
    CBoID,
    NewCBoID,
    Table,

    Action,

    DebCode,
    /// <summary>
    /// Date is the last member, so adding new members after it leaves every existing value
    /// unchanged.
    /// </summary>
    Date
  }
}
