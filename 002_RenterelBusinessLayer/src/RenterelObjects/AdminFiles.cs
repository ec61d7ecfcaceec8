/*
 * Copies each file of one administration's admin file tree into another, with a progress message
 * and a cancel check after each file. Paths are rebuilt from each file node's dir and name
 * attributes, so the source and destination use the same path.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
    using System;
    using Renterel.DataLayer.Tables;
    using MelriNor.Xml;

    using TractieTypesEntities = CommonTypes.Entities;

    using TractieTypesClauses = CommonTypes.Clauses;
    using TractieTypesData = CommonTypes.Data;


    public class AdminFiles : AdministratieBase
    {
        protected Filesystem DLTable;

        internal AdminFiles(Administratie blRoot, Filesystem dlTable)
            : base(blRoot)
        {
            this.DLTable = dlTable;
        }

        public bool ImportExport(Administratie source, Administratie destination, string msg)
        {
            this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Bestanden " + msg + "...");

            string uri = @"DB.admin://";

            Node tree = source.GetFileSystemTree(uri, true);
            foreach (Node fnode in tree.SelectNodes("//file"))
            {
                string path = uri + fnode.GetAttribute("dir") + "\\" + fnode.GetAttribute("name");
                byte[] data = source.LoadFile(path);
                string meta = source.GetMetadata(path);
                // The saved time is the moment of copying, not the source file's time; the data
                // and metadata read from the source are passed on as they are.
                destination.SaveFile(path, data, DateTime.UtcNow, meta);

                // Cancel is checked only after a save, so files already copied stay in the
                // destination and the method returns false.
                if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                {
                    //abort
                    return false;
                }
            }
            return true;
        }
    }
}
