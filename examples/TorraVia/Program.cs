/*
 * Exercises the TorraVia interop classes from the command line, one verb per class: MD5 hashing,
 * splitting text into portions, checking for or waiting on a process, listing Outlook profiles and
 * picking a folder. Long text goes into a BSTRConverter through fill in fixed-size chunks. Text is
 * read back by calling GetNext…Portion methods until they return 0 or less. Successful verbs exit
 * with 0, while bad usage or a failed Outlook step exits with 1.
 */
using System;
using System.Threading;

namespace TorraVia.Example
{
    /// <summary>
    /// Does Navision's part with the TorraVia interop classes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";

            if (command == "md5" && args.Length == 2)
            {
                HashCalculator hash = new HashCalculatorClass();
                Console.WriteLine(hash.CalculateMD5(args[1]));
                // Hashes the same text a second time through a BSTRConverter filled in
                // 250-character chunks, so the two lines can be compared.
                Console.WriteLine(hash.CalcMD5(fill(args[1], 250)));
            }
            else if (command == "portions" && args.Length == 3)
            {
                // Fills in a single chunk of the whole text; empty text appends nothing.
                BSTRConverter text = fill(args[1], args[1].Length);
                string portion;
                while (text.GetNextStringPortion(out portion, int.Parse(args[2])) > 0)
                    Console.WriteLine(portion);
            }
            else if (command == "process" && args.Length == 2)
                Console.WriteLine(new IProcessUnloadObserverClass().IsProcessInMemory(args[1]));
            else if (command == "observe" && args.Length == 3)
            {
                IProcessUnloadObserverClass observer = new IProcessUnloadObserverClass();
                ManualResetEvent unloaded = new ManualResetEvent(false);
                // The handler is attached before observing starts, so an unload that comes right
                // away is not missed.
                events(observer).OnUnload += () => unloaded.Set();
                observer.StartObserving(args[1], int.Parse(args[2]));
                // No timeout, so this blocks until OnUnload fires.
                unloaded.WaitOne();
                Console.WriteLine("OnUnload");
            }
            else if (command == "profiles" && args.Length == 1)
            {
                OLProfileEnumerator enumerator = new OLProfileEnumeratorClass();
                // Enumeration has to run before the count and lookups below; on failure nothing is
                // printed and the exit code is 1.
                if (!enumerator.EnumerateOutlookProfiles())
                    return 1;
                // Profiles are numbered from 1 up to and including the count.
                for (int number = 1; number <= enumerator.GetProfilesNumber(); number++)
                    Console.WriteLine(enumerator.GetProfileByNumber(number));
            }
            else if (command == "pick" && args.Length == 2)
                return pick(args[1]);
            else
            {
                Console.WriteLine("usage: TorraVia.Example.exe md5 <text> | portions <text> <length> | process <name> | observe <name> <intervalMs> | profiles | pick <profile>");
                return 1;
            }
            return 0;
        }

        // Lets the user pick a folder, reads its IDs out as Navision keeps them, then finds the folder by them
        private static int pick(string profile)
        {
            OutlookFolders folders = new OutlookFoldersClass();
            bool picked = folders.PickOutlookFolder(profile);
            Console.WriteLine(picked);
            if (!picked)
                return 1;

            string storeID = "", folderID = "", portion;
            // Resets the cursor so the ID is read from its start and not from where an earlier
            // read stopped.
            folders.ResetStoreIDCursor();
            while (folders.GetNextStoreIDPortion(out portion, 100) > 0)
                storeID += portion;
            folders.ResetFolderIDCursor();
            while (folders.GetNextFolderIDPortion(out portion, 100) > 0)
                folderID += portion;
            Console.WriteLine(storeID);
            Console.WriteLine(folderID);
            // The collected IDs are split again into 250-character chunks before the lookups.
            BSTRConverter keptFolderID = fill(folderID, 250), keptStoreID = fill(storeID, 250);
            Console.WriteLine(folders.GetFolderNameByID(keptFolderID, keptStoreID, profile));
            Console.WriteLine(folders.GetFolderPathByID(keptFolderID, keptStoreID, profile));
            return 0;
        }

        // Hands a text to a BSTRConverter in portions of at most the given length
        private static BSTRConverter fill(string text, int length)
        {
            BSTRConverter converter = new BSTRConverterClass();
            for (int start = 0; start < text.Length; start += length)
                converter.AppendNextStringPortion(text.Substring(start, Math.Min(length, text.Length - start)));
            return converter;
        }

        // Does the runtime's part for the [ComEventInterface], which Mono leaves undone: the event provider
        private static _IIProcessUnloadObserverEvents_Event events(IProcessUnloadObserverClass observer)
        {
            // GetType returns null for a missing type name, and CreateInstance then throws.
            Type provider = typeof(_IIProcessUnloadObserverEvents_Event).Assembly.GetType("TorraVia._IIProcessUnloadObserverEvents_EventProvider");
            return (_IIProcessUnloadObserverEvents_Event)Activator.CreateInstance(provider, observer);
        }
    }
}
