/*
 * Each reader opens its file for reading while letting other processes read and write it, and
 * closes the reader and the stream at the end. Most methods skip a header of a fixed byte count,
 * then copy raw bytes into a pinned buffer and let Marshal.PtrToStructure map them onto a
 * Renterel3Structs type. The list readers repeat this until a read comes back short. ReadFactuur
 * has no header and follows a count-prefixed layout instead. The class keeps no state between
 * calls, so the methods can be called in any order and on any file.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace Renterel.BusinessLayer.IO.Conversie
{
    /// <summary>
    /// Reads the fixed-layout binary files of the previous version by skipping a fixed-size header
    /// and marshalling each record into the matching Renterel3Structs type.
    /// </summary>
    internal class Renterel3FileReader
    {
        internal Renterel3FileReader()
        {

        }

        /// <summary>
        /// Skips the first 454 bytes and decodes the next 3 as ASCII; if the file ends early,
        /// ReadBytes returns fewer bytes and the string is shorter. Bytes above 127 decode to '?'.
        /// </summary>
        internal string ReadMutatieValuta(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] inbuffer = new byte[3];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(454);
            inbuffer = r.ReadBytes(3);
            string valuta = System.Text.Encoding.ASCII.GetString(inbuffer);
            r.Close();
            f.Close();
            f.Dispose();
            return valuta;

        }
        /// <summary>
        /// Records start after a 466-byte header and are read back to back while a whole record
        /// is left.
        /// </summary>
        internal List<Renterel3Structs.Mutatie> ReadMutaties(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            List<Renterel3Structs.Mutatie> list = new List<Renterel3Structs.Mutatie>();
            // Marshal.SizeOf gives the unmanaged size of the struct's layout, and that size
            // decides where each record is cut, so it must equal the record length on disk;
            // changing the struct's fields or layout attributes moves every record boundary.
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.Mutatie));
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(466);
            // ReadBytes returns a shorter array at end of stream, so the loop stops at the first
            // incomplete record. For example, with a 100-byte struct and 350 bytes after the
            // header, three records are added and the last 50 bytes are ignored.
            while ((inbuffer = r.ReadBytes(structSize)).Length == structSize)
            {
                Renterel3Structs.Mutatie p;
                // Pinning keeps the garbage collector from moving the array while PtrToStructure
                // reads from its address. PtrToStructure copies the data into a new struct value,
                // so the handle can be freed right away.
                GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
                p = (Renterel3Structs.Mutatie)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.Mutatie));
                h.Free();
                list.Add(p);
                

            }
            r.Close();
            f.Close();
            f.Dispose();
            return list;
        }
        /// <summary>
        /// Uses the same record loop as ReadMutaties, but skips a 460-byte header and reads
        /// Rekeningschema records.
        /// </summary>
        internal List<Renterel3Structs.Rekeningschema> ReadSchema(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            List<Renterel3Structs.Rekeningschema> list = new List<Renterel3Structs.Rekeningschema>();
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.Rekeningschema));
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(460);
            while ((inbuffer = r.ReadBytes(structSize)).Length == structSize)
            {
                Renterel3Structs.Rekeningschema p;
                GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
                p = (Renterel3Structs.Rekeningschema)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.Rekeningschema));
                h.Free();
                list.Add(p);


            }
            r.Close();
            f.Close();
            f.Dispose();
            return list;
        }
        /// <summary>
        /// Uses the same record loop, but skips a 648-byte header and reads DebCred records. That
        /// struct's size also decides how many bytes ReadFactuur takes for the debtor.
        /// </summary>
        internal List<Renterel3Structs.DebCred> ReadDebCred(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            List<Renterel3Structs.DebCred> list = new List<Renterel3Structs.DebCred>();
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.DebCred));
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(648);
            while ((inbuffer = r.ReadBytes(structSize)).Length == structSize)
            {
                Renterel3Structs.DebCred p;
                GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
                p = (Renterel3Structs.DebCred)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.DebCred));
                h.Free();
                list.Add(p);


            }
            r.Close();
            f.Close();
            f.Dispose();
            return list;
        }
        /// <summary>
        /// Uses the same record loop, but skips a 552-byte header and reads Artikel records.
        /// </summary>
        internal List<Renterel3Structs.Artikel> ReadArtikel(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            List<Renterel3Structs.Artikel> list = new List<Renterel3Structs.Artikel>();
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.Artikel));
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(552);
            while ((inbuffer = r.ReadBytes(structSize)).Length == structSize)
            {
                Renterel3Structs.Artikel p;
                GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
                p = (Renterel3Structs.Artikel)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.Artikel));
                h.Free();
                list.Add(p);


            }
            r.Close();
            f.Close();
            f.Dispose();
            return list;
        }
        /// <summary>
        /// Uses the same record loop, but skips a 402-byte header and reads Lijst records.
        /// </summary>
        internal List<Renterel3Structs.Lijst> ReadLijst(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            List<Renterel3Structs.Lijst> list = new List<Renterel3Structs.Lijst>();
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.Lijst));
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(402);
            while ((inbuffer = r.ReadBytes(structSize)).Length == structSize)
            {
                Renterel3Structs.Lijst p;
                GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
                p = (Renterel3Structs.Lijst)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.Lijst));
                h.Free();
                list.Add(p);


            }
            r.Close();
            f.Close();
            f.Dispose();
            return list;
        }
        /// <summary>
        /// Skips the same 402 bytes as ReadLijst, but cuts the data into Rapport records, whose
        /// size may differ.
        /// </summary>
        internal List<Renterel3Structs.Rapport> ReadRapport(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            List<Renterel3Structs.Rapport> list = new List<Renterel3Structs.Rapport>();
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.Rapport));
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(402);
            while ((inbuffer = r.ReadBytes(structSize)).Length == structSize)
            {
                Renterel3Structs.Rapport p;
                GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
                p = (Renterel3Structs.Rapport)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.Rapport));
                h.Free();
                list.Add(p);


            }
            r.Close();
            f.Close();
            f.Dispose();
            return list;
        }
        /// <summary>
        /// Reads a single block and no list: 2420 bytes after a 402-byte header, mapped onto the
        /// Settings layout. The block length is this fixed count, not Marshal.SizeOf.
        /// </summary>
        internal Renterel3Structs.Settings ReadSettings(string file)
        {
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            int structSize = 2420;
            byte[] inbuffer = new byte[structSize];
            BinaryReader r = new BinaryReader(f);
            r.ReadBytes(402);
            inbuffer = r.ReadBytes(structSize);
            Renterel3Structs.Settings settings;
            GCHandle h = GCHandle.Alloc(inbuffer, GCHandleType.Pinned);
            settings = (Renterel3Structs.Settings)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.Settings));
            h.Free();
            r.Close();
            f.Close();
            f.Dispose();
            return settings;
        }
        /// <summary>
        /// Holds one parsed invoice file. Artikelen starts as an empty list so ReadFactuur can
        /// append to it, and ReadFactuur never sets FileName.
        /// </summary>
        public class FactuurImport
        {
         public string FileName;
         public short AantalRegels;
         public Renterel3Structs.FactuurDatum FactuurDatum;
         public Renterel3Structs.DebCred Debiteur;
         public Renterel3Structs.fTot Totalen;
         public List<Renterel3Structs.fArtTag> Artikelen= new List<Renterel3Structs.fArtTag>();
        }
        /// <summary>
        /// Reads fields in file order with no header skip: an Int16 line count, a FactuurDatum, one
        /// ignored byte, a DebCred, that many fArtTag lines, then an fTot. Each struct begins where
        /// the previous one ended.
        /// </summary>
        internal FactuurImport ReadFactuur(string file)
        {    
            FactuurImport factuur = new FactuurImport();
            FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            BinaryReader r = new BinaryReader(f);
            // BinaryReader reads this Int16 as little-endian. The value sets the number of article
            // lines, so 3 gives three fArtTag reads before the totals, and 0 or a negative value
            // gives none.
            factuur.AantalRegels = r.ReadInt16();

            Renterel3Structs.FactuurDatum fd;
            int structSize = Marshal.SizeOf(typeof(Renterel3Structs.FactuurDatum));
            byte[] inbuffer = new byte[structSize];
            GCHandle h = GCHandle.Alloc(r.ReadBytes(structSize), GCHandleType.Pinned);
            fd = (Renterel3Structs.FactuurDatum)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.FactuurDatum));
            h.Free();
            factuur.FactuurDatum = fd;
            // This single byte between the date and the debtor is read and discarded so that the
            // DebCred starts at the next offset.
            r.ReadByte();
            structSize = Marshal.SizeOf(typeof(Renterel3Structs.DebCred));
            inbuffer = new byte[structSize];
            h = GCHandle.Alloc(r.ReadBytes(structSize), GCHandleType.Pinned);
            Renterel3Structs.DebCred d = (Renterel3Structs.DebCred)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.DebCred));
            h.Free();
            factuur.Debiteur = d;
            structSize = Marshal.SizeOf(typeof(Renterel3Structs.fArtTag));
            inbuffer = new byte[structSize];
            // The totals come right after the last article line, so the stored count must match
            // the number of lines in the file; otherwise fTot is read from the wrong offset.
            for (int x = 0; x < factuur.AantalRegels; x++)
            {
                h = GCHandle.Alloc(r.ReadBytes(structSize), GCHandleType.Pinned);
                Renterel3Structs.fArtTag a = (Renterel3Structs.fArtTag)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.fArtTag));
                h.Free();
                factuur.Artikelen.Add(a);

            }
            structSize = Marshal.SizeOf(typeof(Renterel3Structs.fTot));
            inbuffer = new byte[structSize];
            h = GCHandle.Alloc(r.ReadBytes(structSize), GCHandleType.Pinned);
            Renterel3Structs.fTot t = (Renterel3Structs.fTot)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(Renterel3Structs.fTot));
            h.Free();
            factuur.Totalen = t;
            r.Close();
            f.Close();
            f.Dispose();
            return factuur;
        }
    }

}
