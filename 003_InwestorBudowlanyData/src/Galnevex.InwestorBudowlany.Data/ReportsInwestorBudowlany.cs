/*
 * Defines the chart reports over expenses. Each AddReport call pairs a title with an SQLite query
 * that returns a label column and a numeric value, followed by the two axis captions. Most queries
 * are fixed strings with %BEGIN_DATE% and %END_DATE% placeholders for the chosen period. The stage
 * reports are built in the constructor by WydatkiWedlugEtapow, which reads the ETAP table and uses
 * the recursive DodajEtapy to add each stage's substages into its total, so they reflect the
 * stages present when the object is constructed.
 */
using Galnevex.Library.Data;
using System.Data;

namespace Galnevex.InwestorBudowlany.Data
{
    public class ReportsInwestorBudowlany : Reports
    {
        public ReportsInwestorBudowlany()
        {
            // strftime cuts DATA to a day, month or year key used for grouping, and TOTAL yields a
            // floating value (0.0 rather than NULL for no rows).
            AddReport("Wydatki wg dni", "SELECT strftime('%Y-%m-%d', DATA) AS DZIEN, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY DZIEN", "Data", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg miesięcy", "SELECT strftime('%Y-%m', DATA) AS MIESIAC, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY MIESIAC", "Miesiąc", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg lat", "SELECT strftime('%Y', DATA) AS ROK, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% GROUP BY ROK", "Rok", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg etapów", WydatkiWedlugEtapow(false, false), "Etap", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg głównych etapów", WydatkiWedlugEtapow(true, false), "Główny etap", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            // The LEFT OUTER JOIN keeps expenses with no matching supplier, which fall into a
            // group with a NULL label. Grouping by id keeps two suppliers with the same identifier
            // as separate rows.
            AddReport("Wydatki wg identyfikatorów dostawców i wykonawców", "SELECT DW.IDENTYFIKATOR AS DOSTAWCA_WYKONAWCA, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN DOSTAWCA_WYKONAWCA DW ON W.ID_DOSTAWCA_WYKONAWCA = DW.ID_DOSTAWCA_WYKONAWCA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY W.ID_DOSTAWCA_WYKONAWCA", "Identyfikator dostawcy lub wykonawcy", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg dostawców i wykonawców", "SELECT DW.NAZWA AS DOSTAWCA_WYKONAWCA, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN DOSTAWCA_WYKONAWCA DW ON W.ID_DOSTAWCA_WYKONAWCA = DW.ID_DOSTAWCA_WYKONAWCA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY W.ID_DOSTAWCA_WYKONAWCA", "Nazwa firmy lub imię i nazwisko", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg rodzaju opłat", "SELECT R.NAZWA AS RODZAJ, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN RODZAJ R ON W.ID_RODZAJ = R.ID_RODZAJ WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY R.ID_RODZAJ", "Rodzaj opłaty", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg form zapłaty", "SELECT P.NAZWA AS PLATNOSC, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN PLATNOSC P ON W.ID_PLATNOSC = P.ID_PLATNOSC WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY W.ID_PLATNOSC", "Forma zapłaty", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Wydatki wg statusów", "SELECT S.NAZWA AS STATUS, TOTAL(W.KWOTA) FROM WYDATEK W LEFT OUTER JOIN STATUS S ON W.ID_STATUS = S.ID_STATUS WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY S.ID_STATUS", "Status", "Wartość wydatków" + Biblioteka.JednostkaWaluta);
            AddReport("Procent wydatków wg etapów", WydatkiWedlugEtapow(false, true), "Etap", "Procent wydatków [%]");
            AddReport("Procent wydatków wg głównych etapów", WydatkiWedlugEtapow(true, true), "Główny etap", "Procent wydatków [%]");
            // Each group's total is divided by the total of all expenses in the same period.
            // Because TOTAL is floating, the division is not truncated: 250 of 1000 gives 25.0. If
            // the period total is zero, SQLite returns NULL for the division.
            AddReport("Procent wydatków wg ident. dost. i wykonawców", "SELECT DW.IDENTYFIKATOR AS DOSTAWCA_WYKONAWCA, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN DOSTAWCA_WYKONAWCA DW ON W.ID_DOSTAWCA_WYKONAWCA = DW.ID_DOSTAWCA_WYKONAWCA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY W.ID_DOSTAWCA_WYKONAWCA", "Identyfikator dostawcy lub wykonawcy", "Procent wydatków [%]");
            AddReport("Procent wydatków wg dostawców i wykonawców", "SELECT DW.NAZWA AS DOSTAWCA_WYKONAWCA, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN DOSTAWCA_WYKONAWCA DW ON W.ID_DOSTAWCA_WYKONAWCA = DW.ID_DOSTAWCA_WYKONAWCA WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY W.ID_DOSTAWCA_WYKONAWCA", "Nazwa firmy lub imię i nazwisko", "Procent wydatków [%]");
            AddReport("Procent wydatków wg rodzaju opłat", "SELECT R.NAZWA AS RODZAJ, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN RODZAJ R ON W.ID_RODZAJ = R.ID_RODZAJ WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY R.ID_RODZAJ", "Rodzaj opłaty", "Procent wydatków [%]");
            AddReport("Procent wydatków wg form zapłaty", "SELECT P.NAZWA AS PLATNOSC, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN PLATNOSC P ON W.ID_PLATNOSC = P.ID_PLATNOSC WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY W.ID_PLATNOSC", "Forma zapłaty", "Procent wydatków [%]");
            AddReport("Procent wydatków wg statusów", "SELECT S.NAZWA AS STATUS, TOTAL(W.KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK W LEFT OUTER JOIN STATUS S ON W.ID_STATUS = S.ID_STATUS WHERE W.DATA >= %BEGIN_DATE% AND W.DATA <= %END_DATE% GROUP BY S.ID_STATUS", "Status", "Procent wydatków [%]");
        }

        /// <summary>
        /// Appends the ids of every descendant of idEtap to warunek, depth first, by matching rows
        /// whose ID_ETAP_ID equals the given id. Example: stage 1 with children 2 and 3, where 3
        /// has child 4, turns "1" into "1, 2, 3, 4".
        /// </summary>
        private string DodajEtapy(DataTable etapy, long idEtap, string warunek)
        {
            foreach (DataRow row in etapy.Select(DataFunctions.WhereEquals("ID_ETAP_ID", idEtap)))
            {
                warunek += ", " + row["ID_ETAP"].ToString();
                // The recursive call continues from the string just extended, so grandchildren
                // follow their parent in the list.
                warunek = DodajEtapy(etapy, Utils.ToLong(row["ID_ETAP"]), warunek);
            }

            return warunek;
        }

        /// <summary>
        /// Builds one SELECT per qualifying stage, joined by UNION. tylkoGlowne limits the rows to
        /// stages whose parent id reads as 0, and pokazujProcent switches the value from a sum to a
        /// share of the period total.
        /// </summary>
        private string WydatkiWedlugEtapow(bool tylkoGlowne, bool pokazujProcent)
        {
            DataTable etapy;
            string sql;
            string warunek;
        
            sql = "";

            etapy = DataBase.Select("*", "ETAP");

            foreach (DataRow row in etapy.Rows)
            {
                // With tylkoGlowne false every stage qualifies, so a substage's expenses count
                // both in its own row and in each ancestor's row, and the percentages can add up
                // to more than 100.
                if (((Utils.ToLong(row["ID_ETAP_ID"]) == 0) && tylkoGlowne) || (!tylkoGlowne))
                {
                    warunek = row["ID_ETAP"].ToString();
                    // The IN list holds the stage and all of its descendants, so each row totals
                    // the whole subtree.
                    warunek = DodajEtapy(etapy, Utils.ToLong(row["ID_ETAP"]), warunek);

                    if (sql.Length > 0)
                    {
                        // UNION drops rows that are identical in both name and total, such as two
                        // stages with the same name and the same sum.
                        sql += "\r\nUNION\r\n";
                    }

                    if (pokazujProcent)
                    {
                        // Single quotes in the stage name are doubled so the name stays one SQL
                        // string literal. Without GROUP BY each SELECT returns exactly one row, so
                        // a stage with no expenses still appears with 0.
                        sql += "SELECT '" + row["NAZWA"].ToString().Replace("'", "''") + "' AS ETAP, TOTAL(KWOTA) * 100 / (SELECT TOTAL(A.KWOTA) FROM WYDATEK A WHERE A.DATA >= %BEGIN_DATE% AND A.DATA <= %END_DATE%) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% AND ID_ETAP IN (" + warunek + ")";
                    }
                    else
                    {
                        sql += "SELECT '" + row["NAZWA"].ToString().Replace("'", "''") + "' AS ETAP, TOTAL(KWOTA) FROM WYDATEK WHERE DATA >= %BEGIN_DATE% AND DATA <= %END_DATE% AND ID_ETAP IN (" + warunek + ")";
                    }
                }
            }

            // When no stage qualifies, this fallback returns no rows but keeps the two-column
            // shape of the report query.
            return sql.Length > 0 ? sql : "SELECT '' AS ETAP, TOTAL(KWOTA) FROM WYDATEK WHERE 1 = 0 GROUP BY ID_ETAP";
        }
    }
}
