/*
 * Loan calculator form with no table behind it. It takes the amount, annual rate, term, term unit
 * and instalment type, and shows the first instalment, last instalment and total as labels. Every
 * field change recomputes the schedule month by month and writes the results back into fields.
 */
using System;
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class KalkulatorKredytowy : Editor
  {
    public KalkulatorKredytowy()
    {
      Title = "Kalkulator kredytowy";
      ImageFileName = "kredyt.png";

      AddSection("Informacje o kredycie");
      AddDataField("Kwota kredytu" + Biblioteka.JednostkaWaluta, "KAPITAL", EditorFieldType.Currency);
      AddDataField("Oprocentowanie [%]", "OPROCENTOWANIE", EditorFieldType.Currency);
      AddDataField("Okres kredytowania", "OKRES", EditorFieldType.Integer);
      AddDataField("", "RODZAJ_OKRESU", new KalkulatorKredytowyRodzajOkresu(), false, KalkulatorKredytowyRodzajOkresu.Lata);
      AddDataField("Rodzaj rat", "RODZAJ_RAT", new KalkulatorKredytowyRodzajRat(), false, KalkulatorKredytowyRodzajRat.Rowne);

      AddSeparator("Wynik");
      AddDataField("Rata w pierwszym miesiącu kredytowania" + Biblioteka.JednostkaWaluta, "RATA_POCZATKOWA", EditorFieldType.Label);
      AddDataField("Rata w ostatnim miesiącu kredytowania" + Biblioteka.JednostkaWaluta, "RATA_KONCOWA", EditorFieldType.Label);
      AddDataField("Suma rat przez cały okres kredytowania" + Biblioteka.JednostkaWaluta, "SUMA_RAT", EditorFieldType.Label);
    }

    protected override void ValueChanged(EditorField editorField)
    {
      base.ValueChanged(editorField);

      // A zero term stops here, leaving the earlier results on screen and avoiding a division by a
      // zero instalment count.
      if (this["OKRES"].AsInt == 0)
        return;

      int iloscrat;

      if (this["RODZAJ_OKRESU"].AsInt == KalkulatorKredytowyRodzajOkresu.Miesiace)
        iloscrat = this["OKRES"].AsInt;
      else
        iloscrat = this["OKRES"].AsInt * 12;


      // Turns the annual percent into a monthly fraction: 6 gives 6 / 12 / 100 = 0.005.
      decimal miesprocent = (this["OPROCENTOWANIE"].AsDecimal / 12) / 100;
      decimal kapital = this["KAPITAL"].AsDecimal;

      decimal odsetkiogolem = 0;
      decimal sumarat = 0;

      if (this["RODZAJ_RAT"].AsInt == KalkulatorKredytowyRodzajRat.Malejace)
      {
        // Decreasing instalments repay the same capital, amount / count, each month, plus interest
        // on the remaining balance. For example, 12000 over 12 months at 0.01 a month starts at
        // 1000 + 120 = 1120 and ends at 1000 + 10 = 1010.
        decimal kapmies = kapital / iloscrat;

        for (int i = 1; i <= iloscrat; i++)
        {
          decimal odsmies = kapital * miesprocent;
          decimal rata = kapmies + odsmies;

          kapital = kapital - kapmies;
          odsetkiogolem += odsmies;
          sumarat += rata;

          if (i == 1)
          {
            this["RATA_POCZATKOWA_KAPITAL"].Value = kapmies;
            this["RATA_POCZATKOWA_ODSETKI"].Value = odsmies;
            this["RATA_POCZATKOWA"].Value = rata;
          }
          if (i == iloscrat)
          {
            this["RATA_KONCOWA_KAPITAL"].Value = kapmies;
            this["RATA_KONCOWA_ODSETKI"].Value = odsmies;
            this["RATA_KONCOWA"].Value = rata;
          }
        }
      }
      else if (this["RODZAJ_RAT"].AsInt == KalkulatorKredytowyRodzajRat.Rowne)
      {
        decimal rata;

        try
        {
          // Equal instalments use the annuity formula P·r·(1+r)^n / ((1+r)^n − 1), computed in
          // double. At a zero rate it falls back to a plain split. For example, 12000 with r =
          // 0.01 and n = 12 gives about 1066.19.
          rata = miesprocent == 0 ? kapital / iloscrat : (decimal)((double)kapital * ((double)miesprocent * Math.Pow(1d + (double)miesprocent, iloscrat) / (Math.Pow(1d + (double)miesprocent, iloscrat) - 1)));
        }
        catch (Exception)
        {
          // Any exception from the calculation, such as a result too large for decimal, sets the
          // instalment to 0 and the loop still runs.
          rata = 0;
        }

        for (int i = 1; i <= iloscrat; i++)
        {
          decimal odsmies = kapital * miesprocent;
          // Each equal instalment splits into interest on the current balance plus the remainder
          // as capital, so early months are mostly interest.
          decimal kapmies = rata - odsmies;

          odsetkiogolem += odsmies;
          kapital = kapital-kapmies;

          sumarat += rata;

          if (i == 1)
          {
            this["RATA_POCZATKOWA_KAPITAL"].Value = kapmies;
            this["RATA_POCZATKOWA_ODSETKI"].Value = odsmies;
            this["RATA_POCZATKOWA"].Value = rata;
          }
          if (i == iloscrat)
          {
            this["RATA_KONCOWA_KAPITAL"].Value = kapmies;
            this["RATA_KONCOWA_ODSETKI"].Value = odsmies;
            this["RATA_KONCOWA"].Value = rata;
          }
        }
      }

      this["SUMA_ODSETEK"].Value = odsetkiogolem;
      this["SUMA_RAT"].Value = sumarat; 
    }

  } // class KalkulatorKredytowy

} // namespace Galnevex.InwestorBudowlany.Data
