using System;
using System.IO;
using AASW15.Services;
using Xunit;

namespace AASW17.Tests
{
    public class ServicesTests
    {
        static ServicesTests()
        {
            // The program's start installs MAUI's platform layer once; the tests do the same.
            MauiPlatform.WindowsPlatform.Install(Path.Combine(Path.GetTempPath(), "AASW17.Tests", "AppData"));
        }

        class PrefText { }
        class PrefFlag { }
        class PrefCount { }
        class PrefTicks { }
        class PrefBlank { }

        [Fact]
        public void PrefServiceStoresEachTypeAndSkipsBlankWhenAsked()
        {
            var prefs = new PrefService();
            prefs.Set<PrefText>("abc");
            prefs.Set<PrefFlag>(true);
            prefs.Set<PrefCount>(42);
            prefs.Set<PrefTicks>(1L << 40);
            prefs.Set<PrefBlank>("  ");

            Assert.Equal("abc", prefs.Get<PrefText>("x"));
            Assert.True(prefs.Get<PrefFlag>(false));
            Assert.Equal(42, prefs.Get<PrefCount>(0));
            Assert.Equal(1L << 40, prefs.Get<PrefTicks>(0L));
            Assert.Equal("  ", prefs.Get<PrefBlank>("def"));
            Assert.Equal("def", prefs.Get<PrefBlank>("def", allowEmptyValue: false));
            Assert.Throws<NotImplementedException>(() => prefs.Set<PrefText>(1.5));
        }
    }
}
