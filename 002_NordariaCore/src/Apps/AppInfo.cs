/*
 * Holds an application's name, install directory and component list, and converts it to and from
 * XML. Initialize and AppendTo use the same child names (Name, InstallDir, Components), so a node
 * written by AppendTo reads back through Initialize.
 */
using System.Linq;
using System.Xml;
using Nordaria.Core.Data;

namespace Nordaria.Core.Apps
{
    /// <threadsafety static="true" instance="false"/>
    public class AppInfo : IXmlAppender
    {
        #region Properties

        public string DefaultNodeName => "AppInfo";

        public string Name { get; set; }
        public string InstallDir { get; set; }

        /// <summary>
        /// True when at least one component reports IsService; an empty list gives false.
        /// </summary>
        public bool HasService => Components.Any(c => c.IsService);

        public List<AppComponent> Components { get; set; } = new List<AppComponent>();

        #endregion

        #region Constructors

        public AppInfo()
        {
        }

        #endregion

        #region Methods

        public void Initialize(XmlNode node)
        {
            Name = node.ReadString("Name");
            InstallDir = node.ReadString("InstallDir");
            // Assigns a new list reference rather than adding to the existing one.
            Components = node.ReadList<AppComponent>("Components");
        }

        public XmlNode AppendTo(XmlNode parent, string name)
        {
            return parent.CreateElement(name)
                .AppendString(Name, "Name")
                .AppendString(InstallDir, "InstallDir")
                .AppendList(Components, "Components");
        }
        #endregion
    }
}
