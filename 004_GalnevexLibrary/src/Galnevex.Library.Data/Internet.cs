using System.IO;
using System.Net;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Połączenie z usługami producenta programu; adres usług pochodzi z ustawienia WebServices.Url
    /// </summary>
    public static class Internet
    {
        private const int Timeout = 5000;

        /// <summary>
        /// Adres usług producenta programu zakończony znakiem "/"
        /// </summary>
        public static string Address
        {
            get { return Settings.ReadString("WebServices", "Url", "http://localhost:8765/").TrimEnd('/') + "/"; }
        }

        /// <summary>
        /// Określa, czy serwer usług odpowiada
        /// </summary>
        public static bool Check
        {
            get
            {
                try
                {
                    HttpWebRequest request = CreateRequest(Address, "HEAD");
                    request.GetResponse().Close();
                    return true;
                }
                catch (WebException exception)
                {
                    return exception.Response != null;
                }
            }
        }

        /// <summary>
        /// Funkcja pobierająca odpowiedź serwera
        /// </summary>
        /// <param name="url">Adres</param>
        /// <returns>Treść odpowiedzi</returns>
        public static Stream Get(string url)
        {
            return ReadResponse(CreateRequest(url, "GET"));
        }

        /// <summary>
        /// Funkcja wysyłająca dane metodą PUT
        /// </summary>
        /// <param name="url">Adres</param>
        /// <param name="content">Wysyłane dane</param>
        /// <returns>Treść odpowiedzi</returns>
        public static Stream Put(string url, Stream content)
        {
            HttpWebRequest request = CreateRequest(url, "PUT");
            using (Stream requestStream = request.GetRequestStream())
            {
                content.CopyTo(requestStream);
            }

            return ReadResponse(request);
        }

        private static HttpWebRequest CreateRequest(string url, string method)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = Timeout;
            return request;
        }

        private static Stream ReadResponse(HttpWebRequest request)
        {
            MemoryStream memoryStream = new MemoryStream();
            using (WebResponse response = request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                responseStream.CopyTo(memoryStream);
            }

            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }
    }
}
