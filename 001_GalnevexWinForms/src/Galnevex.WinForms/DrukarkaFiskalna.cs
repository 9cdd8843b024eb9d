/*
 * Sends fiscal receipts to a serial-port receipt printer through one abstract receipt API with two
 * wire protocols underneath. Otworz opens the shared port and reads the code page; each subclass
 * then builds a text command in its own framing, adds its own checksum, encodes the frame with
 * StronaKodowa and writes the bytes with Port. Stop depends on state left by earlier calls: Posnet
 * needs the number stored by Start, and Thermal needs the payment name stored by FormaPlatnosci. A
 * receipt therefore runs Start, one Linia per item, FormaPlatnosci and then Stop or Anuluj,
 * between Otworz and Zamknij.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Holds the port and the encoding choice shared by both protocols; the abstract methods are
    /// the receipt steps each printer type must implement.
    /// </summary>
    public abstract class DrukarkaFiskalna
    {
        /// <summary>
        /// Created in Otworz and disposed and nulled in Zamknij; Port writes through it, so it must
        /// be open before any command is sent.
        /// </summary>
        private SerialPort serialPort;
        /// <summary>
        /// Configuration value chosen at each Otworz; StronaKodowa maps 1–3 to an encoding and
        /// treats any other value as plain ASCII.
        /// </summary>
        private int codePage;

        // Inicjowanie paragonu
        public abstract bool Start(string numer, string NIP, int ilosc);

        // Linia paragonu
        public abstract bool Linia(int lp, string nazwa, float ilosc, string jm, string PTU, decimal cena, decimal wartosc, decimal rabat, int precyzja);

        // Płatność paragonu
        public abstract bool FormaPlatnosci(string nazwa, decimal kwota);

        // Zakończenie paragonu
        public abstract bool Stop(decimal wplata, decimal total);

        // Zwrot gotówki
        public abstract bool Zwrot(decimal kwota);

        // Otwarcie szuflady
        public abstract bool OtwarcieSzuflady();

        // Anulowanie transakcji
        public abstract bool Anuluj();

        /// <summary>
        /// Uses a fixed line setup of 9600 baud, 8 data bits, no parity, one stop bit, no handshake
        /// and RTS raised. Any exception, such as a missing or busy port, is turned into a false
        /// result, so callers must check the return value before sending commands.
        /// </summary>
        public bool Otworz()
        {
            // Read before the try block, so the code page is updated even when opening the port
            // fails.
            codePage = Settings.ReadInt("DrukarkaFiskalna", "StronaKodowa");

            try {
                serialPort = new SerialPort(Settings.ReadString("DrukarkaFiskalna", "Port"));
                serialPort.BaudRate = 9600;
                serialPort.Parity = Parity.None;
                serialPort.StopBits = StopBits.One;
                serialPort.DataBits = 8;
                serialPort.Handshake = Handshake.None;
                serialPort.RtsEnable = true;

                serialPort.Open();

                // Subscribe to the DataReceived event
                serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceived);

                return true;
            } catch (Exception)
            {
                return false;
            }
        }

        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the whole array synchronously; if Otworz has not succeeded, serialPort is null
        /// and this throws NullReferenceException.
        /// </summary>
        public string Port(byte[] dane)
        {
            // Send data over the serial port
            serialPort.Write(dane, 0, dane.Length);

            return "";
        }

        /// <summary>
        /// Leaves serialPort null, so a later Port or a second Zamknij throws until Otworz succeeds
        /// again.
        /// </summary>
        public void Zamknij()
        {
            // Close the serial port
            serialPort.Close();
            serialPort.Dispose();
            serialPort = null;
        }

        /// <summary>
        /// Produces exactly one byte per input char: mapped Polish letters take their table byte,
        /// chars below 128 pass unchanged, and everything else becomes '?'. For example, "Zł €"
        /// gives 'Z', the table byte for 'ł', a space and '?'. Output length always equals input
        /// length.
        /// </summary>
        private byte[] KonwertujNaMazovia(string input)
        {
            var mazoviaMap = new Dictionary<char, byte>
            {
                {'ą', 0x86}, {'ć', 0x8D}, {'ę', 0x91}, {'ł', 0x92}, {'ń', 0xA4},
                {'ó', 0xA2}, {'ś', 0x9E}, {'ź', 0xA6}, {'ż', 0xA7},
                {'Ą', 0x8F}, {'Ć', 0x95}, {'Ę', 0x90}, {'Ł', 0x9C}, {'Ń', 0xA5},
                {'Ó', 0xA3}, {'Ś', 0x98}, {'Ź', 0xA0}, {'Ż', 0xA1}
            };

            var result = new List<byte>();

            foreach (char c in input)
            {
                if (mazoviaMap.ContainsKey(c))
                {
                    result.Add(mazoviaMap[c]);
                }
                else if ((int)c < 128)
                {
                    result.Add((byte)c);
                }
                else
                {
                    result.Add((byte)'?');
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Encoding depends on both the printer type and codePage: Posnet supports Windows-1250,
        /// ISO-8859-2 or the Mazovia table, while any other printer uses the Mazovia table for
        /// every value from 1 to 3.
        /// </summary>
        protected byte[] StronaKodowa(string tekst)
        {
            if (this is Posnet)
            {
                switch (codePage)
                {
                    case 1:
                        var win1250 = Encoding.GetEncoding(1250);
                        return win1250.GetBytes(tekst);

                    case 2:
                        var iso8859_2 = Encoding.GetEncoding(28592); // ISO-8859-2 (Latin-2)
                        return iso8859_2.GetBytes(tekst);

                    case 3:
                        return KonwertujNaMazovia(tekst);
                }
            }
            else
            {
                switch (codePage)
                {
                    case 1:
                        return KonwertujNaMazovia(tekst);

                    case 2:
                        return KonwertujNaMazovia(tekst);

                    case 3:
                        return KonwertujNaMazovia(tekst);
                }
            }

            // Fallback for any other codePage value: Utils.RemovePolishCharacters runs first and
            // the result is then encoded as ASCII.
            return System.Text.Encoding.ASCII.GetBytes(Utils.RemovePolishCharacters(tekst));
        }

        /// <summary>
        /// Flattens text into a single line so that it cannot break a frame, and optionally cuts it
        /// to dlugosc chars; dlugosc 0 or less means no limit. For example, ("Kawa\r\nmała", 6)
        /// becomes "Kawa m".
        /// </summary>
        public string Konwersja(string napis, int dlugosc = 0)
        {
            // Usuwanie znaków CR LF
            napis = napis.Replace("\r\n", " ");
            // CRLF is replaced before single CR and LF so that a pair becomes one space, not two.
            // Tabs must go because Posnet ends every parameter with a tab, and CR because Thermal
            // ends every text field with one.
            napis = napis.Replace("\t", " ");
            napis = napis.Replace("\r", " ");
            napis = napis.Replace("\n", " ");
            napis = napis.Replace("—", "-");

            // Text is only ever shortened; a string already within the limit is returned
            // unchanged.
            if (dlugosc > 0)
            {
                // Przycinanie do wybranej długości.
                if (dlugosc < napis.Length)
                {
                    napis = napis.Substring(0, dlugosc);
                }
            }

            return napis;
        }
    }

    /// <summary>
    /// Protocol that frames each command as STX, name, tab, parameters, '#', a four-hex-digit CRC
    /// and ETX.
    /// </summary>
    public class Posnet : DrukarkaFiskalna
    {
        /// <summary>
        /// Receipt number kept from Start; Stop prints it in a footer line. If Start was never
        /// called it is null, and it concatenates as empty text.
        /// </summary>
        private string numer;

        /// <summary>
        /// High-byte lookup for CRC16CCITT; it has 256 entries, so any byte-sized index is in
        /// range.
        /// </summary>
        private byte[] crc16htab = new byte[] {
            0x00,0x10,0x20,0x30,0x40,0x50,0x60,0x70,0x81,0x91,0xA1,0xB1,0xC1,0xD1,0xE1,0xF1,
			0x12,0x02,0x32,0x22,0x52,0x42,0x72,0x62,0x93,0x83,0xB3,0xA3,0xD3,0xC3,0xF3,0xE3,
			0x24,0x34,0x04,0x14,0x64,0x74,0x44,0x54,0xA5,0xB5,0x85,0x95,0xE5,0xF5,0xC5,0xD5,
			0x36,0x26,0x16,0x06,0x76,0x66,0x56,0x46,0xB7,0xA7,0x97,0x87,0xF7,0xE7,0xD7,0xC7,
			0x48,0x58,0x68,0x78,0x08,0x18,0x28,0x38,0xC9,0xD9,0xE9,0xF9,0x89,0x99,0xA9,0xB9,
			0x5A,0x4A,0x7A,0x6A,0x1A,0x0A,0x3A,0x2A,0xDB,0xCB,0xFB,0xEB,0x9B,0x8B,0xBB,0xAB,
			0x6C,0x7C,0x4C,0x5C,0x2C,0x3C,0x0C,0x1C,0xED,0xFD,0xCD,0xDD,0xAD,0xBD,0x8D,0x9D,
			0x7E,0x6E,0x5E,0x4E,0x3E,0x2E,0x1E,0x0E,0xFF,0xEF,0xDF,0xCF,0xBF,0xAF,0x9F,0x8F,
			0x91,0x81,0xB1,0xA1,0xD1,0xC1,0xF1,0xE1,0x10,0x00,0x30,0x20,0x50,0x40,0x70,0x60,
			0x83,0x93,0xA3,0xB3,0xC3,0xD3,0xE3,0xF3,0x02,0x12,0x22,0x32,0x42,0x52,0x62,0x72,
			0xB5,0xA5,0x95,0x85,0xF5,0xE5,0xD5,0xC5,0x34,0x24,0x14,0x04,0x74,0x64,0x54,0x44,
			0xA7,0xB7,0x87,0x97,0xE7,0xF7,0xC7,0xD7,0x26,0x36,0x06,0x16,0x66,0x76,0x46,0x56,
			0xD9,0xC9,0xF9,0xE9,0x99,0x89,0xB9,0xA9,0x58,0x48,0x78,0x68,0x18,0x08,0x38,0x28,
			0xCB,0xDB,0xEB,0xFB,0x8B,0x9B,0xAB,0xBB,0x4A,0x5A,0x6A,0x7A,0x0A,0x1A,0x2A,0x3A,
			0xFD,0xED,0xDD,0xCD,0xBD,0xAD,0x9D,0x8D,0x7C,0x6C,0x5C,0x4C,0x3C,0x2C,0x1C,0x0C,
			0xEF,0xFF,0xCF,0xDF,0xAF,0xBF,0x8F,0x9F,0x6E,0x7E,0x4E,0x5E,0x2E,0x3E,0x0E,0x1E };

        /// <summary>
        /// Low-byte companion to crc16htab, indexed by the same value in each step.
        /// </summary>
        private byte[] crc16ltab = new byte[] {
	        0x00,0x21,0x42,0x63,0x84,0xA5,0xC6,0xE7,0x08,0x29,0x4A,0x6B,0x8C,0xAD,0xCE,0xEF,
			0x31,0x10,0x73,0x52,0xB5,0x94,0xF7,0xD6,0x39,0x18,0x7B,0x5A,0xBD,0x9C,0xFF,0xDE,
			0x62,0x43,0x20,0x01,0xE6,0xC7,0xA4,0x85,0x6A,0x4B,0x28,0x09,0xEE,0xCF,0xAC,0x8D,
			0x53,0x72,0x11,0x30,0xD7,0xF6,0x95,0xB4,0x5B,0x7A,0x19,0x38,0xDF,0xFE,0x9D,0xBC,
			0xC4,0xE5,0x86,0xA7,0x40,0x61,0x02,0x23,0xCC,0xED,0x8E,0xAF,0x48,0x69,0x0A,0x2B,
			0xF5,0xD4,0xB7,0x96,0x71,0x50,0x33,0x12,0xFD,0xDC,0xBF,0x9E,0x79,0x58,0x3B,0x1A,
			0xA6,0x87,0xE4,0xC5,0x22,0x03,0x60,0x41,0xAE,0x8F,0xEC,0xCD,0x2A,0x0B,0x68,0x49,
			0x97,0xB6,0xD5,0xF4,0x13,0x32,0x51,0x70,0x9F,0xBE,0xDD,0xFC,0x1B,0x3A,0x59,0x78,
			0x88,0xA9,0xCA,0xEB,0x0C,0x2D,0x4E,0x6F,0x80,0xA1,0xC2,0xE3,0x04,0x25,0x46,0x67,
			0xB9,0x98,0xFB,0xDA,0x3D,0x1C,0x7F,0x5E,0xB1,0x90,0xF3,0xD2,0x35,0x14,0x77,0x56,
			0xEA,0xCB,0xA8,0x89,0x6E,0x4F,0x2C,0x0D,0xE2,0xC3,0xA0,0x81,0x66,0x47,0x24,0x05,
			0xDB,0xFA,0x99,0xB8,0x5F,0x7E,0x1D,0x3C,0xD3,0xF2,0x91,0xB0,0x57,0x76,0x15,0x34,
			0x4C,0x6D,0x0E,0x2F,0xC8,0xE9,0x8A,0xAB,0x44,0x65,0x06,0x27,0xC0,0xE1,0x82,0xA3,
			0x7D,0x5C,0x3F,0x1E,0xF9,0xD8,0xBB,0x9A,0x75,0x54,0x37,0x16,0xF1,0xD0,0xB3,0x92,
			0x2E,0x0F,0x6C,0x4D,0xAA,0x8B,0xE8,0xC9,0x26,0x07,0x64,0x45,0xA2,0x83,0xE0,0xC1,
			0x1F,0x3E,0x5D,0x7C,0x9B,0xBA,0xD9,0xF8,0x17,0x36,0x55,0x74,0x93,0xB2,0xD1,0xF0 
        };

        /// <summary>
        /// Table-driven CRC that keeps the high byte in crc0 and the low byte in crc1. It processes
        /// the text after encoding with StronaKodowa, so the checksum covers exactly the bytes that
        /// are later sent.
        /// </summary>
        private uint CRC16CCITT(string value)
        {
            uint temp;
            uint crc0 = 0;
            uint crc1 = 0;
            byte[] bytes = StronaKodowa(value);

            //CRC16 CCITT 0x8408 (Motorola) = 0x1021
            for (int i = 0; i < bytes.Length; i++)
            {
                // Both crc0 (a table byte or 0) and the data byte fit in 8 bits, so temp stays
                // within 0–255 and always indexes inside the tables.
                temp = crc0 ^ bytes[i];
                crc0 = crc1 ^ crc16htab[temp];
                crc1 = crc16ltab[temp];
            }

            // Joins the two bytes into a 16-bit value, which Rozkaz prints as four uppercase hex
            // digits.
            return crc0 << 8 | crc1;
        }

        /// <summary>
        /// Builds the frame, computes the CRC over everything between STX and '#', then encodes and
        /// sends it. The result does not depend on any reply from the printer.
        /// </summary>
        private bool Rozkaz(string rozkaz, string parametry, string sekwencja = "")
        {
            string command = "";
            command += (char)0x2;
            command += rozkaz;
            command += "\t";
            command += parametry;
            command += "#";
            // Substring(1, Length - 2) skips the leading STX and the trailing '#'. For example,
            // "\x02trcancel\t#" has 11 chars, so the CRC is taken over the 9 chars of
            // "trcancel\t".
            command += CRC16CCITT(command.Substring(1, command.Length - 2)).ToString("X4");
            command += (char)0x3;

            Port(StronaKodowa(command));

            return true;
        }

        /// <summary>
        /// Every parameter ends with a tab, so a parameter list always ends in a tab just before
        /// '#'.
        /// </summary>
        private string Parametr(string mnemonik, string wartosc)
        {
            return mnemonik + wartosc + "\t";
        }

        /// <summary>
        /// Converts to whole grosze by truncating toward zero: 19.99 becomes "1999" and 12.345
        /// becomes "1234".
        /// </summary>
        private string Kwota(decimal kwota)
        {
            return ((int)(kwota * 100)).ToString();
        }

        /// <summary>
        /// trnipset is sent only after trinit succeeds and only when NIP is not blank; a null NIP
        /// throws on Trim.
        /// </summary>
        public override bool Start(string numer, string NIP, int ilosc)
        {
            this.numer = numer;

            if (NIP.Trim().Length > 0)
            {
                return Rozkaz("trinit", Parametr("bm", "1")) && Rozkaz("trnipset", Parametr("ni", NIP));
            }
            else
            {
                return Rozkaz("trinit", Parametr("bm", "1"));
            }
        }

        /// <summary>
        /// The item name is cut to 80 chars and the unit to 4. The quantity uses precyzja decimal
        /// places with a dot, so 1.5f with precyzja 3 becomes "1.500".
        /// </summary>
        public override bool Linia(int lp, string nazwa, float ilosc, string jm, string PTU, decimal cena, decimal wartosc, decimal rabat, int precyzja)
        {
            if (rabat == 0)
            {
                // vt is the rate letter's offset from 'A', so "A" gives 0 and "B" gives 1; an
                // empty PTU throws on PTU[0].
                return Rozkaz("trline",
                             Parametr("na", Konwersja(nazwa, 80)) +
                             Parametr("vt", ((byte)(PTU[0] - 65)).ToString()) +
                             Parametr("pr", Kwota(cena)) +
                             Parametr("il", ilosc.ToString("F" + precyzja.ToString(), System.Globalization.CultureInfo.InvariantCulture)) +
                             Parametr("jm", Konwersja(jm, 4)));
            }
            else
            {
                // Same line with the discount added as an rp amount in grosze.
                return Rozkaz("trline",
                             Parametr("na", Konwersja(nazwa, 80)) +
                             Parametr("vt", ((byte)(PTU[0] - 65)).ToString()) +
                             Parametr("pr", Kwota(cena)) +
                             Parametr("rp", Kwota(rabat)) +
                             Parametr("il", ilosc.ToString("F" + precyzja.ToString(), System.Globalization.CultureInfo.InvariantCulture)) +
                             Parametr("jm", Konwersja(jm, 4)));
            }
        }

        /// <summary>
        /// Maps fixed payment names to type codes; names must match exactly, including case and
        /// diacritics.
        /// </summary>
        public override bool FormaPlatnosci(string nazwa, decimal kwota)
        {
            int forma;

            if (nazwa == "Gotówka")
            {
                forma = 0;
            }
            else
            {
                if (nazwa == "Karta")
                {
                    forma = 2;
                }
                else
                {
                    if (nazwa == "Czek")
                    {
                        forma = 3;
                    }
                    else
                    {
                        if (nazwa == "Bon")
                        {
                            forma = 4;
                        }
                        else
                        {
                            if (nazwa == "Kredyt")
                            {
                                forma = 5;
                            }
                            else
                            {
                                if (nazwa == "Voucher")
                                {
                                    forma = 7;
                                }
                                else
                                {
                                    if (nazwa == "Konto klienta")
                                    {
                                        forma = 8;
                                    }
                                    else
                                    {
                                        // Any unlisted name, such as "Przelew", falls into type 6.
                                        forma = 6;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only type 6 also sends the name, so the printer can show which custom payment was
            // used.
            if (forma == 6)
            {
                return Rozkaz("trpayment",
                              Parametr("ty", forma.ToString()) +
                              Parametr("wa", Kwota(kwota)) +
                              Parametr("na", Konwersja(nazwa)));
            }

            return Rozkaz("trpayment",
                          Parametr("ty", forma.ToString()) +
                          Parametr("wa", Kwota(kwota)));
        }

        /// <summary>
        /// Closes the transaction, then prints the receipt number line and ends the footer. Each
        /// step runs only if the previous one returned true.
        /// </summary>
        public override bool Stop(decimal wplata, decimal total)
        {
            var result = Rozkaz("trend", Parametr("to", Kwota(total)) + Parametr("fp", Kwota(wplata)) + Parametr("fe", "0"));
            if (result)
            {
                result = Rozkaz("trftrln", Parametr("id", "30") + Parametr("na", numer));
            }
            if (result)
            {
                result = Rozkaz("trftrend", "");
            }
            return result;
        }

        /// <summary>
        /// Sends the given amount in grosze as a stocash command.
        /// </summary>
        public override bool Zwrot(decimal kwota)
        {
            return Rozkaz("stocash", Parametr("kw", Kwota(kwota)));
        }

        public override bool OtwarcieSzuflady()
        {
            return Rozkaz("opendrwr", "");
        }

        public override bool Anuluj()
        {
            return Rozkaz("trcancel", "");
        }
    }

    /// <summary>
    /// Protocol that frames each command as ESC 'P', parameters, a separator, the command letter,
    /// text fields, a two-hex-digit XOR checksum and ESC '\'.
    /// </summary>
    public class Thermal : DrukarkaFiskalna
    {
        /// <summary>
        /// Payment name remembered by FormaPlatnosci and read in Stop. Start resets it to cash, so
        /// a receipt without a FormaPlatnosci call is closed as cash.
        /// </summary>
        private string platnosc = "";

        /// <summary>
        /// sekwencja carries the CR-terminated text fields and '/'-terminated numbers that follow
        /// the command letter.
        /// </summary>
        private bool Rozkaz(string rozkaz, string parametry, string sekwencja = "")
        {
            string polecenie = "";
            polecenie += (char)0x1B;
            polecenie += "P";
            polecenie += parametry;
            // Command "z" uses '#' as its separator and every other command uses '$'.
            if (rozkaz == "z")
            {
                polecenie += "#";
            }
            else
            {
                polecenie += "$";
            }
            polecenie += rozkaz;
            polecenie += sekwencja;

            // XOR of 0xFF with the first encoded byte of each char after ESC 'P'. For example,
            // "1$d" gives 0xFF ^ 0x31 ^ 0x24 ^ 0x64 = 0x8E, which is appended as "8E".
            int sum = 0xFF;
            for (int i = 2; i < polecenie.Length; i++)
            {
                sum = sum ^ StronaKodowa(polecenie.Substring(i, 1))[0];
            }

            polecenie += sum.ToString("X2");

            // Terminator is added after the checksum, so it is not part of the sum.
            polecenie += (char)0x1B;
            polecenie += "\\";

            Port(StronaKodowa(polecenie));

            return true;
        }

        private string Parametr(string mnemonik, string wartosc)
        {
            return mnemonik + wartosc + "\t";
        }

        /// <summary>
        /// Text field of at most 40 chars ended by CR; Konwersja has already removed any CR inside
        /// the text, so the added CR is the only field end.
        /// </summary>
        private string Napis(string napis)
        {
            if (napis.Length > 40)
            {
                return Konwersja(napis, 40) + "\r";
            }

            return Konwersja(napis) + "\r";
        }

        /// <summary>
        /// Integer field ended by '/', as used for the zero amounts in Stop.
        /// </summary>
        private string Liczba(int liczba)
        {
            return liczba.ToString() + "/";
        }

        private string Liczba(decimal liczba, int precyzja = 2)
        {
            return Utils.ToDoubleStringDot(liczba, precyzja) + "/";
        }

        public override bool Start(string numer, string NIP, int ilosc)
        {
            platnosc = "Gotówka";

            // The receipt header carries the line count and the number prefixed with '#'; the NIP
            // command runs only when the header succeeded and NIP is not blank, because || skips
            // it for a blank NIP.
            return Rozkaz("h",
                          ilosc.ToString() + ";1",
                          Napis("#" + numer)) &&
                   (NIP.Trim().Length <= 0 || Rozkaz("N",
                          "0",
                          Napis(NIP)));
        }

        /// <summary>
        /// Without a discount, the line sends price and wartosc. With a discount, lp gets ";2" and
        /// the gross value is recomputed as ilosc × cena before the discount. For example, 2 × 3.50
        /// with rabat 1 sends "7.00/" and then "1.00/".
        /// </summary>
        public override bool Linia(int lp, string nazwa, float ilosc, string jm, string PTU, decimal cena, decimal wartosc, decimal rabat, int precyzja)
        {
            if (rabat == 0)
            {
                return Rozkaz("l",
                          lp.ToString(),
                          Napis(nazwa) +
                          Napis(Utils.ToDoubleStringDot(ilosc, precyzja) + " " + jm) +
                          PTU + "/" + Liczba(cena, 2) +
                          Liczba(wartosc, 2));
            }
            else
            {
                return Rozkaz("l",
                          lp.ToString() + ";2",
                          Napis(nazwa) +
                          Napis(Utils.ToDoubleStringDot(ilosc, precyzja) + " " + jm) +
                          PTU + "/" + Liczba(cena, 2) +
                          Liczba((decimal)ilosc * cena, 2) +
                          Liczba(rabat, 2));
            }
        }

        /// <summary>
        /// Sends nothing; it only records the name, and the last call before Stop wins.
        /// </summary>
        public override bool FormaPlatnosci(string nazwa, decimal kwota)
        {
            platnosc = nazwa;
            return true;
        }

        /// <summary>
        /// The name must be exactly "Gotówka" to take the cash command "e"; any other name closes
        /// through "y" with that name printed and the total used as the payment value.
        /// </summary>
        public override bool Stop(decimal wplata, decimal total)
        {
            if (platnosc == "Gotówka")
            {
                return Rozkaz("e", "1;0", Napis("000") + Liczba(wplata, 2) + Liczba(total, 2));
            }
            else
            {
                return Rozkaz("y", "0;0;1;0;0;0;0;0;1;0;0;4", Napis("") + Napis("") + Napis("") + Napis(platnosc) + /* Total*/ Liczba(total, 2) + /* TotalPayment*/ Liczba(total, 2) + /* PrepaymentValue  */ Liczba(0) + /* Wplata */ Liczba(wplata, 2) + /* FinPlatValue  */ Liczba(wplata, 2) + /* PostPaymentValue  */ Liczba(0));
            }
        }

        /// <summary>
        /// Goes out as the only command with the '#' separator in Rozkaz.
        /// </summary>
        public override bool Zwrot(decimal kwota)
        {
            return Rozkaz("z", "", Liczba(kwota, 2));
        }

        public override bool OtwarcieSzuflady()
        {
            return Rozkaz("d", "1", "");
        }

        public override bool Anuluj()
        {
            return Rozkaz("e", "0;0;0", "");
        }
    }
}
