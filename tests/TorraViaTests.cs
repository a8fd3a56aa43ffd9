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

        private static string next(BSTRConverter converter, int length)
        {
            string portion;
            Assert.Equal(converter.GetNextStringPortion(out portion, length), portion.Length);
            return portion;
        }

        [Fact]
        public void HashCalculatorGivesTheMD5OfATextAndOfABSTRConverter()
        {
            HashCalculator hash = new HashCalculatorClass();

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", hash.CalculateMD5("abc"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", hash.CalcMD5(holding("a", "bc")));
        }

        [Fact]
        public void BSTRConverterHandsItsTextOutInPortions()
        {
            BSTRConverter converter = holding("abc", "de");

            Assert.Equal(5, converter.GetBSTRLength());
            Assert.Equal(new[] { "ab", "cd", "e", "" }, new[] { next(converter, 2), next(converter, 2), next(converter, 2), next(converter, 2) });
            converter.ResetBSTRCursor();
            Assert.Equal("ab", next(converter, 2));
            converter.ResetBSTR();
            Assert.Equal(0, converter.GetBSTRLength());
            Assert.Equal("", next(converter, 2));
        }

        [Fact]
        public void ProcessUnloadObserverFiresOnUnloadWhenTheProcessEnds()
        {
            string name = "tv" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string sleep = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", sleep);
            Process.Start(sleep, "1").Dispose();
            IProcessUnloadObserverClass observer = new IProcessUnloadObserverClass();
            ManualResetEvent unloaded = new ManualResetEvent(false);

            // Mono leaves the [ComEventInterface] undone: the event provider is created here, as the runtime would
            Type provider = typeof(_IIProcessUnloadObserverEvents_Event).Assembly.GetType("TorraVia._IIProcessUnloadObserverEvents_EventProvider");
            ((_IIProcessUnloadObserverEvents_Event)Activator.CreateInstance(provider, observer)).OnUnload += () => unloaded.Set();

            Assert.True(observer.IsProcessInMemory(name + ".EXE"));
            Assert.False(observer.IsProcessInMemory("tvnowhere"));
            observer.StartObserving(name, 50);
            Assert.True(unloaded.WaitOne(TimeSpan.FromSeconds(10)));
            File.Delete(sleep);
        }
    }
}
