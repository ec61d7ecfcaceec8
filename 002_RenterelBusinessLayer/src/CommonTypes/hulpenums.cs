/*
 * Shared enumerations for the business layer. Several members carry System.ComponentModel
 * Description attributes holding Dutch display text, which can be read back through reflection to
 * show a label for a value. Some enums set their first member to 1 explicitly, others start at the
 * C# default of 0, so the numeric value stored or compared for a member depends on which enum it
 * belongs to.
 */
using System.ComponentModel;

// Alle enum types die niet in de Business Layer zelf hoeven te worden gedecleareerd zijn hier te vinden om dubbele code te voorkomen.
namespace CommonTypes
{
    /// <summary>
    /// Numbering starts at 1, so Debiteur is 2 and EmailSent is 7, and default(FactuurFilterType),
    /// which is 0, matches no named member.
    /// </summary>
    public enum FactuurFilterType { Nummer = 1, Debiteur, Datum, Periode, DatumPeriode, Printed, EmailSent }

    /// <summary>
    /// Succes is 0, so an uninitialised ImportResult reads as success; the rest count up from
    /// ImportError = 1 in declaration order. StartFailedForUnknownReason and
    /// LaunchFailedCannotFindApplication share the same Description text, so the label alone cannot
    /// tell them apart.
    /// </summary>
    public enum ImportResult { 
        [Description("OK")]                                     Succes = 0, 
        [Description("Fout bij importeren")]                    ImportError, 
        [Description("Import na vergelijken afgebroken")]       AbortAfterCompare,
        [Description("Keuzemenu gevonden tijdens import")]      UnexpectedDialog,
        [Description("Kon importbestand niet openen")]          CannotOpenFile,
        [Description("Kon importbestand niet verwerken")]       CannotReadFile,
        [Description("Import bevat ongeldige gegevens")]        InvalidData,
        [Description("Import bevat meerdere bestanden")]        MoreThanOneFile,
        [Description("Opstarten import proces mislukt")]        StartFailedForUnknownReason,
        [Description("Import hoofdscherm niet gevonden")]        CannotFindWindow,
        [Description("Opstarten import proces mislukt")]        LaunchFailedCannotFindApplication,
        [Description("Onjuist importbestand gekozen")]          WrongFileTypeToOpen,
        [Description("Onjuist exportbestand gekozen")]          WrongFileTypeToImport,
        [Description("Importbestand niet gevonden")]            CannotFindFile,
        [Description("Importvenster niet gevonden")]            CannotFindImport,
        [Description("Kon pagina niet openen")]                 CannotLoad,
        [Description("Kon verbinding met database niet maken")] CannotDbConnect,
        [Description("Overschrijven mislukt")]                  CannotMove,
        [Description("Kon locatie voor nieuw bestand niet vinden")] CannotFindTargetFile,
        [Description("Geforceerde overschrijving gecanceld")]   AbortedOverwrite
    };

    /// <summary>
    /// Numbered from 1, so String is 1 and Money, the last member, is 10.
    /// </summary>
    public enum FilterItemType { String=1, Boolean, Date, Target, Integer, Single, MoneyExcl, MoneyIncl, StringQuote, Money };

    public enum WebListFormat { Csv=1, Xml };

    public enum UpdateType { Add=1, Update, Rename, Replace, AskRename };

    public enum FieldType { Int=1, String, Date, Bool, TimeSpan, Money, Single }

    /// <summary>
    /// Counts from 0 (CashSale) to 6 (Statement); the Description strings are the labels shown for
    /// each cash transaction kind.
    /// </summary>
    public enum CashType { [Description("normaal")] CashSale=0, [Description("betaling")] CreditSale,
         [Description("retour")] CashRefund, [Description("krediet verstrekking")] Loan, [Description("restitutie krediet")] LoanRefund, [Description("retour krediet")] LoanReturn,
         [Description("afrekening")] Statement };

    /// <summary>
    /// The explicit values keep each member's number fixed even if members are reordered.
    /// </summary>
    public enum ProductUpdateType { UnitSale = 0, UnitPurchase = 1 }

    public enum AdressType { Bezoek, Post }

    public enum EisProvenieEnum { Geen, Artikel, Eenheid, Voorraad }

    public enum LogContext { General, Work }

    public enum QuantityUpdateType { ReorderLevel = 0, PurchaseUnitSize = 1, SaleUnitSize = 2 }

    public enum FilterType
    {
        /// <summary>
        /// No explicit values, so DebiteurNummer is 0 and AlwaysMultiplierZero is 11, and inserting
        /// a member shifts every later value.
        /// </summary>
        DebiteurNummer, DebiteurNaam, HoofdGroep, FijnGroep,
        CriteriumGroep, ArtikelNummer, OmschrijvingArtikel, SoortArtikel,
        MachtigingsType, ArtikelVoorraad, HideEmptyRows, AlwaysMultiplierZero
    }

    /// <summary>
    /// For a Get User Dialog: used to specify the type, and what should be selected by default
    /// </summary>
    public enum UserDialogType { Work, Materieel, Werknemer };
}
