/*
 * Registers a fixed list of reports in the constructor, each a title, a SQLite query and two label
 * texts, summing KWOTA from WYDATEK, STALE or DOCHOD by day, month, year, joined lookup table or
 * OPIS. Every query bounds DATA by the %BEGIN_DATE% and %END_DATE% tokens, which this class leaves
 * unsubstituted in the text. Only one report is built from data: WydatkiWedlugKategorii reads
 * KATEGORIA once and uses the recursive DodajPodkategorie to turn each category's subtree into an
 * IN list. It then joins one SELECT per category with UNION.
 */
using System.Data;
using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    /// <summary>
    /// Raporty.
    /// </summary>
    public class ReportsBudzetDomowy : Reports
    {
        /// <summary>
        /// Konstruktor inicjujący klasę.
        /// </summary>
        public ReportsBudzetDomowy()
            : base()
        {
            // Both range bounds are inclusive. strftime cuts DATA down to its day text, so all
            // entries of one day fall into one group. Monetary value labels get
            // Biblioteka.JednostkaWaluta appended, while the percentage reports further down keep
            // a plain "Udział [%]" label.
            AddReport("Wydatki według dni", "SELECT strftime('%Y-%m-%d', DATA) AS DZIEN, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY DZIEN", "Data", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki według miesięcy", "SELECT strftime('%Y-%m', DATA) AS MIESIAC, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY MIESIAC", "Miesiąc", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki według lat", "SELECT strftime('%Y', DATA) AS ROK, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY ROK", "Rok", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            // The LEFT OUTER JOIN keeps expenses whose ID_KATEGORIA matches no category; they are
            // summed into one group whose KATEGORIA label is NULL. Each expense counts only under
            // its own category, not under parent categories.
            AddReport("Wydatki według kategorii", "SELECT K.IDENTYFIKATOR AS KATEGORIA, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN KATEGORIA K ON K.ID_KATEGORIA = W.ID_KATEGORIA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY K.ID_KATEGORIA", "Kategoria", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            // The SQL for this report is generated once, while the constructor runs, from the
            // KATEGORIA rows present at that moment. Categories added later are not included until
            // a new instance is created.
            AddReport("Wydatki według kategorii z uwzgl. podkategorii", this.WydatkiWedlugKategorii(), "Kategoria", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki według portfeli", "SELECT P.IDENTYFIKATOR AS PORTFEL, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN PORTFEL P ON P.ID_PORTFEL = W.ID_PORTFEL WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY P.ID_PORTFEL", "Portfel", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki według miejsc", "SELECT M.IDENTYFIKATOR AS MIEJSCE, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN MIEJSCE M ON M.ID_MIEJSCE = W.ID_MIEJSCE WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY M.ID_MIEJSCE", "Miejsce", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki według opisu", "SELECT OPIS, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY OPIS", "Opis", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            // Each group's sum is divided by the total of all expenses in the same range. SQLite's
            // TOTAL returns a floating-point value, so the division is not integer division. For
            // example, category sums of 30 and 70 out of 100 give 30 and 70.
            AddReport("Procentowy udz. wydatków wg kategorii", "SELECT K.IDENTYFIKATOR AS KATEGORIA, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN KATEGORIA K ON K.ID_KATEGORIA = W.ID_KATEGORIA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY K.ID_KATEGORIA", "Kategoria", "Udział [%]");
            AddReport("Procentowy udz. wydatków wg portfeli", "SELECT P.IDENTYFIKATOR AS PORTFEL, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN PORTFEL P ON P.ID_PORTFEL = W.ID_PORTFEL WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY P.ID_PORTFEL", "Portfel", "Udział [%]");
            AddReport("Procentowy udz. wydatków wg miejsc", "SELECT M.IDENTYFIKATOR AS MIEJSCE, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN MIEJSCE M ON M.ID_MIEJSCE = W.ID_MIEJSCE WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY M.ID_MIEJSCE", "Miejsce", "Udział [%]");
            // The same day, month, year, lookup and OPIS breakdowns follow for the STALE table. In
            // these, the alias W refers to STALE rows.
            AddReport("Nadch. wyd. stałe wg dni", "SELECT strftime('%Y-%m-%d', DATA) AS DZIEN, TOTAL(KWOTA) FROM STALE WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY DZIEN", "Data", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Nadch. wyd. stałe wg miesięcy", "SELECT strftime('%Y-%m', DATA) AS MIESIAC, TOTAL(KWOTA) FROM STALE WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY MIESIAC", "Data", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Nadch. wyd. stałe wg lat", "SELECT strftime('%Y', DATA) AS ROK, TOTAL(KWOTA) FROM STALE WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY ROK", "Data", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Nadch. wyd. stałe wg kategorii", "SELECT K.IDENTYFIKATOR AS KATEGORIA, TOTAL(W.KWOTA) FROM STALE W LEFT OUTER JOIN KATEGORIA K ON K.ID_KATEGORIA = W.ID_KATEGORIA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY K.ID_KATEGORIA", "Kategoria", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Nadch. wyd. stałe wg portfeli", "SELECT P.IDENTYFIKATOR AS PORTFEL, TOTAL(W.KWOTA) FROM STALE W LEFT OUTER JOIN PORTFEL P ON P.ID_PORTFEL = W.ID_PORTFEL WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY P.ID_PORTFEL", "Portfel", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Nadch. wyd. stałe wg miejsc", "SELECT M.IDENTYFIKATOR AS MIEJSCE, TOTAL(W.KWOTA) FROM STALE W LEFT OUTER JOIN MIEJSCE M ON M.ID_MIEJSCE = W.ID_MIEJSCE WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY M.ID_MIEJSCE", "Miejsce", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Nadch. wyd. stałe wg opisu", "SELECT OPIS, TOTAL(KWOTA) FROM STALE WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY OPIS", "Opis", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            // A month appears only if DOCHOD has a row in it inside the range; months with
            // expenses but no income are absent. The two subqueries match only on the month text
            // and ignore the range, so they sum the whole calendar month. Example: incomes 3000
            // and 500 with expenses 2800 in one month give 700.
            AddReport("Oszczędności według miesięcy", "SELECT strftime('%Y-%m', D.DATA) AS MIESIAC, ((SELECT TOTAL(A.KWOTA) FROM DOCHOD A WHERE strftime('%Y-%m', D.DATA) = strftime('%Y-%m', A.DATA)) - (SELECT TOTAL(B.KWOTA) FROM WYDATEK B WHERE strftime('%Y-%m', D.DATA) = strftime('%Y-%m', B.DATA))) AS KWOTA FROM DOCHOD D WHERE D.DATA >= %BEGIN_DATE% AND D.DATA <= %END_DATE% GROUP BY MIESIAC", "Miesiąc", "Zaoszędzona kwota" + Biblioteka.JednostkaWaluta);
            AddReport("Oszczędności według lat", "SELECT strftime('%Y', D.DATA) AS ROK, ((SELECT TOTAL(A.KWOTA) FROM DOCHOD A WHERE strftime('%Y', D.DATA) = strftime('%Y', A.DATA)) - (SELECT TOTAL(B.KWOTA) FROM WYDATEK B WHERE strftime('%Y', D.DATA) = strftime('%Y', B.DATA))) AS KWOTA FROM DOCHOD D WHERE D.DATA >= %BEGIN_DATE% AND D.DATA <= %END_DATE% GROUP BY ROK", "Rok", "Zaoszędzona kwota" + Biblioteka.JednostkaWaluta);
            AddReport("Dochody według dni", "SELECT strftime('%Y-%m-%d', DATA) AS DZIEN, TOTAL(KWOTA) FROM DOCHOD WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY DZIEN", "Data", "Wartość dochodów" + Biblioteka.JednostkaWaluta);
            AddReport("Dochody według miesięcy", "SELECT strftime('%Y-%m', DATA) AS MIESIAC, TOTAL(KWOTA) FROM DOCHOD WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY MIESIAC", "Miesiąc", "Wartość dochodów" + Biblioteka.JednostkaWaluta);
            AddReport("Dochody według lat", "SELECT strftime('%Y', DATA) AS ROK, TOTAL(KWOTA) FROM DOCHOD WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY ROK", "Rok", "Wartość dochodów" + Biblioteka.JednostkaWaluta);
            // The income reports group by the foreign key on the DOCHOD row, not by the joined
            // key. Income rows whose key matches no wallet therefore stay in separate groups, all
            // labelled NULL.
            AddReport("Dochody według portfeli", "SELECT P.IDENTYFIKATOR AS PORTFEL, TOTAL(D.KWOTA) FROM DOCHOD D LEFT OUTER JOIN PORTFEL P ON P.ID_PORTFEL = D.ID_PORTFEL WHERE D.DATA >= %BEGIN_DATE% AND D.DATA <= %END_DATE% GROUP BY D.ID_PORTFEL", "Portfel", "Wartość dochodów" + Biblioteka.JednostkaWaluta);
            AddReport("Dochody według źródeł", "SELECT Z.IDENTYFIKATOR AS ZRODLO, TOTAL(D.KWOTA) FROM DOCHOD D LEFT OUTER JOIN ZRODLO Z ON Z.ID_ZRODLO = D.ID_ZRODLO WHERE D.DATA >= %BEGIN_DATE% AND D.DATA <= %END_DATE% GROUP BY D.ID_ZRODLO", "Źródło dochodu", "Wartość dochodów" + Biblioteka.JednostkaWaluta);
            AddReport("Dochody według opisu", "SELECT OPIS, TOTAL(KWOTA) FROM DOCHOD WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY OPIS", "Opis", "Wartość dochodów" + Biblioteka.JednostkaWaluta);
            AddReport("Procentowy udz. dochodów wg portfeli", "SELECT P.IDENTYFIKATOR AS PORTFEL, TOTAL(D.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM DOCHOD A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM DOCHOD D LEFT OUTER JOIN PORTFEL P ON P.ID_PORTFEL = D.ID_PORTFEL WHERE D.DATA >= %BEGIN_DATE% AND D.DATA <= %END_DATE% GROUP BY D.ID_PORTFEL", "Portfel", "Udział [%]");
            AddReport("Procentowy udz. dochodów wg źródeł", "SELECT Z.IDENTYFIKATOR AS ZRODLO, TOTAL(D.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM DOCHOD A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM DOCHOD D LEFT OUTER JOIN ZRODLO Z ON Z.ID_ZRODLO = D.ID_ZRODLO WHERE D.DATA >= %BEGIN_DATE% AND D.DATA <= %END_DATE% GROUP BY D.ID_ZRODLO", "Źródło dochodu", "Udział [%]");
        }

        /// <summary>
        /// Dodaje podkategorię do obecnej kategorii.
        /// </summary>
        private string DodajPodkategorie(DataTable kategorie, long idKategoria, string warunek)
        {
            // Expects the ID_KATEGORIA_ID links to form a tree, since each matched row triggers a
            // call one level deeper. The rows are taken from the in-memory table, so no query is
            // issued per level.
            foreach (DataRow kategoria in kategorie.Select(DataFunctions.WhereEquals("ID_KATEGORIA_ID", idKategoria)))
            {
                // The caller seeds warunek with the root id, so every appended id needs the
                // leading comma to keep the IN list well formed.
                warunek = warunek + ", " + kategoria["ID_KATEGORIA"].ToString();
                // Recursion is depth-first: a child's own subtree is appended before its next
                // sibling. For example, if rows 2 and 3 match 1 and row 4 matches 3, a seed of "1"
                // becomes "1, 2, 3, 4".
                warunek = this.DodajPodkategorie(kategorie, Utils.ToLong(kategoria["ID_KATEGORIA"]), warunek);
            }
            return warunek;
        }

        /// <summary>
        /// Zwraca SQL wydatków
        /// </summary>
        private string WydatkiWedlugKategorii()
        {
            // Stays empty when KATEGORIA has no rows, which selects the fallback query on return.
            string sql = "";
            // Loads the category ids, parent links and names into a DataTable once. Both this loop
            // and DodajPodkategorie read from that table.
            DataTable kategorie = DataBase.Select("ID_KATEGORIA, ID_KATEGORIA_ID, IDENTYFIKATOR", "KATEGORIA", "", "", "", 0);
            foreach (DataRow dr in kategorie.Rows)
            {
                // Each category's list starts with its own id and then gains all descendants. An
                // expense is therefore summed under its category and again under every ancestor.
                string podkategorie = this.DodajPodkategorie(kategorie, Utils.ToLong(dr["ID_KATEGORIA"]), dr["ID_KATEGORIA"].ToString());
                // The UNION keyword is placed only between SELECTs, never before the first one.
                if (sql.Length > 0)
                {
                    sql += "\r\nUNION\r\n";
                }
                // Doubling single quotes keeps a category name valid inside the SQL string
                // literal. With no GROUP BY, TOTAL yields one row even when nothing matches, so a
                // category without expenses shows 0.0. UNION drops duplicate rows, so two
                // categories with the same name and the same sum collapse into one row.
                sql += "SELECT '" + dr["IDENTYFIKATOR"].ToString().Replace("'", "''") + "' AS KATEGORIA, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% AND ID_KATEGORIA IN (" + podkategorie + ")";
            }
            // The fallback keeps the two-column shape but returns no rows. WHERE 1 = 0 filters out
            // everything, and the GROUP BY stops the aggregate from producing its single
            // empty-input row.
            return sql.Length > 0 ? sql : "SELECT '' AS KATEGORIA, TOTAL(KWOTA) FROM WYDATEK WHERE 1 = 0 GROUP BY ID_KATEGORIA";
        }
    }
}
