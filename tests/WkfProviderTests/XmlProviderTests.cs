using System;
using System.IO;
using WkfHelper;
using wkfdp;
using Xunit;

namespace WkfProviderTests
{
    /// <summary>
    /// The XML data provider (wkfxml) over the activity catalogue at.xml, mounted through the ini
    /// (written with CIniFileHandler) and the data provider factory.
    /// </summary>
    public class XmlProviderTests
    {
        [Fact]
        public void ActivityCatalogue_IsLoadedAndExtended()
        {
            string lsFolder = Path.Combine(Path.GetTempPath(), "wkfxml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsFolder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "at.xml"), Path.Combine(lsFolder, "at.xml"));

            CIniFileHandler loIni = new CIniFileHandler();
            loIni.Mount(Path.Combine(lsFolder, "wkfxml.ini"));
            wkflib.IConfigurationHandler loSettings = loIni;
            Assert.True(loSettings.SaveSettings("general", "dbtype", "XML"));
            Assert.True(loSettings.SaveSettings("general", "dblocation", lsFolder));
            Assert.True(loSettings.SaveSettings("general", "dbname", "at.xml"));
            CGenericDPConnector loConnector = new CGenericDPConnector();
            loConnector.Init(loIni);
            IWkfDataHandler loProvider = (IWkfDataHandler)new CDataProvideClassFactory().GetDataProvider(loConnector);
            Assert.Equal("XML", loProvider.Type);

            System.Xml.XmlDocument loCatalogue = new System.Xml.XmlDocument();
            loCatalogue.Load(Path.Combine(lsFolder, "at.xml"));
            IActivityTemplateDP loTemplates = (IActivityTemplateDP)loProvider.GetDataSource(DataSourceEnum.dsActivityTemplate);
            Assert.Equal(loCatalogue.SelectNodes("/template/activities/activity").Count, loTemplates.Load().Count());
            IListIterator loList = loTemplates.GetTemplateByCategory("Notification");
            loList.Reset();
            Assert.True(loList.GetNext());
            Assert.Equal("Activities.Notify", loList.CurrentItem().GetValue("classid"));

            IActivityCategoryDP loCategories = (IActivityCategoryDP)loProvider.GetDataSource(DataSourceEnum.wchActCategories);
            Assert.Equal("Archive", loCategories.Add("Archive", "Archive"));
            Assert.Equal("", loCategories.Add("Archive", "Archive again"));
            Assert.Equal("Activities.ArchiveToTape", loTemplates.Add("Archive to tape", "Activities.ArchiveToTape", "Archive", "atomic"));

            // a second provider reads what the first one saved
            IWkfDataHandler loReopened = (IWkfDataHandler)new CDataProvideClassFactory().GetDataProvider(loConnector);
            loTemplates = (IActivityTemplateDP)loReopened.GetDataSource(DataSourceEnum.ACTIVITYTEMPLATEDP);
            Assert.True(loTemplates.TemplateExist("Activities.ArchiveToTape"));
            loList = loTemplates.GetTemplateByID("Activities.ArchiveToTape");
            loList.Reset();
            loList.GetNext();
            Assert.Equal("Archive to tape", loList.CurrentItem().GetValue("name"));
            Assert.Equal("Archive", loList.CurrentItem().GetValue("category"));
            Assert.True(((IActivityCategoryDP)loReopened.GetDataSource(DataSourceEnum.CATEGORYDP)).IsLinkedToActivity("Archive"));
        }

        // the designer saves a changed hidden flag of a template property (CATProperty.Serialize's arguments)
        [Fact]
        public void PropertyUpdate_SavesTheHiddenFlag()
        {
            string lsFolder = Path.Combine(Path.GetTempPath(), "wkfxml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsFolder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "at.xml"), Path.Combine(lsFolder, "at.xml"));
            CIniFileHandler loIni = new CIniFileHandler();
            loIni.Mount(Path.Combine(lsFolder, "wkfxml.ini"));
            ((wkflib.IConfigurationHandler)loIni).SaveSettings("general", "dbtype", "XML");
            ((wkflib.IConfigurationHandler)loIni).SaveSettings("general", "dblocation", lsFolder);
            ((wkflib.IConfigurationHandler)loIni).SaveSettings("general", "dbname", "at.xml");
            CGenericDPConnector loConnector = new CGenericDPConnector();
            loConnector.Init(loIni);

            IWkfDataHandler loProvider = (IWkfDataHandler)new CDataProvideClassFactory().GetDataProvider(loConnector);
            IATPropertiesDP loProperties = (IATPropertiesDP)loProvider.GetDataSource(DataSourceEnum.dsActiveTemplateProperties);
            Assert.True(loProperties.Update("OFFSET", new object[] { "Activities.Wait", "OFFSET", "Offset", "", "integer",
                false, false, "0", 0.0, 0.0, "", true }));

            loProvider = (IWkfDataHandler)new CDataProvideClassFactory().GetDataProvider(loConnector);
            IListIterator loList = ((IATPropertiesDP)loProvider.GetDataSource(DataSourceEnum.dsActiveTemplateProperties)).GetPropertyForActivity("Activities.Wait");
            loList.Reset();
            while (loList.GetNext() && (string)loList.CurrentItem().GetValue("name") != "OFFSET") { }
            Assert.Equal("1", loList.CurrentItem().GetValue("IsHidden"));
            Directory.Delete(lsFolder, true);
        }
    }
}
