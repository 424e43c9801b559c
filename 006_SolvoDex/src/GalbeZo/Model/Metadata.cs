/*
 * Writes a metadata file for the active drawing by walking every object in model space inside one
 * read-only transaction and passing block references, their attributes, single-line text and
 * multi-line text to a MetadataWriter. Each block reference becomes a bracketed group: its name
 * and layer, its insertion point, then its attributes, then the attribute definitions found in its
 * block definition. Optional trace logging runs alongside into a file in the plug-in temp
 * directory. The log is opened first and closed last, around the writer's Open and Close.
 */
using System;
using System.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.IO;
using SolvoDex;

namespace GalbeZo.Model
{
    class Metadata
    {
        /// <summary>
        /// Gates all three logging helpers; the constructor sets it to false, and nothing shown
        /// sets it to true.
        /// </summary>
        private bool m_bLog;
        private Stream m_fileLog;
        private TextWriterTraceListener m_listenerStream;

        public Metadata()
        {
            m_bLog = false;
        }

        private void InitLog()
        {
            if(m_bLog == true)
            {
                // The log file is created or overwritten on each call, and the listener stays
                // registered with Trace until CloseLog.
                m_fileLog = System.IO.File.Create(Interface.GetPlugInTempDir() + "acad.log");
                m_listenerStream = new TextWriterTraceListener(m_fileLog);
                Trace.Listeners.Add(m_listenerStream);
            }
        }

        private void Log(string text)
        {
            if (m_bLog == true)
            {
                Trace.TraceInformation(text);
            }
        }

        private void CloseLog()
        {
            if(m_bLog == true)
            {
                Trace.Flush();
                // The listener is closed before its underlying stream so the flushed trace text
                // reaches the file first.
                m_listenerStream.Close();
                m_fileLog.Close();
            }
        }

        /// <summary>
        /// Returns false when an exception occurs while the metadata file is written, and true
        /// otherwise.
        /// </summary>
        public bool GenerateMetadata(string metadataFileName, Document doc)
        {
            Database db = doc.Database;

            // Open the MetadataWriter.
            MetadataWriter mw = new MetadataWriter();

            // InitLog is inside the try so that the finally block's CloseLog pairs with it whether
            // or not the walk succeeds.
            try
            {
                InitLog();

                // Database.Filename holds a full path; only the file name part is passed to the
                // writer.
                String dwgFileName = Path.GetFileName(db.Filename);
                mw.Open(dwgFileName, metadataFileName);

                // The transaction is disposed without a commit, and every object is opened
                // ForRead, so the drawing is not modified.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    ObjectId btrId = bt[BlockTableRecord.ModelSpace];
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);

                    Log(String.Format("\nBlock table record name: {0}", btr.Name));
                    // Extmax is the upper corner of the drawing extents; only its X and Y are
                    // logged.
                    Log(String.Format("\n\tModel Space dimensions=({0},{1})", db.Extmax.X, db.Extmax.Y));

                    foreach (ObjectId id in btr)
                    {
                        // The as-cast yields null for non-entity objects, which are skipped.
                        Entity e = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        if (e != null)
                        {
                            // Handle Block References
                            BlockReference br = e as BlockReference;
                            if (br != null)
                            {
                                Log(String.Format("\nBlock reference -> Name: {0}, Layer: {1}", br.Name, br.Layer));
                                Log(String.Format("\n\tInsertionPoint -> X={0}, Y={1}, Z={2}", br.Position.X, br.Position.Y, br.Position.Z));
                                // The writer calls must stay in this order: start, insertion
                                // point, attributes, then CloseBlockReference, so the entries nest
                                // under the right reference.
                                mw.StartBlockReference(br.Name, br.Layer);

                                mw.InsertionPoint(br.Position.X, br.Position.Y, br.Position.Z);

                                foreach (ObjectId attId in br.AttributeCollection)
                                {
                                    AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                                    if (attRef != null)
                                    {
                                        Log(String.Format("\n\tAttribute -> Id: {0}, Tag: {1}, Text: {2}", attId, attRef.Tag, attRef.TextString));
                                        mw.AttributeRef(attRef.Tag, attRef.TextString);
                                    }

                                    AttributeDefinition attDef = tr.GetObject(attId, OpenMode.ForRead) as AttributeDefinition;
                                    if (attDef != null)
                                    {
                                        Log(String.Format("\n\tAttributeDef -> Id: {0}, Tag: {1}, Prompt: {2}", attId, attDef.Tag, attDef.Prompt));
                                        mw.AttributeDef(attDef.Tag, attDef.Prompt);
                                    }
                                }

                                // The referenced block definition is scanned as well, so the
                                // definition's attribute tags and prompts follow the reference's
                                // own values in the same group.
                                BlockTableRecord blockRef = tr.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                foreach (ObjectId brId in blockRef)
                                {
                                    AttributeDefinition attDef = tr.GetObject(brId, OpenMode.ForRead) as AttributeDefinition;
                                    if (attDef != null)
                                    {
                                        Log(String.Format("\n\t2.AttributeDef -> Id: {0}, Tag: {1}, Prompt: {2}", brId, attDef.Tag, attDef.Prompt));
                                        mw.AttributeDef(attDef.Tag, attDef.Prompt);
                                    }
                                }

                                mw.CloseBlockReference();
                            }


                            // Handle text.
                            DBText dbText = e as DBText;
                            // The type checks are independent, so an entity of a type not tested
                            // here writes nothing.
                            if (dbText != null)
                            {
                                Log(String.Format("\nText -> Id: {0}, Value: {1}, Layer: {2}", id, dbText.TextString, dbText.Layer));
                                mw.Text(dbText.Layer, dbText.TextString);
                            }

                            //Handle multi-lined text.
                            MText mText = e as MText;
                            if (mText != null)
                            {
                                Log(String.Format("\nMText -> Id: {0}, Contents: {1}, Layer: {2}", id, mText.Contents, mText.Layer));
                                mw.MText(mText.Layer, mText.Contents);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception, whether from opening the writer or from reading the database,
                // makes the result false; the finally block still closes the log and the writer
                // first.
                return false;
            }
            finally
            {
                CloseLog();
                mw.Close();
            }

            return true;
        }
    }
}
