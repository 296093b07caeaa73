/*
 * Pairs an XML document with the path it belongs at.
 */
using System.Xml.Linq;

namespace Releaser.Helper
{
    public record XdocToSave(XDocument Document, string Path);
}
