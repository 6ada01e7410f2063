using System.Linq;
using erpLinker;
using Xunit;

namespace erpLinker.Tests
{
    public class SyreNixTests
    {
        [Theory]
        [InlineData(" shop .example.pl/ ", "http://shop.example.pl/api")]
        [InlineData("https://shop.example.pl/api/", "https://shop.example.pl/api")]
        [InlineData("a b.pl", "ab.pl")]
        public void SformatujUrlDlaApi_dodaje_schemat_i_api_bez_spacji(string wejscie, string oczekiwany)
        {
            Assert.Equal(oczekiwany, SyreNix.SformatujUrlDlaApi(wejscie));
        }

        [Fact]
        public void SformatujUrlDlaNazwyBazy_usuwa_schemat_www_i_api()
        {
            Assert.Equal("shop_1_example_pl", SyreNix.SformatujUrlDlaNazwyBazy("https://www.shop-1.example.pl/api/"));
        }

        [Fact]
        public void LiczProcent_liczy_zero_jako_jeden()
        {
            Assert.Equal(2, SyreNix.LiczProcent(0, 50));
            Assert.Equal(33, SyreNix.LiczProcent(1, 3));
        }

        [Fact]
        public void DistinctBy_zostawia_pierwszy_element_kazdego_klucza()
        {
            var wynik = new[] { "ab", "ac", "b", "ad", "bc" }.DistinctBy(x => x[0]).ToList();

            Assert.Equal(new[] { "ab", "b" }, wynik);
        }
    }

    public class ListaDostosowywaczaTests
    {
        [Fact]
        public void ListaDostosowywacza_podaje_kazda_nazwe_raz_przy_kazdym_wywolaniu()
        {
            ListaDostosowywacza.PobierzListe();
            var nazwy = ListaDostosowywacza.PobierzListe();
            ListaDostosowywacza.PobierzListePomijajBlad();
            var pomijane = ListaDostosowywacza.PobierzListePomijajBlad();

            Assert.Equal(24, nazwy.Count);
            Assert.Equal(nazwy.Count, nazwy.Distinct().Count());
            Assert.Contains("eLinker.exe", nazwy);
            Assert.Equal(new[] { "d3dcompiler_47.dll", "d3dcompiler_43.dll" }, pomijane);
        }
    }
}
