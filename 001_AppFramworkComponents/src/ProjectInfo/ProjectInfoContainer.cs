using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AppFramworkComponents.ProjectInfo
{
    /// <summary>
    /// A module's project: its name, the folder it lives in and the panels it includes; saved as XML to
    /// the project file.
    /// </summary>
    [Serializable]
    public class ProjectInfoContainer
    {
        public string ProjectName = "";
        public string Path = "";
        public List<string> lIncludedPanels = new List<string>();

        public void Save(string strFile)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(strFile));
            using (StreamWriter sw = new StreamWriter(strFile))
                new XmlSerializer(typeof(ProjectInfoContainer)).Serialize(sw, this);
        }
    }
}
