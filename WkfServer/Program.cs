/*
 * WkfServer: the shortest program that starts the workflow server. It starts wkfeng.CWkfEngine
 * from an ini (the first argument, else WkfServer.ini beside the program) and then reads typed
 * commands from stdin, one per line, answering each with one or more lines on stdout:
 *   start <defid> [name] [param=value ...] [@<userid>[:<username>]]
 *                                             start a process instance, initiated by a DMS user
 *                                             (else by "0"/System, which the DMS does not know) -> "process <id>"
 *   complete <workitem> [param=value ...]     complete a workitem            -> "ok" | "error ..."
 *   pause|resume|terminate <pid>              change a process instance      -> "ok" | "error ..."
 *   skip <taskid>                             skip an activity instance      -> "ok" | "error ..."
 *   show <pid>                                state and parameters           -> "process ..." "param ..."
 *   workitems <pid>                           workitems of a process         -> "workitem ..."
 *   tasks <pid>                               activity instances of a process -> "task ..."
 *   mail <to> <subject> <body> [file]         save, send internally, e-mail  -> "message <id> ..."
 *   quit
 * Exit code: 0 after quit, 1 when the engine did not start (the reason on stderr).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using wkfeng;
using wkflib;
using WkfHelper;

namespace WkfServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string sIni = args.Length > 0 ? args[0]
                : Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WkfServer.ini");

            CWkfEngine oEngine = new CWkfEngine();
            bool bStarted;
            try
            {
                bStarted = oEngine.Start(sIni);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error " + e.Message);
                return 1;
            }
            if (!bStarted)
            {
                Console.Error.WriteLine("error " + oEngine.LastError);
                return 1;
            }
            Console.WriteLine("started " + sIni);

            string sLine;
            while ((sLine = Console.ReadLine()) != null)
            {
                string[] asWords = Split(sLine);
                if (asWords.Length == 0)
                    continue;
                if (asWords[0] == "quit")
                    break;
                try
                {
                    Run(oEngine, asWords);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error " + e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine(e);
                }
                Console.Out.Flush();
            }
            oEngine.Stop();
            return 0;
        }

        private static void Run(CWkfEngine poEngine, string[] pasWords)
        {
            switch (pasWords[0])
            {
                case "start":
                    {
                        // the initiator: the DMS user of a word @<userid>[:<username>] (type dms.user), else the system
                        string sUser = Array.Find(pasWords, w => w.StartsWith("@"));
                        string[] asUser = sUser == null ? new[] { "0", "System" } : sUser.Substring(1).Split(new[] { ':' }, 2);
                        string sName = pasWords.Length > 2 && !pasWords[2].Contains("=") && pasWords[2] != sUser ? pasWords[2] : "Process";
                        int lID = poEngine.StartProcess(int.Parse(pasWords[1]), sName, asUser[0], asUser[asUser.Length - 1],
                            sUser == null ? "System" : "dms.user", Parameters(pasWords, 2));
                        Console.WriteLine(lID > 0 ? "process " + lID : "error " + poEngine.LastError);
                        break;
                    }
                case "complete":
                    Answer(poEngine, poEngine.CompleteWorkitem(int.Parse(pasWords[1]), Parameters(pasWords, 2)));
                    break;
                case "pause":
                    Answer(poEngine, poEngine.PauseProcess(int.Parse(pasWords[1])));
                    break;
                case "resume":
                    Answer(poEngine, poEngine.ResumeProcess(int.Parse(pasWords[1])));
                    break;
                case "terminate":
                    Answer(poEngine, poEngine.TerminateProcess(int.Parse(pasWords[1])));
                    break;
                case "skip":
                    Answer(poEngine, poEngine.SkipActivity(int.Parse(pasWords[1])));
                    break;
                case "show":
                    Show(poEngine, int.Parse(pasWords[1]));
                    break;
                case "workitems":
                    {
                        IWorkitemsDP oDP = (IWorkitemsDP)poEngine.DataHandler.GetDataSource(DataSourceEnum.DS_WORKITEMS);
                        IListIterator oList = oDP.GetWorkItemsForAProcess(int.Parse(pasWords[1]));
                        oList.Reset();
                        while (oList.GetNext())
                        {
                            IListItem oItem = oList.CurrentItem();
                            Console.WriteLine("workitem {0} task={1} resource={2} state={3}", oItem.GetValue("WorkitemID"),
                                oItem.GetValue("FKActivityInstanceID"), oItem.GetValue("ResourceName"), oItem.GetValue("State"));
                        }
                        Console.WriteLine("end");
                        break;
                    }
                case "tasks":
                    foreach (CTask oTask in poEngine.GetTasks(int.Parse(pasWords[1])))
                    {
                        Console.WriteLine("task {0} activity={1} state={2} note={3}", oTask.ID, oTask.DisplayName, oTask.TaskState, oTask.Note);
                    }
                    Console.WriteLine("end");
                    break;
                case "mail":
                    Mail(poEngine, pasWords);
                    break;
                default:
                    Console.WriteLine("error unknown command " + pasWords[0]);
                    break;
            }
        }

        private static void Show(CWkfEngine poEngine, int plProcessID)
        {
            CProcess oProcess = poEngine.GetProcessByID(plProcessID);
            if (oProcess == null)
            {
                Console.WriteLine("error no process " + plProcessID);
                return;
            }
            Console.WriteLine("process {0} state={1} name={2} definition={3}", oProcess.ID, oProcess.ProcessState,
                oProcess.DisplayName, oProcess.Context.WkfDefinitionID);
            foreach (CProcessParameter oParam in oProcess.Context.Parameters)
            {
                Console.WriteLine("param {0}={1}", oParam.Name, oParam.Value);
            }
            Console.WriteLine("end");
        }

        private static void Mail(CWkfEngine poEngine, string[] pasWords)
        {
            CNotificationService oNotify = (CNotificationService)poEngine.GetService("NotificationService");
            Message oMessage = (Message)oNotify.NewMessage();
            oMessage.Subject = pasWords[2];
            oMessage.MessageBody = pasWords[3];
            oMessage.SenderId = "0";
            oMessage.SenderType = "System";
            oMessage.SenderName = "Workflow";
            oMessage.SenderEmailId = "workflow@localhost";
            CResource oTo = new CResource();
            oTo.ResourceID = "0";
            oTo.ResourceType = "dms.user";
            oTo.ResourceName = pasWords[1];
            oTo.ResourceEmailID = pasWords[1];
            ((Recipients)oMessage.Recipients).Add(oTo);
            if (pasWords.Length > 4)
            {
                Attachment oAttachment = new Attachment();
                oAttachment.FileName = Path.GetFileName(pasWords[4]);
                oAttachment.MimeType = "text/plain";
                oAttachment.Body = File.ReadAllText(pasWords[4]);
                oMessage.Attachments.Add(oAttachment);
            }
            int lID = oNotify.SaveMessage(oMessage);
            bool bSent = oNotify.SendMessage(lID);
            IMessage oSaved = oNotify.GetMessageById(lID);
            bool bMailed = oNotify.SendEmail(oSaved);
            Console.WriteLine("message {0} sent={1} emailed={2} attachments={3}", lID, bSent, bMailed, oSaved.Attachments.Count);
        }

        private static void Answer(CWkfEngine poEngine, bool pbOk)
        {
            Console.WriteLine(pbOk ? "ok" : "error " + poEngine.LastError);
        }

        /// <summary>param=value words from index plFrom on.</summary>
        private static IDictionary<string, object> Parameters(string[] pasWords, int plFrom)
        {
            Dictionary<string, object> colParams = new Dictionary<string, object>();
            for (int i = plFrom; i < pasWords.Length; i++)
            {
                int lEq = pasWords[i].IndexOf('=');
                if (lEq > 0)
                    colParams[pasWords[i].Substring(0, lEq)] = pasWords[i].Substring(lEq + 1);
            }
            return colParams;
        }

        /// <summary>Splits a command line at blanks; "double quotes" keep blanks in a word.</summary>
        private static string[] Split(string psLine)
        {
            List<string> colWords = new List<string>();
            System.Text.StringBuilder oWord = new System.Text.StringBuilder();
            bool bQuoted = false, bAny = false;
            foreach (char c in psLine)
            {
                if (c == '"') { bQuoted = !bQuoted; bAny = true; }
                else if (char.IsWhiteSpace(c) && !bQuoted)
                {
                    if (bAny) colWords.Add(oWord.ToString());
                    oWord.Clear();
                    bAny = false;
                }
                else { oWord.Append(c); bAny = true; }
            }
            if (bAny) colWords.Add(oWord.ToString());
            return colWords.ToArray();
        }
    }
}
