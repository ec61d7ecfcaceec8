using System.Runtime.InteropServices;

namespace Renterel.BusinessLayer.IO.Conversie
{
    public static class Renterel3Structs
    {
        #region IniFile
        /// <summary>
        /// This struct has no StructLayout attribute, so it gets the default sequential layout. It
        /// holds only byte-wide ANSI strings, so the marshaled size is 50 + 50 + 50 + 5 + 5 + 3 =
        /// 163 bytes. Adding a wider field would bring in alignment padding that the other records
        /// avoid through Pack = 1.
        /// </summary>
        public struct IniFile
        {
            /// <summary>
            /// ByValTStr reserves exactly SizeConst ANSI bytes. On reading, the string ends at the
            /// first zero byte. On writing back, the last byte becomes the terminator, so a 50-byte
            /// field holds at most 49 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string mutdir;           // Mutatie directory voor AR 3
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string fakdir;           // Factuur directory voor AR 3
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string arcdir;           // Archief directory voor AR 3
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string akode;             // foutopsporing 2 letter identificatie
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string bkode;             // identificatie voor AR2 -> AR3
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string periode;           // periode voor gegevens van AR2
        }
        #endregion

        #region Rapport
        /// <summary>
        /// Pack = 1 with an explicit Size fixes the record at 49 bytes: 3 + 23 + 23, with no
        /// padding between fields. The file is read in steps of this size, so adding, removing or
        /// resizing a field moves every later record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 49)]
        public struct Rapport
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string m_id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string makkop;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string makinhoud;
        };

        #endregion

        #region FactuurDatum
        /// <summary>
        /// 11 + 2 + 6 + 2 + 8 + 8 + 8 + 6 = 51 bytes. Only placeh is binary; every other field is
        /// fixed-width text, so dates and the number must be parsed after reading.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 51)]
        public struct FactuurDatum
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string fdatum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string spatie;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string ftyd;   /* Tijd */
            /// <summary>
            /// This two-byte binary value sits at offset 19, between two text runs. With Pack = 1
            /// it is not aligned.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)]
            public short placeh;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string fdatum1;   /* Factuurdatum 1 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string fdatum2;   /* Factuurdatum 2 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string dagen;     /* Aantal dagen */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string faktuurnr;    /* Factuurnummer */
        };

        #endregion

        #region Lijst
        /// <summary>
        /// The record is 1 + 23 = 24 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 24)]
        public struct Lijst
        {
            /// <summary>
            /// A C# char is two bytes in memory, but U1 marshals it as a single byte. That single
            /// byte is what keeps each of these fields at one byte in the file layout. The same
            /// holds for every char marked U1 below (Mono aborts on a char marked I1).
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public char code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string titel;
        };
        #endregion

        #region Settings

        /// <summary>
        /// Volgorde van veld integers
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2420)]
        public struct Settings
        {
            [MarshalAs(UnmanagedType.I2)]
            public short versie;     /* Versie-nummer tbv conversie	*/
            [MarshalAs(UnmanagedType.I2)]
            public short maxmut;     /* Max aantal mutaties factuur	*/
            [MarshalAs(UnmanagedType.I2)]
            public short maxrek;     /* Max aantal rekeningen/artikelen/debiteuren/crediteuren	*/
            [MarshalAs(UnmanagedType.I2)]
            public short maxdeb;     /* Max aantal rekeningen/artikelen/debiteuren/crediteuren	*/
            [MarshalAs(UnmanagedType.I2)]
            public short maxcre;     /* Max aantal rekeningen/artikelen/debiteuren/crediteuren	*/
            [MarshalAs(UnmanagedType.I2)]
            public short maxart;     /* Max aantal rekeningen/artikelen/debiteuren/crediteuren	*/
            /// <summary>
            /// Pairs such as paplen0/paplen1 and doorboek0/doorboek1 are separate single bytes, not
            /// one short. Their order in the file is the declaration order.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public char paplen0;     /* Papier lengte factuur short 	*/
            [MarshalAs(UnmanagedType.U1)]
            public char paplen1;     /* Papier lengte factuur hoog 	*/
            [MarshalAs(UnmanagedType.U1)]
            public char kopie;       /* Meer dan 1 kopie bij factuur	*/
            [MarshalAs(UnmanagedType.U1)]
            public char faksort;     /* Factuur sorteren op naam/relatie nr.	*/
            [MarshalAs(UnmanagedType.I2)]
            public short creveld;    /* Hoeveelste veld in naam: 1, 2, 3		*/
            [MarshalAs(UnmanagedType.I2)]
            public short debveld;    /* Hoeveelste veld in naam: 1, 2, 3		*/
            [MarshalAs(UnmanagedType.I2)]
            public short artveld;    /* Hoeveelste veld in naam: 1, 2, 3		*/
            [MarshalAs(UnmanagedType.U1)]
            public char prpoort0;    /* Printer naam van spooler-funktie	3 */ 
            [MarshalAs(UnmanagedType.U1)]
            public char prpoort1;    /* Printer naam van spooler-funktie	3 */ 
            [MarshalAs(UnmanagedType.U1)]
            public char papier;      /* Niet gebruikt (compatibiliteit)	*/
            [MarshalAs(UnmanagedType.U1)]
            public char printer;     /* Compatibiliteit met soel -p x	*/
            [MarshalAs(UnmanagedType.U1)]
            public char yesavail;    /* Niet gebruikt (compatibiliteit)	*/
            [MarshalAs(UnmanagedType.U1)]
            public char notavail;    /* Niet gebruikt (compatibiliteit)	*/
            [MarshalAs(UnmanagedType.U1)]
            public byte rekfast;
            [MarshalAs(UnmanagedType.U1)]
            public char defbtw;      /* Nederland/Belgie 0/1	*/
            [MarshalAs(UnmanagedType.I2)]
            public short orderperweek;       /* Ordernummer per week / -jaar         */
            /// <summary>
            /// Because of Pack = 1 this int starts at offset 32 and the three ints end at 44. No
            /// padding is inserted, even where a natural alignment would differ.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int maxfak;
            [MarshalAs(UnmanagedType.I4)]
            public int maxoff;       /* Max grootte factuur/offerte geheugen (per 1K)	*/
            [MarshalAs(UnmanagedType.I4)]
            public int algnummer;       /* Niet gebruikt (voorheen ts-nummer)	*/
            [MarshalAs(UnmanagedType.U1)]
            public char doorboek0;
            [MarshalAs(UnmanagedType.U1)]
            public char doorboek1;
            [MarshalAs(UnmanagedType.U1)]
            public char afboek0;
            [MarshalAs(UnmanagedType.U1)]
            public char afboek1;
            [MarshalAs(UnmanagedType.U1)]
            public char voetnoot0;
            [MarshalAs(UnmanagedType.U1)]
            public char voetnoot1;
            [MarshalAs(UnmanagedType.U1)]
            public char voorinstmut0;
            [MarshalAs(UnmanagedType.U1)]
            public char voorinstmut1;
            [MarshalAs(UnmanagedType.U1)]
            public char voorinstart0;
            [MarshalAs(UnmanagedType.U1)]
            public char voorinstart1;
            [MarshalAs(UnmanagedType.U1)]
            public char faktmode0;
            [MarshalAs(UnmanagedType.U1)]
            public char faktmode1;
            [MarshalAs(UnmanagedType.U1)]
            public char contmode0;
            [MarshalAs(UnmanagedType.U1)]
            public char contmode1;     /* Keuze voor data om af te drukken op de factuur	*/
            /// <summary>
            /// These four masks are 9 bytes each, so each can hold up to 8 characters when written
            /// back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string Masker_factuur;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string Masker_order;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string Masker_contan;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string Masker_voorraad;
            /// <summary>
            /// Eleven 11-byte strings occupy offsets 94 to 214. Keep their count and order, because
            /// Masker_artmask follows directly at offset 215.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex; /* illegal symbols for the maskers */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex10;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex11;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex20;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex21;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex30;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex31;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex40;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex41;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex50;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string ex51;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 82)]
            public string Masker_artmask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 82)]
            public string Masker_debmask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 82)]
            public string Masker_cremask;
            /// <summary>
            /// The three unsigned ints end at offset 473, so btwp0 starts at 473, which is not a
            /// multiple of 8. Pack = 1 makes that valid for marshaling; removing the Pack setting
            /// would shift these doubles and everything after them.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint indextest0;
            [MarshalAs(UnmanagedType.U4)]
            public uint indextest1;
            [MarshalAs(UnmanagedType.U4)]
            public uint indextest2;
            /// <summary>
            /// The nine doubles are raw 8-byte IEEE values, 72 bytes in all, ending at offset 545.
            /// </summary>
            [MarshalAs(UnmanagedType.R8)]
            public double btwp0;      /* Nederlandse btw-percentages L	*/ //#ALIGN
            [MarshalAs(UnmanagedType.R8)]
            public double btwp1;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp2;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp3;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp4;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp5;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp6;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp7;
            [MarshalAs(UnmanagedType.R8)]
            public double btwp8;
            /// <summary>
            /// Each printer entry is a 15-byte name followed by a 70-byte string, 85 bytes per
            /// pair. The ten pairs take 850 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn0Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn0Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn1Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn1Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn2Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn2Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn3Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn3Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn4Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn4Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn5Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn5Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn6Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn6Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn7Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn7Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn8Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn8Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string prn9Naam;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
            public string prn9Soep;   /* Nieuwe printer-namen in offerte ivm plagiaat-faq	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string naam;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string adres;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string pkode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public string plaats;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string kenmerk;
            /// <summary>
            /// fakturen and maxfakturen are adjacent 2-byte integers at offset 1493.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)]
            public short fakturen;  /* Aantal facturen tot (maxfakturen) */
            [MarshalAs(UnmanagedType.I2)]
            public short maxfakturen;
            /// <summary>
            /// The names zs00 to zs22 form a 3 × 3 set stored row by row, 30 bytes each, 270 bytes
            /// in total. masker00 to masker22 and veld00 to veld22 below follow the same row-major
            /// order.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs00;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs01;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs02;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs10;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs11;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs12;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs20;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs21;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string zs22;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker00; /* vrije gegevens */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker01;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker02;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker10;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker11;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker12;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker20;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker21;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string masker22;
            /// <summary>
            /// These six 15-byte strings start at offset 1848. They are text, not numbers, so their
            /// values must be parsed after reading.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string snum0;   /* vrije gegevens */	//#ALIGN
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string snum1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string snum2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string lnum0;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string lnum1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string lnum2;
            [MarshalAs(UnmanagedType.I2)]
            public short veld00;    /* vrije gegevens */
            [MarshalAs(UnmanagedType.I2)]
            public short veld01;
            [MarshalAs(UnmanagedType.I2)]
            public short veld02;
            [MarshalAs(UnmanagedType.I2)]
            public short veld10;
            [MarshalAs(UnmanagedType.I2)]
            public short veld11;
            [MarshalAs(UnmanagedType.I2)]
            public short veld12;
            [MarshalAs(UnmanagedType.I2)]
            public short veld20;
            [MarshalAs(UnmanagedType.I2)]
            public short veld21;
            [MarshalAs(UnmanagedType.I2)]
            public short veld22;
            [MarshalAs(UnmanagedType.I2)]
            public short sort0;    /* sorteer filters */
            [MarshalAs(UnmanagedType.I2)]
            public short sort1;
            [MarshalAs(UnmanagedType.I2)]
            public short sort2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string kopiedir;
            /// <summary>
            /// This int sits at offset 1992.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int contnummer; // Juiste nummer
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string Masker_maning;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string Masker_krtmsk;
            /// <summary>
            /// omslagnummer ends the mapped fields at offset 2018. Anything added after it would
            /// fall into the unmapped tail up to 2420, so it would not change the total size.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint omslagnummer;
        } ;
        #endregion

        #region Rekeningschema
        /// <summary>
        /// 1 + 1 + 1 + 3 + 32 + 1 + 1 + 8 + 4 + 8 = 60 bytes, matching the trailing size note.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 60)]
        public struct Rekeningschema
        {
            [MarshalAs(UnmanagedType.U1)]
            public char status0;     /* 0=niets, 1=betaald        */
            [MarshalAs(UnmanagedType.U1)]
            public char status1;     /* statusbyte in a.r fijn dan	3 */
            [MarshalAs(UnmanagedType.U1)]
            public char k_id;
            /// <summary>
            /// kode0 to kode2 are three separate bytes, not a string, so no terminator is involved.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public char kode0;   /* Kode voor rekeningschema	3 */
            [MarshalAs(UnmanagedType.U1)]
            public char kode1;
            [MarshalAs(UnmanagedType.U1)]
            public char kode2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string omsch;
            [MarshalAs(UnmanagedType.U1)]
            public char res;     /* Niet gebruikt (compatibiliteit)       */
            [MarshalAs(UnmanagedType.U1)]
            public char flag;     /* File flag	  */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string rapport;
            [MarshalAs(UnmanagedType.U4)]
            public uint kaartnr;     /* Niet gebruikt (compatibiliteit)       */
            /// <summary>
            /// Because of Pack = 1 this double sits at offset 52 without alignment padding.
            /// </summary>
            [MarshalAs(UnmanagedType.R8)]
            public double budget;     /* Niet gebruikt (compatibiliteit)		8 */
            //sizeof (Rekeningschema) = 0x3C=60
        } ;
        #endregion

        #region Mutatie
        /// <summary>
        /// 7 status bytes + 1 + 4 + 4 + 4 + 8 + 8 + 2 + 22 + 4 + 1 + 1 = 66 bytes, matching the
        /// trailing size note. bedrag therefore starts at offset 20 and btwbedrag at 28.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size=66)]
        public struct Mutatie
        {
            /// <summary>
            /// status0 to status5, k_id and debcr are eight single bytes at offsets 0 to 7. rek
            /// starts at offset 8.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public char status0;
            [MarshalAs(UnmanagedType.U1)]
            public char status1;
            [MarshalAs(UnmanagedType.U1)]
            public char status2;
            [MarshalAs(UnmanagedType.U1)]
            public char status3;
            [MarshalAs(UnmanagedType.U1)]
            public char status4;
            [MarshalAs(UnmanagedType.U1)]
            public char status5;
            [MarshalAs(UnmanagedType.U1)]
            public char k_id;

            /* Kostenplaats     */

            [MarshalAs(UnmanagedType.U1)]
            public char debcr;    /* Debet/Credit symbool +/-	3 */
            [MarshalAs(UnmanagedType.U4)]
            public uint rek;
            [MarshalAs(UnmanagedType.U4)]
            public uint tgr;      /* Tegenrekening	1*/
            [MarshalAs(UnmanagedType.I4)]
            public int boeknr;    //4 
            [MarshalAs(UnmanagedType.R8)]
            public double bedrag;
            [MarshalAs(UnmanagedType.R8)]
            public double btwbedrag;
            /// <summary>
            /// datum is a raw 16-bit unsigned value at offset 36, not a text date like the ones in
            /// the other records.
            /// </summary>
            [MarshalAs(UnmanagedType.U2)]
            public ushort datum;    //2
            /// <summary>
            /// This field is 22 bytes, so it holds at most 21 characters when written back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
            public string omschrijving;
            [MarshalAs(UnmanagedType.U4)]
            public uint cd;
            [MarshalAs(UnmanagedType.U1)]
            public byte fl1;    //1
            [MarshalAs(UnmanagedType.U1)]
            public byte fl2;    //1
            //Sizeof = 0x42=66
        } ;

        #endregion

        #region Artikel
        /// <summary>
        /// 41 bytes of codes and identifiers + 72 bytes of ten-character numeric text + 8 + 31 =
        /// 152 bytes, matching the trailing size note.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 152)]
        public struct Artikel
        {
            [MarshalAs(UnmanagedType.U1)]
            public char status;    /* Betaald / Niet Betaald	2 */
            /// <summary>
            /// stat is a 2-byte string, unlike the two separate status bytes in fArtTag. Both
            /// layouts take the same 2 bytes at offsets 1 to 2.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string stat;          /* Either R,L,S,M,D No O BSBSBS M=ARPROMRT	3 */
            /// <summary>
            /// A ByValTStr of size 1 leaves no room for content once the terminator byte is
            /// counted, so on read the string is cut at the first zero byte and on write-back this
            /// field can only hold the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1)]
            public string abtwkode;      /* 0 = percentages 1 = (NL) 2 = (BE)	3 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string sort;  /* Artikel sorteer veld (1)	16 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string adatum;        /* Aanmaak datum	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string artnummer;     /* Artikel nummer	16 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string eenheid;       /* Gewicht of b.v. kg,ltr,etc.	*/
            [MarshalAs(UnmanagedType.U1)]
            public char btwkode0;    /* BTW Kode met 1-4 tarieven (eerste)	11 */
            [MarshalAs(UnmanagedType.U1)]
            public char btwkode1;    /* BTW Kode met 1-4 tarieven (tweede)	11 */
            [MarshalAs(UnmanagedType.U1)]
            public char btwkode2;    /* BTW Kode van boek.          	11 */
            /// <summary>
            /// Prices, quantities and stock levels are fixed-width text, not binary numbers. They
            /// must be parsed with the number format they were written in.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string verkoop;       /* Prijs van artikel aan klant	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string korting;       /* Kortingspercentage per artikel	6 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string groep;         /* Artikelgroep voor crosstellingen	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string omzet;         /* Omzet per artikel                10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string inkoop;        /* Inkoop prijs	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string voorraad;      /* Voorraad in Nederlands-Bel formaat bv:30.000	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string minvoorraad;   /* Minimum voorraad	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string vrdbestel;     /* Minimum te bestellen	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string lever;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string omschrijving;
            //sizeof Artikel = 0x98 = 152
        } ;
        #endregion

        #region DebCred
        /// <summary>
        /// 109 + 5 × 25 + 9 + 1 + 4 = 248 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 248)]
        public struct DebCred
        {
            /// <summary>
            /// The same layout serves both debtor and creditor records; nothing in the bytes tells
            /// the two apart.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public char status;    /* 0 = niks         1 = betaald	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string ddatum;        /* aanmaak datum	7 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string debnummer;     /* relatie nummer	   6	5	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string naam;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string adres;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string postkode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string plaats;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string korting;       /* kortingspercentage per persoon   4  ( & Bedrag Stat )         */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string extra1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string extra2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string extra3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string extra4;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
            public string extra5;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string sort;  /* Sorteer veld (1)	16	9 */
            [MarshalAs(UnmanagedType.U1)]
            public char memo;
            /// <summary>
            /// omzet is a 4-byte binary int at offset 244. In Artikel, by contrast, omzet is 10
            /// bytes of text.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int omzet; //#ALIGN
        } ;
        /* Referenties Debiteur naam Crediteur */
        #endregion

        #region fArtTag
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 236)]
        public struct fArtTag
        {
            [MarshalAs(UnmanagedType.U1)]
            public char status;    /* Betaald / Niet Betaald	2 */
            /// <summary>
            /// stat1 and stat2 are private but still occupy bytes 1 and 2 of the record. Removing
            /// them would shift every later field.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            char stat1;    /* Either S, H, M, D  No O	3 */
            [MarshalAs(UnmanagedType.U1)]
            char stat2;    /* Either S, H,       No O	3 */
            [MarshalAs(UnmanagedType.U1)]
            public char abtwkode;      /* 0 = percentages 1 = (NL) 2 = (BE)	3 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string sort;  /* Artikel sorteer veld (1)	16 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string adatum;        /* Aanmaak datum	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string artnummer;     /* Artikel nummer	16 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string eenheid;       /* Gewicht of b.v. kg,ltr,etc.	*/
            [MarshalAs(UnmanagedType.U1)]
            public char btwkode0;    /* BTW Kode met 1-4 tarieven (eerste)	11 */
            [MarshalAs(UnmanagedType.U1)]
            public char btwkode1;    /* BTW Kode met 1-4 tarieven (tweede)	11 */
            [MarshalAs(UnmanagedType.U1)]
            public char btwkode2;    /* BTW Kode van boek.          	11 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string verkoop;       /* Prijs van artikel aan klant	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string korting;       /* Kortingspercentage per artikel	6 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string groep;         /* Artikelgroep voor crosstellingen	*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string omzet;         /* Omzet per artikel                10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string inkoop;        /* Inkoop prijs	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string voorraad;      /* Voorraad in Nederlands-Bel formaat bv:30.000	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string minvoorraad;   /* Minimum voorraad	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string vrdbestel;     /* Minimum te bestellen	10 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string lever;
            /// <summary>
            /// omschrijving here is 60 bytes. In Artikel the same field is 31 bytes, so the offsets
            /// of the two layouts differ from lever onward.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
            public string omschrijving;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string extra;            /* "Extra" ruimte voor andere data's : Bij mutaties in kostenplaatsen en kostendragers.	9*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string aantal;        /* Gekozen aantal	6 */
            /// <summary>
            /// Three 11-byte text amounts start at offset 198.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string kortingbedrag;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string btwbedrag;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string bedrag;
            /// <summary>
            /// regel and artpos are binary shorts at offsets 231 and 233.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)]
            public short regel;
            [MarshalAs(UnmanagedType.I2)]
            public short artpos; /* Waar op het scherm te zetten */						//#ALIGN																/* Artikel positie van ra`vis van artikellijst	4 */

        };
        #endregion

        #region fTot
        /// <summary>
        /// 23 text fields × 12 bytes = 276 bytes. The ten goederen and ten btwbedrag entries are
        /// indexed 0 to 9 and are paired by that index.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 276)]
        public struct fTot
        {
            /// <summary>
            /// Each field is 12 bytes, so it holds at most 11 characters when written back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen0;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen1;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen2;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen3;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen4;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen5;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen6;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen7;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen8;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string goederen9;        /* Goederen totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag0;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag1;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag2;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag3;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag4;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag5;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag6;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag7;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag8;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string btwbedrag9;       /* BTW-Bedrag totaal per BTW-Groep	12 */
            /// <summary>
            /// faktuurTotaalIncBtw starts at offset 240, after the twenty per-group fields.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string faktuurTotaalIncBtw;     /* Totaal factuur bedrag incl. BTW	12 */
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string faktuur1;         /*11+1 Totaal excl. BTW + Totaal incl. BTW (ind. temp)*/
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string faktuur2;         /*11+1 Totaal excl. BTW + Totaal incl. BTW (ind. temp)*/
        } ;
        #endregion
    }//end Renterel conversion structs
}
