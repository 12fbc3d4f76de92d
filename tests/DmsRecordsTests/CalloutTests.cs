/*
 * Callouts: a handler in a .NET assembly (this test assembly), subscribed in the callout.xml of a
 * throw-away copy of the config folder, is called by CDataManager before and after a data item is
 * created and updated, and its abort (for the title "refused") stops the save.
 */
using System;
using System.IO;
using dmsHelper;
using renvevex;
using Renrato.Dms.CalloutBase;
using Xunit;

namespace DmsRecordsTests
{
    /// <summary>Appends "event:title" lines to the file named by RECR_CALLOUT_LOG; aborts a save titled "refused".</summary>
    public class RecordingCallout : ISDKCallout
    {
        private static CalloutReturnValue Note(string psEvent, ICalloutObjectArgs poObjectCtx)
        {
            CDataListItem loItem = poObjectCtx.EntityInstance as CDataListItem;
            string lsTitle = loItem == null ? "?" : ((CStringValue)loItem.Columns["gxTitle"]).Value;
            File.AppendAllText(Environment.GetEnvironmentVariable("RECR_CALLOUT_LOG"), psEvent + ":" + lsTitle + Environment.NewLine);
            return lsTitle == "refused" ? CalloutReturnValue.Abort : CalloutReturnValue.Continue;
        }
        public CalloutReturnValue BeforeCreate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage) { return Note("BeforeCreate", poObjectCtx); }
        public CalloutReturnValue BeforeUpdate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage) { return Note("BeforeUpdate", poObjectCtx); }
        public void AfterCreate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx) { Note("AfterCreate", poObjectCtx); }
        public void AfterUpdate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx) { Note("AfterUpdate", poObjectCtx); }
        public CalloutReturnValue BeforeDelete(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeSettype(ICalloutSessionContext poSessionCtx, ICalloutSettypeArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeAssign(ICalloutSessionContext poSessionCtx, ICalloutAssignArgs poAssignCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeLink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeUnlink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeChangeDocState(ICalloutSessionContext poSessionCtx, ICalloutChangeDocStateArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeAddRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public CalloutReturnValue BeforeRemoveRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public void AfterDelete(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx) { }
        public CalloutReturnValue AfterSettype(ICalloutSessionContext poSessionCtx, ICalloutSettypeArgs poObjectCtx, ref string psErrorMessage) { return CalloutReturnValue.Continue; }
        public void AfterAssign(ICalloutSessionContext poSessionCtx, ICalloutAssignArgs poAssignCtx) { }
        public void AfterLink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx) { }
        public void AfterUnlink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx) { }
        public void AfterChangeDocState(ICalloutSessionContext poSessionCtx, ICalloutChangeDocStateArgs poObjectCtx) { }
        public void AfterAddRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx) { }
        public void AfterRemoveRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx) { }
    }

    public class CalloutTests
    {
        [Fact]
        public void HandlerSubscribedInCalloutXml_CalledBeforeAndAfterCreateAndUpdate_AbortStopsTheSave()
        {
            string lsFolder = Path.Combine(Path.GetTempPath(), DmsSession.UniqueName("config").Replace(' ', '-'));
            string lsLog = Path.Combine(lsFolder, "callouts.log");
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Callout");
                    Directory.CreateDirectory(lsFolder);
                    foreach (string lsFile in Directory.GetFiles(DmsSession.ConfigFolder))
                        File.Copy(lsFile, Path.Combine(lsFolder, Path.GetFileName(lsFile)));
                    string lsSubscription = "<subscription assembly=\"" + new Uri(typeof(RecordingCallout).Assembly.CodeBase).LocalPath + "\" class=\"" + typeof(RecordingCallout).FullName + "\" onerror=\"2\" entitytypecode=\"" + loEntity.EntityTypeCode + "\"/>";
                    string lsXml = "<callouts>";
                    foreach (string lsEvent in new[] { "beforecreate", "aftercreate", "beforeupdate", "afterupdate" })
                        lsXml += "<callout dbid=\"1\" event=\"" + lsEvent + "\" entitytype=\"datalist\">" + lsSubscription + "</callout>";
                    File.WriteAllText(Path.Combine(lsFolder, "callout.xml"), lsXml + "</callouts>");
                    Environment.SetEnvironmentVariable("RECR_CALLOUT_LOG", lsLog);

                    using (DmsSession loCalloutSession = new DmsSession(lsFolder))
                    {
                        CDataManager loDataMgr = new CDataManager();
                        loDataMgr.DB = loCalloutSession.DB;
                        CDataListItem loItem = DataItemTests.NewItem(loDataMgr, loEntity, "first");
                        Assert.True(loItem.OID > 0);
                        CDataListItem loRead = loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, loItem.OID);
                        ((CStringValue)loRead.Columns["gxTitle"]).Value = "second";
                        loDataMgr.SaveDataListItem(loRead);

                        CDataListItem loRefused = loDataMgr.CreateDataListItem(loEntity.EntityTypeCode);
                        ((CStringValue)loRefused.Columns["gxTitle"]).Value = "refused";
                        Assert.Equal(0, loDataMgr.SaveDataListItem(loRefused));
                        Assert.Equal(0, loRefused.OID);
                        ((CStringValue)loRead.Columns["gxTitle"]).Value = "refused";
                        Assert.Equal(0, loDataMgr.SaveDataListItem(loRead));
                        Assert.Equal("second", ((CStringValue)loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, loItem.OID).Columns["gxTitle"]).Value);
                    }
                    Assert.Equal(new[] { "BeforeCreate:first", "AfterCreate:first", "BeforeUpdate:second", "AfterUpdate:second", "BeforeCreate:refused", "BeforeUpdate:refused" }, File.ReadAllLines(lsLog));
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                    if (Directory.Exists(lsFolder))
                        Directory.Delete(lsFolder, true);
                }
            }
        }
    }
}
