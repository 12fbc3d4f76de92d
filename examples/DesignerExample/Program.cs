using System;
using System.IO;
using Wkfdesigner;
using WkfHelper;
using wkfdp;

namespace DesignerExample
{
    /// <summary>
    /// Mounts the workflow designer on the workflow database named in designer.ini and on the activity
    /// catalogue (at.xml), lists the catalogue, then creates, saves, loads and prints a small definition:
    /// start -> Publish -> end.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            CIniFileHandler loIni = new CIniFileHandler();
            loIni.Mount(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "designer.ini"));
            CGenericDPConnector loConnector = new CGenericDPConnector();
            loConnector.Init(loIni);

            CWkfDesigner loDesigner = new CWkfDesigner();
            loDesigner.Mount(loConnector);

            foreach (CActivityCategory loCategory in loDesigner.ActivityCategories())
            {
                Console.WriteLine(loCategory.DisplayName);
                foreach (CActivityTemplate loTemplate in loDesigner.ActivityTemplates(loCategory.Name))
                    Console.WriteLine("    " + loTemplate.Name + " (" + loTemplate.ClassID + ")");
            }

            CWkfDefinition loDef = new CWkfDefinition();
            loDef.Name = "Example " + DateTime.Now.ToString("yyyyMMdd-HHmmss");
            loDef.Description = "Publishes the document it is started on";
            loDef.CreatorName = Environment.UserName;
            CSwitch loStart = new CSwitch();
            loStart.SwitchType = CSwitch.EnumSwitchType.stStartSwitch;
            loStart.DisplayName = "Start";
            CSwitch loEnd = new CSwitch();
            loEnd.SwitchType = CSwitch.EnumSwitchType.stEndSwitch;
            loEnd.DisplayName = "End";
            loDef.Switches.Add(loStart);
            loDef.Switches.Add(loEnd);
            CActivity loPublish = loDesigner.CreateActivity("Activities.Publish");
            loPublish.DisplayName = "Publish";
            loDef.Activities.Add(loPublish);
            CTransition loIn = new CTransition();
            loIn.SetFromNode(loStart.GUID, EnumNodeType.nodeSwitch);
            loIn.SetToNode(loPublish.GUID, EnumNodeType.nodeActivity);
            loDef.Transitions.Add(loIn);
            CTransition loOut = new CTransition();
            loOut.SetFromNode(loPublish.GUID, EnumNodeType.nodeActivity);
            loOut.SetToNode(loEnd.GUID, EnumNodeType.nodeSwitch);
            loDef.Transitions.Add(loOut);
            loDesigner.SaveWorkflowDefinition(loDef);

            CWkfDefinition loLoaded = loDesigner.WorkflowDefinitions().Item(loDef.ID.ToString());
            Console.WriteLine("Saved definition " + loLoaded.ID + ":");
            Console.WriteLine(loDesigner.ExportWorkflowDefinition(loLoaded));
            loDesigner.Unmount();
        }
    }
}
