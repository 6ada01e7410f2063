using System;
using System.IO;
using System.Reflection;
using erpLinker;
using Xunit;

namespace erpLinker.Tests
{
    /// <summary>
    /// UIManager keeps Ustawienia.xml under the user's application data folder, which Mono takes
    /// from XDG_CONFIG_HOME: the tests point it at a folder of their own.
    /// </summary>
    public class UIManagerTests : IDisposable
    {
        private static readonly string folder = Path.Combine(Path.GetTempPath(), "UIManagerTests_" + Guid.NewGuid().ToString("N"));
        private readonly string plik;

        static UIManagerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        public UIManagerTests()
        {
            plik = (string)typeof(UIManager).GetField("LocalPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.StartsWith(folder, plik);
        }

        public void Dispose()
        {
            if (File.Exists(plik))
            {
                File.Delete(plik);
            }
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Zapisz_i_Wczytaj_oddaja_ustawienia_i_partnerow()
        {
            UIManager.Ustawienia = new UstawieniaUI { SQL_Server = "serwer\\SQL", SQL_Database = "Demo_Podmiot", SGT_Operator = "Szef", SQL_ConfiguredOk = true, Window_width = 1024 };
            UIManager.Ustawienia.Partnerzy.Add(new PartnerUstawienia
            {
                KodPartnera = "HURT1",
                Token = "TOKEN-HURT1",
                SyncProduktow = true,
                SyncProduktowInterwal = 15,
                SyncStanowMagazynSymbol = "HURT1",
                RozpoznawanieProduktow = SGTHelper.ERozpoznajTowarWg.IndeksKontrahenta,
                RozpoznawanieKontrahentow = SGTHelper.ERozpoznajKontrahentaWg.NIP
            });

            UIManager.Zapisz();
            UIManager.Ustawienia = null;
            UIManager.Wczytaj();

            Assert.Equal("serwer\\SQL", UIManager.Ustawienia.SQL_Server);
            Assert.Equal("Demo_Podmiot", UIManager.Ustawienia.SQL_Database);
            Assert.Equal("Szef", UIManager.Ustawienia.SGT_Operator);
            Assert.True(UIManager.Ustawienia.SQL_ConfiguredOk);
            Assert.Equal(1024, UIManager.Ustawienia.Window_width);
            PartnerUstawienia partner = Assert.Single(UIManager.Ustawienia.Partnerzy);
            Assert.Equal("HURT1", partner.KodPartnera);
            Assert.Equal("TOKEN-HURT1", partner.Token);
            Assert.True(partner.SyncProduktow);
            Assert.Equal(15, partner.SyncProduktowInterwal);
            Assert.Equal("HURT1", partner.SyncStanowMagazynSymbol);
            Assert.Equal(SGTHelper.ERozpoznajTowarWg.IndeksKontrahenta, partner.RozpoznawanieProduktow);
            Assert.Equal(SGTHelper.ERozpoznajKontrahentaWg.NIP, partner.RozpoznawanieKontrahentow);
        }

        [Fact]
        public void Wczytaj_bez_pliku_daje_ustawienia_domyslne()
        {
            UIManager.Ustawienia.SQL_Server = "inny";

            UIManager.Wczytaj();

            Assert.False(File.Exists(plik));
            Assert.Equal("localhost\\INSERTGT", UIManager.Ustawienia.SQL_Server);
            Assert.Equal("sa", UIManager.Ustawienia.SQL_User);
            Assert.False(UIManager.Ustawienia.SQL_ConfiguredOk);
            Assert.Empty(UIManager.Ustawienia.Partnerzy);
        }
    }
}
