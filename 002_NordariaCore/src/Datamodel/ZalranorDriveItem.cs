/*
 * Describes a file or folder entry by name, id, optional size and last-modified time. It is filled
 * either from a local FileInfo or DirectoryInfo or from XML through Initialize, and it is written
 * back to XML by AppendTo. Folders carry no size or time, and IsFolder is simply the negation of
 * IsFile.
 */
using System;
using System.IO;
using System.Xml;
using Nordaria.Core.Data;

namespace Nordaria.Core.Datamodel {
    public class ZalranorDriveItem : IXmlAppender {
        public string DefaultNodeName => "ZalranorDriveItem";

        public string Name { get; private set; }
        public string Id { get; private set; }
        public long? Size { get; private set; }
        public DateTimeOffset? LastModifiedDateTime { get; private set; }

        public bool IsFile { get; private set; }
        public bool IsFolder => !IsFile;

        /// <summary>
        /// Leaves every property unset, ready for Initialize.
        /// </summary>
        public ZalranorDriveItem() {
        }

        public ZalranorDriveItem(DirectoryInfo dir, string id) {
            Name = dir.Name;
            Id = id;
            Size = null;
            LastModifiedDateTime = null;

            IsFile = false;
        }

        public ZalranorDriveItem(FileInfo file, string id) {
            Name = file.Name;
            Id = id;
            Size = file.Length;
            // LastWriteTimeUtc has UTC kind, so the offset must be zero; any other offset would
            // make the DateTimeOffset constructor throw.
            LastModifiedDateTime = new DateTimeOffset(file.LastWriteTimeUtc, TimeSpan.Zero);

            IsFile = true;
        }


        /// <summary>
        /// Virtual so derived types can read extra fields; the element names match the property
        /// names used in AppendTo, so the two methods must change together.
        /// </summary>
        public virtual void Initialize(XmlNode node) {
            Name = node.ReadString(nameof(Name));
            Id = node.ReadString(nameof(Id));
            Size = node.ReadNullableLong(nameof(Size));
            LastModifiedDateTime = node.ReadNullableDateTimeOffset(nameof(LastModifiedDateTime));

            IsFile = node.ReadBool(nameof(IsFile));
        }

        public virtual XmlNode AppendTo(XmlNode parent, string name) {
            return parent.CreateElement(name)
                .AppendString(Name, nameof(Name))
                .AppendString(Id, nameof(Id))
                .AppendNullableLong(Size, nameof(Size))
                .AppendNullableDateTimeOffset(LastModifiedDateTime, nameof(LastModifiedDateTime))
                .AppendBool(IsFile, nameof(IsFile));
        }
    }
}
