/*
 * Stand-in for RevitAddInUtility.dll, the add-in manifest library that ships with the CAD host and
 * that no registry serves. It holds only the members CopyFile calls, and works on the XML of an
 * .addin file: a root RevitAddIns holding AddIn elements whose Type attribute is Command or
 * Application, each with an Assembly element.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
namespace Autodesk.RevitAddIns
{
    public static class AddInManifestUtility
    {
        /// <summary>
        /// Reads the manifest at the given path; a missing file, malformed XML or a root other than
        /// RevitAddIns throws.
        /// </summary>
        public static RevitAddInManifest GetRevitAddInManifest(string path)
        {
            return new RevitAddInManifest(path);
        }
    }

    public class RevitAddInManifest
    {
        private readonly string _path;
        private readonly XmlDocument _document = new XmlDocument();

        public List<RevitAddInCommand> AddInCommands { get; } = new List<RevitAddInCommand>();

        public List<RevitAddInApplication> AddInApplications { get; } = new List<RevitAddInApplication>();

        internal RevitAddInManifest(string path)
        {
            _path = path;
            // Whitespace is kept so that Save changes nothing but the edited entries.
            _document.PreserveWhitespace = true;
            _document.XmlResolver = null;
            _document.Load(path);
            if (_document.DocumentElement.Name != "RevitAddIns")
            {
                throw new InvalidDataException(path + " is not an add-in manifest: its root is " + _document.DocumentElement.Name);
            }
            foreach (XmlNode node in _document.DocumentElement.SelectNodes("AddIn"))
            {
                XmlElement element = (XmlElement)node;
                if (element.GetAttribute("Type") == "Command")
                {
                    AddInCommands.Add(new RevitAddInCommand(element));
                }
                else if (element.GetAttribute("Type") == "Application")
                {
                    AddInApplications.Add(new RevitAddInApplication(element));
                }
            }
        }

        /// <summary>
        /// Writes the manifest, with any edited entries, back to the file it was read from.
        /// </summary>
        public void Save()
        {
            _document.Save(_path);
        }
    }

    /// <summary>
    /// One AddIn element of a manifest; setting its Assembly writes that element's Assembly child.
    /// </summary>
    public abstract class RevitAddInItem
    {
        private readonly XmlElement _element;

        internal RevitAddInItem(XmlElement element)
        {
            _element = element;
        }

        public string Assembly
        {
            set { _element["Assembly"].InnerText = value; }
        }
    }

    public class RevitAddInCommand : RevitAddInItem
    {
        internal RevitAddInCommand(XmlElement element) : base(element) { }
    }

    public class RevitAddInApplication : RevitAddInItem
    {
        internal RevitAddInApplication(XmlElement element) : base(element) { }
    }
}
