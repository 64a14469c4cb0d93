/*
 * Tests Wpisy against the database it stores entries in. The tests cover adding entries and
 * reading them back through a second Wpisy, how ids are numbered, what an unknown id does, edits
 * made through WpisyDataContext, and deferred saving. The table is shared between tests, so counts
 * are checked relative to Liczba taken beforehand.
 */
using System;
using System.Linq;
using KsięgaGości;
using Model;
using Xunit;

namespace Testy
{
    /// <summary>
    /// Tests that write stay in one class, so none numbers beside another.
    /// </summary>
    public class WpisyTesty
    {
        static Wpis Nowy(string treść)
        {
            // A fixed date keeps the Data comparison independent of the current clock.
            return new Wpis { NazwaUżytkownika = "Zażółć", Treść = treść, Data = new DateTime(2026, 12, 13, 14, 0, 0), AdresIP = "127.0.0.1" };
        }

        [Fact]
        public void DodajZapisujeKażdePole()
        {
            var wpisy = new Wpisy();
            int liczba = wpisy.Liczba;
            // The content is longer than 4100 characters, so the round trip is checked for long
            // text as well as Polish letters.
            var wpis = Nowy("Gęślą jaźń " + new string('ś', 4100));
            wpisy.Dodaj(wpis);
            Assert.Equal(liczba + 1, wpisy.Liczba);
            // Reading through a new Wpisy instance checks what was stored, not the object that was
            // just added.
            var odczytany = new Wpisy()[wpis.Id];
            Assert.Equal(new object[] { wpis.NazwaUżytkownika, wpis.Treść, wpis.Data, wpis.AdresIP },
                new object[] { odczytany.NazwaUżytkownika, odczytany.Treść, odczytany.Data, odczytany.AdresIP });
        }

        [Fact]
        public void DodajNumerujeOdZeraLubOdNajwiększegoId()
        {
            using (var sql = new WpisyDataContext())
            {
                // Clearing the table makes the first Dodaj expect id 0. Inserting id 4 directly
                // then makes the next Dodaj expect 5, the largest id plus one, rather than 2.
                sql.ExecuteCommand("DELETE FROM [dbo].[Table]");
                var wpisy = new Wpisy();
                var pierwszy = Nowy("0");
                wpisy.Dodaj(pierwszy);
                wpisy.Dodaj(Nowy("1"));
                var czwarty = Nowy("4");
                czwarty.Id = 4;
                sql.Wpis.InsertOnSubmit(czwarty);
                sql.SubmitChanges();
                var piąty = Nowy("5");
                wpisy.Dodaj(piąty);
                Assert.Equal(new[] { 0, 5 }, new[] { pierwszy.Id, piąty.Id });
            }
        }

        [Fact]
        public void NieznaneIdRzucaWyjątek()
        {
            // An id of -1 is expected to throw InvalidOperationException rather than return null.
            Assert.Throws<InvalidOperationException>(() => new Wpisy()[-1]);
        }

        [Fact]
        public void ZmianaPrzezWpisyDataContextZostajeZapisana()
        {
            var wpis = Nowy("przed");
            new Wpisy().Dodaj(wpis);
            using (var sql = new WpisyDataContext())
            {
                sql.Wpis.First(w => w.Id == wpis.Id).Treść = "po";
                sql.SubmitChanges();
            }
            Assert.Equal("po", new Wpisy()[wpis.Id].Treść);
        }

        [Fact]
        public void OdłożoneWpisyZapisujeNastępnyDodaj()
        {
            // With saving switched off, two Dodaj calls leave Liczba unchanged. The third call,
            // made after saving is switched back on, raises the count by three, so all pending
            // entries are written together.
            var wpisy = new Wpisy { ZapiszDoBazyDanychPoKażdymDodaniuWpisu = false };
            int liczba = wpisy.Liczba;
            var nowe = new[] { Nowy("1"), Nowy("2"), Nowy("3") };
            wpisy.Dodaj(nowe[0]);
            wpisy.Dodaj(nowe[1]);
            Assert.Equal(liczba, wpisy.Liczba);
            wpisy.ZapiszDoBazyDanychPoKażdymDodaniuWpisu = true;
            wpisy.Dodaj(nowe[2]);
            Assert.Equal(liczba + 3, wpisy.Liczba);
            var odczyt = new Wpisy();
            Assert.All(nowe, w => Assert.Equal(w.Treść, odczyt[w.Id].Treść));
        }
    }
}
