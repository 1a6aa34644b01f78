/*
 * Maps an application component's descriptive fields to and from XML. Initialize fills every
 * property from the given node by name, and AppendTo writes the same properties under a new child
 * element of the parent. Both methods use nameof, so element names equal property names, and the
 * two must list the same fields for a round trip to hold.
 */
using System;
using System.Xml;
using Nordaria.Core.Data;
using Nordaria.Core.Extensions;

namespace Nordaria.Core.Apps {
    public class AppComponent : IXmlAppender {
        public string DefaultNodeName => "Component";

        public string Id { get; set; }
        public string Name { get; set; }
        public string Exe { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }

        public string Shortcut { get; set; }
        public string Path { get; set; }
        public string DownloadUri { get; set; }

        public bool IsService { get; set; }

        public AppComponent() {
        }

        /// <summary>
        /// The keys come from nameof, so renaming a property also renames the element it reads, and
        /// XML written before the rename is no longer read.
        /// </summary>
        public void Initialize(XmlNode node) {
            Id = node.ReadString(nameof(Id));
            Name = node.ReadString(nameof(Name));
            Exe = node.ReadString(nameof(Exe));
            Version = node.ReadString(nameof(Version));
            Description = node.ReadString(nameof(Description));

            Shortcut = node.ReadString(nameof(Shortcut));
            Path = node.ReadString(nameof(Path));
            DownloadUri = node.ReadString(nameof(DownloadUri));

            IsService = node.ReadBool(nameof(IsService));
        }

        /// <summary>
        /// DefaultNodeName is not used here, so callers pass the element name themselves; the
        /// result is whatever the chain returns, starting from CreateElement.
        /// </summary>
        public XmlNode AppendTo(XmlNode parent, string name) {
            return parent.CreateElement(name)
                .AppendString(Id, nameof(Id))
                .AppendString(Name, nameof(Name))
                .AppendString(Exe, nameof(Exe))
                .AppendString(Version, nameof(Version))
                .AppendString(Description, nameof(Description))

                .AppendString(Shortcut, nameof(Shortcut))
                .AppendString(Path, nameof(Path))
                .AppendString(DownloadUri, nameof(DownloadUri))

                .AppendBool(IsService, nameof(IsService));
        }
    }
}
