/*
 * Exercises the TorraVia interop classes, created through their Class coclasses, as the caller
 * uses them. Texts pass through BSTRConverter in portions. The Outlook classes read profiles from
 * a temp tree named by OUTLOOK_PROFILES, and the process observer watches a renamed copy of sleep.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TorraVia;
using Xunit;

namespace Alsavan.Navision.Tests
{
    /// <summary>
    /// The TorraVia interop classes, used as Navision uses them.
    /// </summary>
    public class TorraViaTests
    {
        private static BSTRConverter holding(params string[] portions)
        {
            BSTRConverter converter = new BSTRConverterClass();
            foreach (string portion in portions)
                converter.AppendNextStringPortion(portion);
            return converter;
        }

        /// <summary>
        /// Sets OUTLOOK_PROFILES for the whole process, so it stays until the next call; a name
        /// with slashes creates nested mail folders.
        /// </summary>
        private static string outlookProfiles(params string[] folders)
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string folder in folders)
                Directory.CreateDirectory(Path.Combine(root, folder));
            Environment.SetEnvironmentVariable("OUTLOOK_PROFILES", root);
            return root;
        }

        private static string next(BSTRConverter converter, int length)
        {
            string portion;
            // Checks the returned count against the portion's length on every read.
            Assert.Equal(converter.GetNextStringPortion(out portion, length), portion.Length);
            return portion;
        }

        [Fact]
        public void HashCalculatorGivesTheMD5OfATextAndOfABSTRConverter()
        {
            HashCalculator hash = new HashCalculatorClass();

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", hash.CalculateMD5("abc"));
            // "abc" has a well-known MD5; CalcMD5 gets a converter filled in two portions and must
            // hash the joined text.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", hash.CalcMD5(holding("a", "bc")));
        }

        [Fact]
        public void BSTRConverterHandsItsTextOutInPortions()
        {
            BSTRConverter converter = holding("abc", "de");

            Assert.Equal(5, converter.GetBSTRLength());
            // Five characters read two at a time give ab, cd and e, then an empty portion once the
            // cursor is at the end.
            Assert.Equal(new[] { "ab", "cd", "e", "" }, new[] { next(converter, 2), next(converter, 2), next(converter, 2), next(converter, 2) });
            converter.ResetBSTRCursor();
            Assert.Equal("ab", next(converter, 2));
            // ResetBSTR clears the text as well, unlike ResetBSTRCursor, which only rewinds.
            converter.ResetBSTR();
            Assert.Equal(0, converter.GetBSTRLength());
            Assert.Equal("", next(converter, 2));
        }

        [Fact]
        public void ProcessUnloadObserverFiresOnUnloadWhenTheProcessEnds()
        {
            // A random name keeps IsProcessInMemory from matching any other process; the copy of
            // sleep runs under it for one second.
            string name = "tv" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string sleep = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", sleep);
            Process.Start(sleep, "1").Dispose();
            IProcessUnloadObserverClass observer = new IProcessUnloadObserverClass();
            ManualResetEvent unloaded = new ManualResetEvent(false);

            // Mono leaves the [ComEventInterface] undone: the event provider is created here, as the runtime would
            Type provider = typeof(_IIProcessUnloadObserverEvents_Event).Assembly.GetType("TorraVia._IIProcessUnloadObserverEvents_EventProvider");
            ((_IIProcessUnloadObserverEvents_Event)Activator.CreateInstance(provider, observer)).OnUnload += () => unloaded.Set();

            // Matching ignores case and a trailing .exe, so NAME.EXE still finds the process.
            Assert.True(observer.IsProcessInMemory(name + ".EXE"));
            Assert.False(observer.IsProcessInMemory("tvnowhere"));
            // Polls every 50 ms; the process ends after about a second, and OnUnload must arrive
            // within ten.
            observer.StartObserving(name, 50);
            Assert.True(unloaded.WaitOne(TimeSpan.FromSeconds(10)));
            File.Delete(sleep);
        }

        [Fact]
        public void OLProfileEnumeratorListsTheProfilesByNumber()
        {
            string root = outlookProfiles("Other", "Main");
            OLProfileEnumerator enumerator = new OLProfileEnumeratorClass();

            Assert.True(enumerator.EnumerateOutlookProfiles());
            Assert.Equal(2, enumerator.GetProfilesNumber());
            // Numbering starts at 1 in ordinal name order, so Main comes before Other; 0 and 3 are
            // out of range and give empty strings.
            Assert.Equal(new[] { "", "Main", "Other", "" }, new[] { enumerator.GetProfileByNumber(0), enumerator.GetProfileByNumber(1), enumerator.GetProfileByNumber(2), enumerator.GetProfileByNumber(3) });
            // A root that does not exist makes enumeration fail.
            Environment.SetEnvironmentVariable("OUTLOOK_PROFILES", Path.Combine(root, "missing"));
            Assert.False(enumerator.EnumerateOutlookProfiles());
        }

        [Fact]
        public void OutlookFoldersFindsAPickedFolderByItsIDs()
        {
            outlookProfiles("Main/Inbox/Customers", "Other");
            OutlookFolders folders = new OutlookFoldersClass();

            Console.SetIn(new StringReader("Inbox/Customers\n"));
            Assert.True(folders.PickOutlookFolder("Main"));
            // Both IDs are read three characters at a time until an empty portion, then rebuilt in
            // fresh converters, as a caller limited to short strings does.
            BSTRConverter storeID = new BSTRConverterClass(), folderID = new BSTRConverterClass();
            string portion;
            while (folders.GetNextStoreIDPortion(out portion, 3) > 0)
                storeID.AppendNextStringPortion(portion);
            while (folders.GetNextFolderIDPortion(out portion, 3) > 0)
                folderID.AppendNextStringPortion(portion);
            Assert.Equal("Customers", folders.GetFolderNameByID(folderID, storeID, "Main"));
            Assert.Equal(@"\\Main\Inbox\Customers", folders.GetFolderPathByID(folderID, storeID, "Main"));
            // The store ID holds Main, not Other, so no folder matches and the path is empty.
            Assert.Equal("", folders.GetFolderPathByID(folderID, storeID, "Other"));

            // An empty line, then a folder that is not under Main: both picks fail.
            Console.SetIn(new StringReader("\nNowhere\n"));
            Assert.False(folders.PickOutlookFolder("Main"));
            Assert.False(folders.PickOutlookFolder("Main"));
        }
    }
}
