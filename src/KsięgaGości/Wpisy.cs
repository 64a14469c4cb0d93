using System.Linq;
using System.Linq.Expressions;
using Model;

namespace KsięgaGości
{
    /// <summary>
    /// Holds one data context for its whole life, so entries added with saving switched off stay
    /// pending until a later Dodaj submits them.
    /// </summary>
    public class Wpisy
    {
        WpisyDataContext sql = new WpisyDataContext();

        public bool ZapiszDoBazyDanychPoKażdymDodaniuWpisu = true;

        public void Dodaj(Wpis nowyWpis)
        {
            int id = 0;

            // Max over an empty table throws, so an empty table starts numbering at 0; with rows,
            // ids 0,1,4 give 5. Entries still pending in this context take the ids after those.
            if (sql.Wpis.Count() > 0)
                id = sql.Wpis.Max(wpis => wpis.Id) + 1;

            nowyWpis.Id = id + sql.GetChangeSet().Inserts.Count;

            sql.Wpis.InsertOnSubmit(nowyWpis);

            if (ZapiszDoBazyDanychPoKażdymDodaniuWpisu)
                sql.SubmitChanges();
        }

        public int Liczba
        {
            get { return sql.Wpis.Count(); }
        }

        public Wpis this[int id]
        {
            // First throws when no entry has this id.
            get { return sql.Wpis.First(wpis => wpis.Id == id); }
        }
    }
}
