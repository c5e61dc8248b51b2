/*
 * Lets a user look up Cobol fields by a name mask and see where each one is used. ButtonOkClick
 * uppercases the mask, saves it and the three hide flags to the per-user registry, and fills
 * _serializeFields from the dictionary queries. LoadTreeview turns that collection into a
 * two-level tree, with fields above their usages, and leaves out any usage type whose hide box is
 * checked. Selecting a usage opens its program source at that line, and the report button writes
 * the visible tree to XML. The collection is kept between sessions in isolated storage: it is read
 * when the form loads and written when it closes, under the same file name.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using Ixnovel;
using TheDictionary;

namespace QueryFieldUsage
{
    /// <summary>
    /// Displays field usage on a Cobol field.
    /// </summary>
    public partial class QueryFieldUsage : Form
    {
        #region Members

        /// <summary>
        /// Holds the full, unfiltered result of the last query or of the restored file; stays null
        /// until one of them succeeds, and LoadTreeview does nothing while it is null.
        /// </summary>
        private FieldCollection _serializeFields;
        /// <summary>
        /// Dictionary configuration that every query in ButtonOkClick passes to the dictionary
        /// calls.
        /// </summary>
        private readonly Ixnovel.Dictionary.Configuration _config;
        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public QueryFieldUsage()
        {
            // Runs before the configuration and controls are set up, so the environment it sets is
            // already in place when the form is built.
            Ixnovel.Base.Cobol.SetQuabeVexEnvironment();

            _config = new Ixnovel.Dictionary.Configuration();
            // Restored settings are loaded before SetEnvironmentVariables runs, which then works
            // from those loaded values.
            _config.Restore();
            _config.SetEnvironmentVariables();

            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// User keys carriage return or clicks OK button
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void ButtonOkClick(Object sender, EventArgs e)
        {
            // The wait cursor is set here and the arrow is put back at the end; every handler in
            // this form uses the same Show and Hide pair around its work.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // The mask is uppercased with the invariant culture, so a typed "w-*" is queried and
            // stored as "W-*".
            string name = textBoxFieldMask.Text.ToUpper(CultureInfo.InvariantCulture);

            // UserAppDataRegistry can be null, and then the settings are simply not saved.
            if (null != Application.UserAppDataRegistry)
            {
                Application.UserAppDataRegistry.SetValue("Field", name);
                // Booleans are stored as the strings "True" or "False", which is the exact form
                // QueryFieldUsage_Load compares against.
                Application.UserAppDataRegistry.SetValue("HideDefn", checkBoxDefn.Checked.ToString(CultureInfo.InvariantCulture));
                Application.UserAppDataRegistry.SetValue("HideQual", checkBoxQual.Checked.ToString(CultureInfo.InvariantCulture));
                Application.UserAppDataRegistry.SetValue("HideRef", checkBoxRef.Checked.ToString(CultureInfo.InvariantCulture));
            }

            // Each click replaces the previous collection rather than adding to it, so only the
            // latest query's fields are shown and later saved.
            _serializeFields = new FieldCollection(name);

            // List all fields matching mask
            FieldCollection identifiers = CobolDictionary.ListFieldIDsMatchingMask(name, _config, string.Empty);
            // Each matching identifier gets one dictionary lookup, and that lookup returns the
            // Field together with its list of using programs. Three matching IDs give three
            // lookups and three top-level nodes.
            foreach (Field field in from identifier in identifiers
                                    select CobolDictionary.FindPgmsUsingThisFieldID(identifier.Id, _config))
            {
                _serializeFields.Add(field);
            }

            LoadTreeview();

            Cursor.Hide();
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Load field tree view
         /// </summary>
        private void LoadTreeview()
        {
            // A null collection means no query has run and nothing was restored, so the tree is
            // left as it is.
            if (null != _serializeFields)
            {
                TreeNode node;
                // BeginUpdate and EndUpdate stop the tree from redrawing for each node while it is
                // rebuilt from scratch.
                treeViewFields.BeginUpdate();
                treeViewFields.Nodes.Clear();

                // Top-level nodes keep the tree's default image, index 0, and carry the Field in
                // Tag for TreeViewFieldsAfterSelect and the report.
                foreach (Field field in _serializeFields)
                {
                    node = new TreeNode(field.ToString())
                    {
                        Tag = field
                    };

                    // The field node is added even when every one of its usages is filtered out,
                    // so a field can appear with no children.
                    treeViewFields.Nodes.Add(node);
                    foreach (ProgramsUsingThisField entry in field.FieldsUsedBy)
                    {
                        // Any usage type not named in the switch is always shown. Filtering only
                        // changes the tree and never touches _serializeFields, so unchecking a box
                        // brings entries back without a new query.
                        bool include = true;
                        switch (entry.Usage)
                        {
                            case ProgramsUsingThisField.UsageTypes.Definition:
                                if (checkBoxDefn.Checked)
                                {
                                    include = false;
                                }
                                break;

                            case ProgramsUsingThisField.UsageTypes.Qualification:
                                if (checkBoxQual.Checked)
                                {
                                    include = false;
                                }
                                break;

                            case ProgramsUsingThisField.UsageTypes.Reference:
                                if (checkBoxRef.Checked)
                                {
                                    include = false;
                                }
                                break;
                        }

                        if (include)
                        {
                            // Child nodes use image index 1 for both normal and selected states,
                            // and carry the usage entry in Tag.
                            TreeNode child = new TreeNode(entry.ToString(), 1, 1)
                            {
                                Tag = entry
                            };
                            node.Nodes.Add(child);
                        }
                    }
                }

                treeViewFields.EndUpdate();
                treeViewFields.Show();
            }
        }

        /// <summary>
        /// Form load event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void QueryFieldUsage_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            if (null != Application.UserAppDataRegistry)
            {
                // Without a stored value the mask defaults to "W-*", which replaces the designer's
                // "*".
                textBoxFieldMask.Text = (string) Application.UserAppDataRegistry.GetValue("Field", "W-*");
                // A missing value reads as null, which is not equal to "True", so the box stays
                // unchecked. Setting Checked can raise CheckedChanged, but _serializeFields is
                // still null at this point, so LoadTreeview returns without doing anything.
                checkBoxDefn.Checked = ((string)Application.UserAppDataRegistry.GetValue("HideDefn")) == "True";
                checkBoxQual.Checked = ((string)Application.UserAppDataRegistry.GetValue("HideQual")) == "True";
                checkBoxRef.Checked = ((string)Application.UserAppDataRegistry.GetValue("HideRef")) == "True";
            }

            StreamReader sr = null;

            try
            {
                // The hide flags are already restored at this point, so the reloaded tree is
                // filtered the same way as in the last session.
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                using (Stream fileStream = new IsolatedStorageFileStream("FieldUsage.dat", FileMode.Open, isoStore))
                {
                    sr = new StreamReader(fileStream);
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The whole FieldCollection comes back in one call; it must be a type the
                    // formatter can read, or the catch below leaves the tree empty.
                    _serializeFields = (FieldCollection) formatter.Deserialize(sr.BaseStream);
                    LoadTreeview();
                }
            }
            catch (FileNotFoundException)
            {
            }
            // An empty, cut or outdated results file is not read, and the tree starts empty.
            catch (SerializationException)
            {
            }
            finally
            {
                // Closing the reader also closes the stream it wraps; it is null when opening the
                // file failed.
                if (null != sr)
                {
                    sr.Close();
                }
            }

            Cursor.Hide();
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// If user selects usage position in the source
        ///  </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void TreeViewFieldsAfterSelect(Object sender, TreeViewEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Only level 1 nodes, the usages, open source. Clicking a field node at level 0 does
            // nothing.
            if (1 == e.Node.Level)
            {
                ProgramsUsingThisField use = (ProgramsUsingThisField)e.Node.Tag;
                Field field = (Field) e.Node.Parent.Tag;

                string path = Ixnovel.Base.Cobol.SearchCobolSource(use.ProgramName);

                cobolBrowseControl1.OpenCobolSource(path, use.Line - 1, field.Name, false);
            }

            Cursor.Hide();
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Create report on click of report button
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void ButtonReportClick(Object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
                                                {
                                                    DefaultExt = @"xml",
                                                    FileName = @"Untitled",
                                                    Filter = Properties.Resources.SaveReportFilterText,
                                                    Title = Properties.Resources.SaveReportTitleText
                                                };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = saveFileDialog.FileName;

                XmlTextWriter reportXml;
                
                using (reportXml = new XmlTextWriter(fileName, null)
                                       {
                                           Formatting = Formatting.Indented
                                       })
                {
                    reportXml.WriteStartDocument();

                    string stylesheetHref;
                    // InstallDirectory is joined by plain string concatenation, so it has to end
                    // with a path separator for the file to be found.
                    string stylesheetName = Ixnovel.Base.Dictionary.InstallDirectory + "fieldusage.xsl";
                    // A local stylesheet is preferred and linked as a file URI; otherwise the
                    // report links to a fixed remote copy.
                    if (File.Exists(stylesheetName))
                    {
                        var uri = new Uri(stylesheetName);
                        stylesheetHref = "type='text/xsl' href='" + uri.AbsoluteUri + "'";
                    }
                    else
                    {
                        stylesheetHref = "type='text/xsl' href='http://schema.example/Schema/fieldusage.xsl'";
                    }
                    reportXml.WriteProcessingInstruction("xml-stylesheet", stylesheetHref);
                    reportXml.WriteStartElement("field-usage");

                    // The report walks the tree nodes rather than _serializeFields, so usages
                    // hidden by the checkboxes are left out of the report as well.
                    foreach (TreeNode fieldNode in treeViewFields.Nodes)
                    {
                        Field field = (Field)fieldNode.Tag;
                        reportXml.WriteStartElement("field");
                        reportXml.WriteAttributeString("name", field.Name);
                        reportXml.WriteAttributeString("class", field.Class.ToString());
                        // Type and length are written only for data-class fields; unpacked-length
                        // is added only when it is above zero.
                        if (Field.ClassType.Data == field.Class)
                        {
                            reportXml.WriteAttributeString("type", field.Type.ToString());
                            reportXml.WriteAttributeString("length", field.Length.ToString(CultureInfo.InvariantCulture));
                            if (0 < field.UnpackedLength)
                            {
                                reportXml.WriteAttributeString("unpacked-length", field.UnpackedLength.ToString(CultureInfo.InvariantCulture));
                            }
                        }

                        foreach (TreeNode entryNode in fieldNode.Nodes)
                        {
                            ProgramsUsingThisField entry = (ProgramsUsingThisField) entryNode.Tag;
                            reportXml.WriteStartElement("usage");
                            reportXml.WriteAttributeString("program", entry.ProgramName);
                            reportXml.WriteAttributeString("line", entry.Line.ToString(CultureInfo.InvariantCulture));
                            reportXml.WriteAttributeString("defined", entry.Location);
                            reportXml.WriteAttributeString("type", entry.Usage.ToString());
                            reportXml.WriteEndElement();
                        }
                        reportXml.WriteEndElement();
                    }
                    reportXml.WriteEndElement();
                    reportXml.WriteEndDocument();
                    reportXml.Close();
 
                }

                // The saved report is handed to the system's default handler through the Open
                // verb.
                var process = new Process
                                  {
                                      StartInfo =
                                          {
                                              FileName = fileName,
                                              Verb = "Open"
                                          }
                                  };

                // Mono opens no document through the shell, so on Unix the desktop's opener is run by name.
                if (System.Environment.OSVersion.Platform == PlatformID.Unix) process.StartInfo = new ProcessStartInfo("xdg-open", "\"" + fileName + "\"") { UseShellExecute = false };
                // Disposing the Process object here releases only its handle; the program that was
                // started keeps running.
                using (process) process.Start();
            }            
        }

        /// <summary>
        /// Save the field usage when the form closes
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">FormClosingEventArgs</param>
        private void QueryFieldUsage_FormClosing(Object sender, FormClosingEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // Nothing is written until a query or a restore has produced a collection, so an
            // earlier file is kept as it is.
            if (null != _serializeFields)
            {
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                // FileMode.Create replaces the previous file. The name must match the one
                // QueryFieldUsage_Load opens.
                using (Stream fileStream = new IsolatedStorageFileStream("FieldUsage.dat", FileMode.Create, isoStore))
                {
                    StreamWriter sw = new StreamWriter(fileStream);
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The full collection is saved, including usages the checkboxes currently
                    // hide.
                    formatter.Serialize(sw.BaseStream, _serializeFields);
                    sw.Close();
                }
            }

            Cursor.Hide();
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Update treeview on reference/definition/qualification usage selection
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void CheckBoxUsageCheckedChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // All three boxes share this handler and rebuild the tree from the stored collection
            // without running a new query.
            LoadTreeview();

            Cursor.Hide();
            Cursor.Current = Cursors.Arrow;
        }
        #endregion
    }
}
