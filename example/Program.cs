using System;
using KsięgaGości;
using Model;

namespace Przykład
{
    /// <summary>
    /// Adds each argument as an entry, then lists every entry by id.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            var wpisy = new Wpisy();
            foreach (var treść in args)
                wpisy.Dodaj(new Wpis { NazwaUżytkownika = Environment.UserName, Treść = treść, Data = DateTime.Now, AdresIP = "127.0.0.1" });

            for (int id = 0, liczba = wpisy.Liczba; id < liczba; id++)
            {
                var wpis = wpisy[id];
                Console.WriteLine("{0}. {1}, {2}: {3}", id, wpis.NazwaUżytkownika, wpis.Data, wpis.Treść);
            }
        }
    }
}
