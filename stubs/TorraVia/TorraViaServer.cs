// Stand-in for the TorraVia COM server, the native TorraVia x86 DLL that TorraVia4net is the interop of,
// and for the Outlook it reads: Outlook's profiles are the subfolders of the folder named by OUTLOOK_PROFILES,
// a profile's mail folders the folders under it, and the folder picker reads a folder's path from standard input.
// ole32.c's CoCreateInstance calls ClassFactory.CreateInstance to create its classes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TorraVia;

namespace TorraViaServer
{
    /// <summary>
    /// Creates the server's classes by the CLSIDs of the interop's classes.
    /// </summary>
    public static class ClassFactory
    {
        private static readonly Dictionary<Guid, Type> classes = new Dictionary<Guid, Type>
        {
            { typeof(HashCalculatorClass).GUID, typeof(HashCalculator) },
            { typeof(BSTRConverterClass).GUID, typeof(BSTRConverter) },
            { typeof(IProcessUnloadObserverClass).GUID, typeof(ProcessUnloadObserver) },
            { typeof(OLProfileEnumeratorClass).GUID, typeof(OLProfileEnumerator) },
            { typeof(OutlookFoldersClass).GUID, typeof(OutlookFolders) },
        };

        /// <summary>
        /// Creates a class.
        /// </summary>
        /// <param name="clsid">The class's CLSID.</param>
        /// <returns>Returns the new object's IUnknown, or IntPtr.Zero for an unknown CLSID.</returns>
        public static IntPtr CreateInstance(Guid clsid)
        {
            Type type;
            return classes.TryGetValue(clsid, out type) ? Marshal.GetIUnknownForObject(Activator.CreateInstance(type)) : IntPtr.Zero;
        }
    }

    /// <summary>
    /// MD5 of a text, as lower-case hex of its UTF-8 bytes.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class HashCalculator : IHashCalculator
    {
        public string CalculateMD5(string bstrText)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(bstrText)).Select(b => b.ToString("x2")));
        }

        public string CalcMD5(object pText)
        {
            return CalculateMD5(((BSTRConverter)pText).Text);
        }
    }

    /// <summary>
    /// Holds a text for callers whose strings are short, and hands it out in portions.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class BSTRConverter : IBSTRConverter
    {
        internal string Text = "";
        private int cursor;

        public int GetNextStringPortion(out string pbstrStrPortion, int lStrLen)
        {
            pbstrStrPortion = Text.Substring(cursor, Math.Min(lStrLen, Text.Length - cursor));
            cursor += pbstrStrPortion.Length;
            return pbstrStrPortion.Length;
        }

        public void ResetBSTRCursor()
        {
            cursor = 0;
        }

        public void ResetBSTR()
        {
            Text = "";
            cursor = 0;
        }

        public void AppendNextStringPortion(string bstrStrPortion)
        {
            Text += bstrStrPortion;
        }

        public int GetBSTRLength()
        {
            return Text.Length;
        }
    }

    /// <summary>
    /// Watches for a process to end, and tells the sinks advised on its one connection point.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class ProcessUnloadObserver : IIProcessUnloadObserver, IConnectionPointContainer, IConnectionPoint
    {
        private readonly Dictionary<int, _IIProcessUnloadObserverEvents> sinks = new Dictionary<int, _IIProcessUnloadObserverEvents>();
        private int lastCookie;

        public void StartObserving(string bstrProcessName, int lTimeInterval)
        {
            Thread observer = new Thread(() =>
            {
                while (IsProcessInMemory(bstrProcessName))
                    Thread.Sleep(lTimeInterval);
                FireOnUnload();
            });
            observer.IsBackground = true;
            observer.Start();
        }

        public bool IsProcessInMemory(string bstrProcessName)
        {
            string name = bstrProcessName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? bstrProcessName.Substring(0, bstrProcessName.Length - 4) : bstrProcessName;
            return Process.GetProcesses().Any(process => string.Equals(nameOf(process), name, StringComparison.OrdinalIgnoreCase));
        }

        // A process that ends while the list is read has no name any more
        private static string nameOf(Process process)
        {
            try
            {
                return process.ProcessName;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public void FireOnUnload()
        {
            _IIProcessUnloadObserverEvents[] advised;
            lock (sinks)
                advised = sinks.Values.ToArray();
            foreach (_IIProcessUnloadObserverEvents sink in advised)
                sink.OnUnload();
        }

        /// <summary>
        /// An unknown IID gives a null connection point with success here, while a COM container
        /// fails with CONNECT_E_NOCONNECTION.
        /// </summary>
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == typeof(_IIProcessUnloadObserverEvents).GUID ? this : null;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            // Always throws, which COM callers receive as E_NOTIMPL, while a COM container hands
            // out an enumerator of its connection points.
            throw new NotImplementedException();
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(_IIProcessUnloadObserverEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        /// <summary>
        /// A sink without the events interface makes the cast throw, which reaches COM callers as
        /// E_NOINTERFACE, while a COM connection point returns CONNECT_E_CANNOTCONNECT.
        /// </summary>
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
                sinks.Add(pdwCookie = ++lastCookie, (_IIProcessUnloadObserverEvents)pUnkSink);
        }

        /// <summary>
        /// An unknown cookie is ignored here, while a COM connection point fails with
        /// CONNECT_E_NOCONNECTION.
        /// </summary>
        public void Unadvise(int dwCookie)
        {
            lock (sinks)
                sinks.Remove(dwCookie);
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Lists Outlook's profiles.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class OLProfileEnumerator : IOLProfileEnumerator
    {
        private string[] profiles = new string[0];

        public bool EnumerateOutlookProfiles()
        {
            if (!Directory.Exists(OutlookFolders.Profiles))
                return false;
            profiles = Directory.GetDirectories(OutlookFolders.Profiles).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
            return true;
        }

        public int GetProfilesNumber()
        {
            return profiles.Length;
        }

        public string GetProfileByNumber(int lProfNum)
        {
            return lProfNum >= 1 && lProfNum <= profiles.Length ? profiles[lProfNum - 1] : "";
        }
    }

    /// <summary>
    /// Lets the user pick a mail folder, hands out its StoreID and EntryID, and finds a folder by them.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class OutlookFolders : IOutlookFolders
    {
        internal static string Profiles
        {
            get { return Environment.GetEnvironmentVariable("OUTLOOK_PROFILES"); }
        }

        private readonly BSTRConverter storeID = new BSTRConverter();
        private readonly BSTRConverter folderID = new BSTRConverter();

        public bool PickOutlookFolder(string bstrProfileName)
        {
            string path = Console.ReadLine();
            if (!exists(bstrProfileName, path))
                return false;
            hold(storeID, bstrProfileName);
            hold(folderID, path);
            return true;
        }

        // An ID holds the upper-case hex of a text's UTF-8 bytes
        private static void hold(BSTRConverter id, string text)
        {
            id.ResetBSTR();
            id.AppendNextStringPortion(BitConverter.ToString(Encoding.UTF8.GetBytes(text)).Replace("-", ""));
        }

        public string GetFolderNameByID(object FolderID, object StoreID, string bstrProfileName)
        {
            string path = pathOf(FolderID, StoreID, bstrProfileName);
            return path == null ? "" : Path.GetFileName(path);
        }

        public string GetFolderPathByID(object FolderID, object StoreID, string bstrProfileName)
        {
            string path = pathOf(FolderID, StoreID, bstrProfileName);
            return path == null ? "" : "\\\\" + bstrProfileName + "\\" + path.Replace('/', '\\');
        }

        public void ResetStoreIDCursor()
        {
            storeID.ResetBSTRCursor();
        }

        public int GetNextStoreIDPortion(out string pbstrStrPortion, int lStrLen)
        {
            return storeID.GetNextStringPortion(out pbstrStrPortion, lStrLen);
        }

        public void ResetFolderIDCursor()
        {
            folderID.ResetBSTRCursor();
        }

        public int GetNextFolderIDPortion(out string pbstrStrPortion, int lStrLen)
        {
            return folderID.GetNextStringPortion(out pbstrStrPortion, lStrLen);
        }

        private static bool exists(string profile, string path)
        {
            return !string.IsNullOrEmpty(path) && Profiles != null && Directory.Exists(Path.Combine(Profiles, profile, path));
        }

        // The folder path that the two IDs name in the profile, or null
        private static string pathOf(object FolderID, object StoreID, string profile)
        {
            string path = text(FolderID);
            return text(StoreID) == profile && exists(profile, path) ? path : null;
        }

        // The text whose UTF-8 bytes an ID holds in hex, or null
        private static string text(object id)
        {
            string hex = ((BSTRConverter)id).Text;
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, null, out bytes[i]))
                    return null;
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
