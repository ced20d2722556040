// Part of the stand-in for the Rhino host program (not rebuilt: a plain stand-in that lets the plug-in run).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { Disabled, AtStartup, WhenNeeded }
    public enum LoadReturnCode { Success, ErrorShowDialog, ErrorNoDialog }
    public enum LoadPlugInResult { Success, ErrorUnknown }

    public abstract class PlugIn
    {
        // Every constructed plug-in is known to the host (one per id); Loaded holds those whose OnLoad succeeded.
        internal static readonly List<PlugIn> Registered = new List<PlugIn>();
        internal static readonly List<PlugIn> Loaded = new List<PlugIn>();

        protected PlugIn()
        {
            Registered.RemoveAll(p => p.Id == Id);
            Registered.Add(this);
        }

        public Guid Id => new Guid(GetType().Assembly.GetCustomAttribute<GuidAttribute>().Value);
        public string Name => GetType().Assembly.GetName().Name;
        public PersistentSettings Settings => PersistentSettings.FromPlugInId(Id);
        /// <summary>
        /// SaveSettings has an empty body in this stub, so nothing in Settings is written out
        /// through it, unlike RhinoCommon, which saves the plug-in's settings.
        /// </summary>
        public void SaveSettings() { }
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
        protected virtual void OnShutdown() { }
        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }
        public virtual object GetPlugInObject() => null;

        public static LoadPlugInResult LoadPlugIn(string path, out Guid plugInId)
        {
            Type type = Assembly.LoadFrom(path).GetTypes().First(t => t.IsSubclassOf(typeof(PlugIn)) && !t.IsAbstract);
            PlugIn plugIn = (PlugIn)Activator.CreateInstance(type);
            plugInId = plugIn.Id;
            string message = "";
            LoadReturnCode rc = plugIn.OnLoad(ref message);
            // The host shows the plug-in's message on its command line.
            if (!string.IsNullOrEmpty(message))
                RhinoApp.WriteLine(plugIn.Name + ": " + message);
            if (rc != LoadReturnCode.Success)
            {
                Registered.Remove(plugIn);
                return LoadPlugInResult.ErrorUnknown;
            }
            Loaded.Add(plugIn);
            return LoadPlugInResult.Success;
        }

        internal static void Shutdown()
        {
            foreach (PlugIn plugIn in Loaded)
                plugIn.OnShutdown();
            Loaded.Clear();
        }

        // File layout: count, then per plug-in its id and one chunk holding what WriteDocument wrote.
        internal static void WriteAll(RhinoDoc doc, BinaryArchiveWriter archive)
        {
            FileWriteOptions options = new FileWriteOptions();
            List<PlugIn> writers = Registered.Where(p => p.ShouldCallWriteDocument(options)).ToList();
            archive.WriteInt(writers.Count);
            foreach (PlugIn plugIn in writers)
            {
                archive.WriteGuid(plugIn.Id);
                archive.BeginWrite3dmChunk(File3dmTypeCodes.TCODE_ANONYMOUS_CHUNK, 1, 0);
                plugIn.WriteDocument(doc, archive, options);
                archive.EndWrite3dmChunk();
            }
        }

        internal static void ReadAll(RhinoDoc doc, BinaryArchiveReader archive)
        {
            for (int i = archive.ReadInt(); i > 0; i--)
            {
                Guid id = archive.ReadGuid();
                archive.BeginRead3dmChunk(File3dmTypeCodes.TCODE_ANONYMOUS_CHUNK, out int major, out int minor);
                Registered.FirstOrDefault(p => p.Id == id)?.ReadDocument(doc, archive, new FileReadOptions());
                archive.EndRead3dmChunk(true);
            }
        }
    }

    public class FileTypeList
    {
        internal readonly List<string> Extensions = new List<string>();

        public int AddFileType(string description, string extension)
        {
            Extensions.Add(extension);
            return Extensions.Count - 1;
        }
    }

    public abstract class FileImportPlugIn : PlugIn
    {
        protected abstract FileTypeList AddFileTypes(FileReadOptions options);
        protected abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);

        // Reads the file when one of this plug-in's file types has its extension; null when none has.
        internal bool? Import(string path, RhinoDoc doc)
        {
            FileReadOptions options = new FileReadOptions();
            string ext = Path.GetExtension(path).TrimStart('.');
            int index = AddFileTypes(options).Extensions.FindIndex(e => string.Equals(e.TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? (bool?)null : ReadFile(path, index, doc, options);
        }
    }
}

namespace Rhino.FileIO
{
    public class FileReadOptions
    {
    }

    public class FileWriteOptions
    {
        public int FileVersion { get; set; } = 8;
        public bool WriteSelectedObjectsOnly { get; set; }
    }
}
