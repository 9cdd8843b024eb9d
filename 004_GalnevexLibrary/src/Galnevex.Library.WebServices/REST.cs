using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using Galnevex.Library.Data;

namespace Galnevex.Library.WebServices
{
    /// <summary>
    /// Klient usług sieciowych: kursy walut NBP, kody pocztowe, banki po numerze konta, dane firm po NIP.
    /// Adres usług pochodzi z ustawienia WebServices.Url (Internet.Address).
    /// </summary>
    public class REST
    {
        /// <summary>
        /// Funkcja pobierająca tabelę C kursów kupna i sprzedaży walut NBP z podanego dnia
        /// </summary>
        /// <param name="date">Dzień notowania</param>
        /// <returns>Tabela kursów lub null, gdy tego dnia nie ma notowań</returns>
        public ExchangeRatesTableC NBPC(DateTime date)
        {
            JSONParser jsonParser = Get("nbp/c/" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            if (jsonParser == null)
            {
                return null;
            }

            ExchangeRatesTableC exchangeRatesTableC = new ExchangeRatesTableC { no = jsonParser["no"] };
            while (jsonParser.GetNextPart("rates"))
            {
                exchangeRatesTableC.rates.Add(new RateC
                {
                    Currency = jsonParser["currency"],
                    Code = jsonParser["code"],
                    Bid = decimal.Parse(jsonParser["bid"], CultureInfo.InvariantCulture),
                    Ask = decimal.Parse(jsonParser["ask"], CultureInfo.InvariantCulture)
                });
            }

            return exchangeRatesTableC;
        }

        /// <summary>
        /// Funkcja wyszukująca miejscowość po kodzie pocztowym
        /// </summary>
        /// <param name="code">Kod pocztowy</param>
        /// <returns>Kod pocztowy z miejscowością lub null, gdy kod jest nieznany</returns>
        public PostCode PostCode(string code)
        {
            JSONParser jsonParser = Get("postcode/" + Uri.EscapeDataString(code));
            if (jsonParser == null)
            {
                return null;
            }

            return new PostCode { City = jsonParser["city"] };
        }

        /// <summary>
        /// Funkcja wyszukująca bank po numerze rachunku
        /// </summary>
        /// <param name="account">Numer rachunku bankowego</param>
        /// <returns>Rachunek z nazwą banku lub null, gdy numer jest nieznany</returns>
        public IBAN IBAN(string account)
        {
            JSONParser jsonParser = Get("iban/" + Uri.EscapeDataString(account));
            if (jsonParser == null)
            {
                return null;
            }

            return new IBAN { Bank = jsonParser["bank"] };
        }

        /// <summary>
        /// Funkcja wyszukująca dane firmy po numerze NIP
        /// </summary>
        /// <param name="nip">Numer NIP</param>
        /// <returns>Dane firmy lub null, gdy NIP jest nieznany</returns>
        public Company Company(string nip)
        {
            JSONParser jsonParser = Get("company/" + Uri.EscapeDataString(nip));
            if (jsonParser == null)
            {
                return null;
            }

            return new Company
            {
                Nazwa = jsonParser["nazwa"],
                Adres = jsonParser["adres"],
                KodPocztowy = jsonParser["kodPocztowy"],
                Poczta = jsonParser["poczta"],
                Telefon1 = jsonParser["telefon1"],
                Email = jsonParser["email"],
                www = jsonParser["www"]
            };
        }

        /// <summary>
        /// Funkcja pobierająca listę kopii danych w archiwum internetowym
        /// </summary>
        /// <param name="key">Kod licencji</param>
        /// <returns>Nazwy plików kopii, pusta lista, gdy archiwum jest puste lub nieznane</returns>
        public Collection<string> Backups(string key)
        {
            Collection<string> fileNames = new Collection<string>();
            JSONParser jsonParser = Get("earchive/" + Uri.EscapeDataString(key));
            while (jsonParser != null && jsonParser.GetNextPart("files"))
            {
                fileNames.Add(jsonParser["filename"]);
            }

            return fileNames;
        }

        /// <summary>
        /// Funkcja odczytująca odpowiedź JSON usługi
        /// </summary>
        /// <param name="path">Ścieżka względem adresu usługi</param>
        /// <returns>Odpowiedź lub null, gdy usługa nie zna klucza (404) lub jest nieosiągalna</returns>
        private JSONParser Get(string path)
        {
            try
            {
                return new JSONParser(Utils.StreamToString(Internet.Get(Internet.Address + path)));
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
