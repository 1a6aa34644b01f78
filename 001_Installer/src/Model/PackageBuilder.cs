/*
 * Writes a version string into an XML file at an XPath location during package building and
 * returns a process exit code.
 */
using System.Xml;
using Nordaria.Core.Apps;

namespace Installer.Model
{
    public class PackageBuilder
    {
        public int BuildPackage(string[] args)
        {
            int result = 1;
            try
            {
                // Only sub-mode 1 is handled: args[2] is the file, args[3] the XPath and args[4]
                // the value. Any other sub-mode, or any exception, yields exit code 1.
                var arg = int.Parse(args[1]);
                var fileName = args[2];
                if (arg == 1)
                {
                    var xPath = args[3];
                    var version = args[4];
                    var doc = new XmlDocument();
                    doc.Load(fileName);
                    doc.SelectSingleNode(xPath).InnerText = version;
                    doc.Save(fileName);
                    result = 0;
                }
                return result;
            }
            catch
            {
                return 1;
            }
        }
    }
}
