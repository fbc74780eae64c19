// Stand-in for Excel-DNA's ribbon support (ExcelDna.Integration.CustomUI): the ribbon base class,
// which gives Office the ribbon XML of the add-in's .dna file (its <CustomUI> element), and the
// ribbon interfaces that Office hands to the callbacks.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ExcelDna.Integration.Extensibility;

namespace ExcelDna.Integration.CustomUI
{
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string controlID);
        void ActivateTab(string controlID);
    }

    /// <summary>A COM add-in that Office connects through IDTExtensibility2.</summary>
    public class ExcelComAddIn : IDTExtensibility2
    {
        public virtual void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom) { }
        public virtual void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom) { }
        public virtual void OnAddInsUpdate(ref Array custom) { }
        public virtual void OnStartupComplete(ref Array custom) { }
        public virtual void OnBeginShutdown(ref Array custom) { }
    }

    public abstract class ExcelRibbon : ExcelComAddIn
    {
        /// <summary>
        /// The ribbon XML: the first &lt;CustomUI&gt; element of a .dna file beside the add-in
        /// (named after its assembly, else any); null when there is none.
        /// </summary>
        public virtual string GetCustomUI(string RibbonID)
        {
            var assembly = GetType().Assembly.Location;
            var dir = Path.GetDirectoryName(assembly);
            if (dir == null || !Directory.Exists(dir)) return null;
            var own = Path.Combine(dir, Path.GetFileNameWithoutExtension(assembly) + ".dna");
            var files = File.Exists(own) ? new[] { own } : Directory.GetFiles(dir, "*.dna");
            return files.Select(f => XDocument.Load(f).Descendants().FirstOrDefault(e => e.Name.LocalName == "CustomUI"))
                .Where(e => e != null).Select(e => e.Elements().FirstOrDefault()?.ToString()).FirstOrDefault();
        }
    }
}
