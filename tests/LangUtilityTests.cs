using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using ApiService.Utility;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Serilog.Events;
using SW.Log.W10;
using Xunit;

namespace AASW17.Tests
{
    [Collection("LanguageManager")]
    public class LangUtilityTests
    {
        // The languages 004 CoreApp hands to LanguageManager.Init, in its order.
        static List<Language> CoreAppLanguages() => new List<Language>
        {
            new Language(e_Languages.Italian),
            new Language(e_Languages.English),
            new Language(e_Languages.French),
            new Language(e_Languages.German),
            new Language(e_Languages.Russian),
            new Language(e_Languages.Spanish),
            new Language(e_Languages.Portoguese),
        };

        [Fact]
        public void InitLoadsEveryLanguageWithTitleTranslationsAndFallback()
        {
            var langs = CoreAppLanguages();
            LanguageManager.Instance.Init("it-IT", langs, "");

            Assert.Equal(e_Languages.Italiano, LanguageManager.Instance.ID);
            Assert.Equal("Sì", LanguageManager.Instance[3226]);
            // ppm is only in the English file: the fallback gives it.
            Assert.Equal("ppm", LanguageManager.Instance[3452]);
            Assert.Equal("ID NOT FOUND: 0099", LanguageManager.Instance[99]);

            foreach (var lang in langs)
            {
                LanguageManager.Instance.ChangeLanguage(lang.ISOCodeShort);
                Assert.Equal(lang.ID, LanguageManager.Instance.ID);
                Assert.Equal(LangConsts.HshCustomTranslations[3007], LanguageManager.Instance[3007]);
                // Texts read through a variable (the Start prompt), a parameter default (the
                // analysis start prompt) and an error number (an account error).
                foreach (var text in new[] { LanguageManager.Instance[3213], LanguageManager.Instance[3185],
                    new ApiException(HttpStatusCode.Unauthorized, null).Message })
                    Assert.DoesNotContain("ID NOT FOUND", text);
            }
            LanguageManager.Instance.ChangeLanguage("en");
            Assert.Equal("Yes", LanguageManager.Instance[3226]);
            // Both places that show 3312 do so after an upload.
            Assert.Equal("Upload completed", LanguageManager.Instance[3312]);
        }

        [Fact]
        public void SeriloggerW10WritesLogAndComLogFiles()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var creator = new SeriloggerW10("AASW17TEST", dir, "app.log", "app.logcom",
                LogEventLevel.Information, LogEventLevel.Verbose, Path.Combine(dir, "db.sqlite"), false);
            Logger.Init(creator, false);
            // The bug-report restart drops any logger made before Init, as at program start.
            Logger.BugReportStart();
            Logger.BugReportStop();

            Logger.I("app message");
            Logger.D("debug message");
            Logger.DS("frame", new byte[] { 0xA5, 0x01 });

            var app = File.ReadAllText(Path.Combine(dir, "app.log"));
            var com = File.ReadAllText(Path.Combine(dir, "app.logcom"));
            Assert.Contains("app message", app);
            Assert.DoesNotContain("debug message", app);
            Assert.DoesNotContain("A5.01", app);
            Assert.Contains("A5.01", com);
            Assert.Equal(Path.Combine(dir, "db.sqlite"), Logger.DatabaseFullPath);
        }
    }
}
