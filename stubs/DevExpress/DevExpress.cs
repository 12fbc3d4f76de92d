// Plain stand-in for the DevExpress reporting libraries (XtraReports): NOT the real libraries. It has only
// the members that SDKReport calls. A report's layout is the list of named strings that
// SerializeProperties writes, saved as a small XML document; LoadLayout reads them back through
// DeserializeProperties. There is no designer, no preview and no printing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DevExpress.Data
{
    public interface IDataDictionary
    {
        string GetDataSourceDisplayName();
        string GetObjectDisplayName(string dataMember);
    }
}

namespace DevExpress.XtraReports.Serialization
{
    /// <summary>Named string values of one report layout.</summary>
    public class XRSerializer
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void SerializeString(string psName, string psValue)
        {
            if (psValue != null) Values[psName] = psValue;
        }

        public string DeserializeString(string psName, string psDefault)
        {
            string lsValue;
            return Values.TryGetValue(psName, out lsValue) ? lsValue : psDefault;
        }
    }
}

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class ParameterInfo
    {
        public ParameterInfo(Parameter poParameter) { Parameter = poParameter; }
        public Parameter Parameter { get; private set; }
    }

    public class ParametersRequestEventArgs : EventArgs
    {
        public ParametersRequestEventArgs(ParameterInfo[] poInfo) { ParametersInformation = poInfo; }
        public ParameterInfo[] ParametersInformation { get; private set; }
    }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraReports.Parameters;
    using DevExpress.XtraReports.Serialization;

    public class XtraReport : System.ComponentModel.Component
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public object DataSource { get; set; }

        public event EventHandler<ParametersRequestEventArgs> ParametersRequestBeforeShow;
        public event EventHandler<ParametersRequestEventArgs> ParametersRequestSubmit;

        protected virtual void SerializeProperties(XRSerializer serializer)
        {
            serializer.SerializeString("Name", Name);
            serializer.SerializeString("DisplayName", DisplayName);
        }

        protected virtual void DeserializeProperties(XRSerializer serializer)
        {
            Name = serializer.DeserializeString("Name", null);
            DisplayName = serializer.DeserializeString("DisplayName", null);
        }

        public void SaveLayout(Stream poStream)
        {
            XRSerializer loSerializer = new XRSerializer();
            SerializeProperties(loSerializer);
            XmlWriterSettings loSettings = new XmlWriterSettings();
            loSettings.CloseOutput = false;
            loSettings.Indent = true;
            using (XmlWriter loWriter = XmlWriter.Create(poStream, loSettings))
            {
                loWriter.WriteStartElement("XtraReportsLayout");
                foreach (KeyValuePair<string, string> loValue in loSerializer.Values)
                {
                    loWriter.WriteStartElement("Property");
                    loWriter.WriteAttributeString("Name", loValue.Key);
                    loWriter.WriteString(loValue.Value);
                    loWriter.WriteEndElement();
                }
                loWriter.WriteEndElement();
            }
        }

        public void LoadLayout(Stream poStream)
        {
            XmlDocument loXml = new XmlDocument();
            loXml.Load(poStream);
            XRSerializer loSerializer = new XRSerializer();
            foreach (XmlElement loProperty in loXml.DocumentElement.SelectNodes("Property"))
                loSerializer.Values[loProperty.GetAttribute("Name")] = loProperty.InnerText;
            DeserializeProperties(loSerializer);
        }

        protected virtual XtraReport CreateClone()
        {
            XtraReport loClone = (XtraReport)Activator.CreateInstance(GetType());
            using (MemoryStream loStream = new MemoryStream())
            {
                SaveLayout(loStream);
                loStream.Position = 0;
                loClone.LoadLayout(loStream);
            }
            return loClone;
        }
    }
}
