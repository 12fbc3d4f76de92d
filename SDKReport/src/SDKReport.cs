/*
 * Defines a DevExpress report that carries a database id, a serialized query and a display name
 * alongside its layout, and moves between a renvevex report store and the designer. The
 * constructor taking a report list item copies that item's ids and query, then loads its stored
 * layout text. SaveToDB goes the other way: it writes the layout back out as text and stores it
 * with the query on a new or retrieved record. SerializeProperties and DeserializeProperties carry
 * these fields through the report's own layout, and the dataset schema is read back into
 * XMLSchema. Both constructors hook the parameter request events, and each handler rebuilds a
 * query from QueryXML.
 */
using System;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Serialization;

namespace SDKReport
{
    /// <summary>
    /// IDMS SDK Report
    /// </summary>
	public class SDKReport : DevExpress.XtraReports.UI.XtraReport
	{
        /// <summary>
        /// -1 marks an unknown database, and DeserializeProperties also falls back to -1 when no
        /// dbid entry was stored.
        /// </summary>
        private int mlDBID = -1;
        /// <summary>
        /// -1 means the report has no stored record yet, so SaveToDB creates a new one and then
        /// keeps the id the manager returns.
        /// </summary>
        private int mlReportOID = -1;
        private string msDisplayName = "";
        private string msQueryXML;
        private string msDBGUID;
        private string msXMLSchema;

        #region Properties
        /// <summary>
        /// Report display name.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public string DisplayName
        {
            get { return msDisplayName; }
            set
            {
                // Trims before storing and copies the trimmed text into the base DisplayName so
                // both stay equal. A null value throws here.
                msDisplayName = value.Trim();
                base.DisplayName = msDisplayName;
            }

        }

        /// <summary>
        /// Database unique GUID (concatenation of PermanentName and DBID in the form PermanentName##DBID).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public string DBGUID
        {
            get { return msDBGUID; }
            set { msDBGUID = value; }

        }

        /// <summary>
        /// Database identifier.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public int DBID
        {
            get { return mlDBID; }
            set { mlDBID = value; }
        }

        /// <summary>
        /// Query serialized XML.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string QueryXML
        {
            get { return msQueryXML; }
            set { msQueryXML = value; }

        }
        /// <summary>
        /// Data shape.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string XMLSchema
        {
            get { return msXMLSchema; }
            set { msXMLSchema = value; }

        }

        /// <summary>
        /// Report server unique identifier.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public long ReportOID
        {
            // Changes only in the list-item constructor and after SaveToDB. The layout does not
            // carry it, so deserialized reports keep -1.
            get { return mlReportOID; }

        }


        #endregion

        #region Methods

        /// <summary>
        /// Leaves the fields at their defaults (ids -1, empty name) and only hooks the parameter
        /// events.
        /// </summary>
        public SDKReport()
        {
            ParametersRequestBeforeShow += new EventHandler<DevExpress.XtraReports.Parameters.ParametersRequestEventArgs>(SDKReport_ParametersRequestBeforeShow);
            ParametersRequestSubmit += new EventHandler<DevExpress.XtraReports.Parameters.ParametersRequestEventArgs>(SDKReport_ParametersRequestSubmit);
            
        }

        /// <summary>
        /// Creates an Object based on a Database.
        /// </summary>
        /// <param name="plDBID">Database identifier</param>
        /// <param name="loReport">Report list item.</param>
        public SDKReport(int plDBID, renvevex.CReportListItem loReport)
        {
            mlDBID = plDBID;

            mlReportOID = loReport.OID;

            // Assigned to the field directly, bypassing the setter, so the name is not trimmed and
            // base DisplayName is not updated here.
            msDisplayName = loReport.ReportName;

            QueryXML = ((renvevex.IXMLSerializer)loReport.Report.MasterView).Serialize();

            // The stored layout is a string, so it is encoded as UTF-8 bytes for LoadLayout to
            // read as a stream.
            System.IO.MemoryStream oMemStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(loReport.Report.ReportLayout));
            oMemStream.Position = 0;
            LoadLayout(oMemStream);

            // Hooks the same handlers as the parameterless constructor, because that constructor
            // is not chained from here.
            ParametersRequestBeforeShow += new EventHandler<DevExpress.XtraReports.Parameters.ParametersRequestEventArgs>(SDKReport_ParametersRequestBeforeShow);
            ParametersRequestSubmit += new EventHandler<DevExpress.XtraReports.Parameters.ParametersRequestEventArgs>(SDKReport_ParametersRequestSubmit);

        }

        /// <summary>
        /// Rebuilds a query from QueryXML and copies each submitted value onto the query parameter
        /// looked up by the report parameter's name.
        /// </summary>
        private void SDKReport_ParametersRequestSubmit(object sender, DevExpress.XtraReports.Parameters.ParametersRequestEventArgs e)
        {
            renvevex.CQuery oQuery = new renvevex.CQuery();
            ((renvevex.IXMLSerializer)oQuery).Deserialize(msQueryXML);

            foreach (DevExpress.XtraReports.Parameters.ParameterInfo oInfo in e.ParametersInformation)
            {
                oQuery.Parameters.Item(oInfo.Parameter.Name).Value = oInfo.Parameter.Value;
            }
            
        }

        /// <summary>
        /// Runs before the parameter request is shown. It deserializes QueryXML every time, so
        /// QueryXML must already hold query XML by then.
        /// </summary>
        private void SDKReport_ParametersRequestBeforeShow(object sender, DevExpress.XtraReports.Parameters.ParametersRequestEventArgs e)
        {
             
            renvevex.CQuery oQuery = new renvevex.CQuery();
            ((renvevex.IXMLSerializer)oQuery).Deserialize(msQueryXML);

            foreach (renvevex.CParameter oParameter in oQuery.Parameters)
            {

                switch (oParameter.ParameterType)
                {
                    case renvevex.DBFieldTypeEnum.idmsField_Scalar:
                        break;
                    case renvevex.DBFieldTypeEnum.idmsField_String:
                        break;
                    case renvevex.DBFieldTypeEnum.idmsField_DateTime:
                        break;
                    case renvevex.DBFieldTypeEnum.idmsField_Double:
                        break;
                    case renvevex.DBFieldTypeEnum.idmsField_Numeric:
                        break;
                    case renvevex.DBFieldTypeEnum.idmsField_FileOID:
                        break;
                    case renvevex.DBFieldTypeEnum.idmsField_FileExt:
                        break;
                }

               
            }

            // Every report parameter is marked invisible, so none is offered for user input.
            foreach (DevExpress.XtraReports.Parameters.ParameterInfo oInfo in e.ParametersInformation)
            {
                oInfo.Parameter.Visible = false;
            }

        }

        /// <summary>
        /// Opens the database, builds or retrieves the report record, fills in its name, query and
        /// layout, then saves it and keeps the returned id. It returns true or throws, and an
        /// opened database is unmounted either way.
        /// </summary>
        public bool SaveToDB(renvevex.CSessionContext poSessionCtx)
        {
            renvevex.CDB oDB = null;
            renvevex.CReportManager oReportManager = null;
            renvevex.CQuery oQuery = null;
            renvevex.CReportListItem oReport = null;

            try
            {

                oDB = Utils.OpenDB(poSessionCtx, mlDBID);

                oReportManager = new renvevex.CReportManager();
                oReportManager.DB = oDB;


                // Deserializes the Query to get all tokens
                oQuery = Utils.DeserializeQuery(msQueryXML);

                // With no stored id a fresh list item with an empty report is built; otherwise the
                // existing record is retrieved by ReportOID.
                if (mlReportOID == -1)
                {
                    oReport = new renvevex.CReportListItem();
                    oReport.Report = new renvevex.CReport();
                }
                else
                    oReport = oReportManager.RetriveReport(mlReportOID);


                //  Sets object properties

                // get report name
                if (string.IsNullOrEmpty(msDisplayName))
                    DisplayName = Name;

                // By now the name is non-empty unless Name was empty too, because the fallback
                // above goes through the trimming setter.
                oReport.ReportName = DisplayName;
                // The query assigned is the one just deserialized from QueryXML, replacing
                // whatever the retrieved record held.
                oReport.Report.MasterView = oQuery;


                // convert the report layout from XML into a string
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                // SaveLayout runs SerializeProperties, so the dbid, query, dbguid, display name
                // and dataset entries end up inside the stored layout text.
                SaveLayout(stream);
                // Rewinds the stream so the reader starts at the first byte SaveLayout wrote.
                stream.Position = 0;
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    oReport.Report.ReportLayout = reader.ReadToEnd();

                }

                // Storing the returned id makes later calls to this method take the retrieve
                // branch above.
                mlReportOID = oReportManager.SaveReport(oReport);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Unmounts only when OpenDB returned a database; if opening failed, there is
                // nothing to close.
                if (oDB != null)
                    Utils.CloseDB(oDB);
            }


            return true;
        }

        /// <summary>
        /// Override the SerializeProperties method, to prevent an error that can occur during serialization, if a DataSource is assigned to the Report.
        /// </summary>
        /// <param name="serializer"></param>
        protected override void SerializeProperties(XRSerializer serializer)
        {
            // Base properties are written first; the custom entries follow under fixed keys that
            // DeserializeProperties reads back.
            base.SerializeProperties(serializer);
            serializer.SerializeString("dbid", mlDBID.ToString());
            serializer.SerializeString("queryxml", msQueryXML);
            serializer.SerializeString("dbguid", msDBGUID);
            serializer.SerializeString("displayname", msDisplayName);
            // With no DataSource set, an empty SDKDataSet is assigned as a side effect of saving,
            // so a dataset schema entry is then written.
            if (DataSource == null)
                DataSource = new SDKDataSet();
            // The exact type comparison excludes subclasses and other data source types, which get
            // no dataset entry.
            if (DataSource != null)
                if (DataSource.GetType() == System.Type.GetType("SDKReport.SDKDataSet"))
                    serializer.SerializeString("dataset", (DataSource as SDKDataSet).GetXmlSchema());
        }

        /// <summary>
        /// Override the DeserializeProperties method, so that reports can be successfully deserialized.
        /// </summary>
        /// <param name="serializer"></param>
        protected override void DeserializeProperties(XRSerializer serializer)
        {
            base.DeserializeProperties(serializer);
            // Each key falls back to a default when absent; for example, a layout without dbid
            // gives -1. The dataset schema goes into XMLSchema, not into a DataSource.
            mlDBID = Convert.ToInt32(serializer.DeserializeString("dbid", "-1"));
            msQueryXML = serializer.DeserializeString("queryxml", "");
            msDBGUID = serializer.DeserializeString("dbguid", "");
            msDisplayName = serializer.DeserializeString("displayname", "");
            msXMLSchema = serializer.DeserializeString("dataset", "");
 
        }

        /// <summary>
        /// Create a clone of the report.
        /// </summary>
        /// <returns></returns>
        protected override XtraReport CreateClone()
        {
            // The clone is then given this report's own DataSource object.
            XtraReport report = base.CreateClone();
            report.DataSource = DataSource;
            return report;
        }

            #endregion

    }
}
