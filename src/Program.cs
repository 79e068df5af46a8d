/*
 * Downloads one currency's daily rate history from the CBR XML service for a short date window
 * chosen by the current weekday. It collects the rate values and a computed difference into text,
 * then writes that text to a file named after the currency code. Main registers extra encodings
 * and then runs this once for each of two codes.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;

namespace DownloaderXML
{
    class Program
    {

        static void kursrate(string kurs) 
        {

            // A null code skips everything, so no request is made and no file is written.
            if (kurs != null)
            {


                int i, j;


                // Узнаем сколько по идее мы должны отнимать

                DayOfWeek d = DateTime.Now.Date.DayOfWeek;

                // i is how many days back the window starts and j how many days back it ends; for
                // example, Monday gives Friday through Saturday, and Tuesday gives Saturday
                // through today.
                switch (d)
                {

                    case DayOfWeek.Sunday:
                        i = 2;
                        j = 1;
                        break;

                    case DayOfWeek.Monday:
                        i = 3;
                        j = 2;
                        break;

                    case DayOfWeek.Tuesday:
                        i = 3;
                        j = 0;
                        break;

                    default:
                        i = 1;
                        j = 0;
                        break;

                }

                // процент доходности конкретной валюты
                double Stavka = 0;

                string naiti = "";



                // Разбиваем время на дни чтобы конвертнуть в формат CBR http://www.cbr.ru


                DateTimeFormatInfo info = new CultureInfo("fr-FR").DateTimeFormat;
                DateTime sd = DateTime.Now.Date.AddDays(-i);
                DateTime ed = DateTime.Now.Date.AddDays(-j);
                // The fr-FR short date pattern gives day/month/year with slashes, which is the
                // form used in the query string.
                string data2 = ed.ToString("d", info);
                string data1 = sd.ToString("d", info);


                // сообщаем ссылку чтобы загрузить XMLку  :)

                string url = "http://www.cbr.ru/scripts/XML_dynamic.asp?date_req1=" + data1 + "&date_req2=" + data2 + "&VAL_NM_RQ="+kurs;


                XmlDocument xmlDocument = new XmlDocument();

                // This fetches the URL over the network, and any download or parse failure throws
                // uncaught out of Main.
                xmlDocument.Load(url);

                // Получили родителя

                XmlNode xmlRoot = xmlDocument.DocumentElement;


                // смотрим какие ноды есть в ссылке

                foreach (XmlNode xmlNode in xmlRoot.ChildNodes)
                {
                    // проходим каждую ноду

                    foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
                    {

                        // Если эта нода соотвествует Nominal=1 то ...
                        if (xmlNode2.InnerText == "1")
                        {

                            // записываем это в переменную

                            naiti = naiti + xmlNode["Value"].InnerText + "\n";


                            // Если значение уже есть, то узнаем разницу между каждым днем

                            if (Stavka != 0) { Stavka = Stavka - Convert.ToDouble(xmlNode["Value"].InnerText, new CultureInfo("ru-RU")); naiti = naiti + Math.Round(Stavka, 2).ToString(); }   else { Stavka = Convert.ToDouble(xmlNode["Value"].InnerText, new CultureInfo("ru-RU")); }

                        }               

                    }

                }

                // FileMode.Create overwrites any earlier file, and the content is plain text lines
                // despite the .xml name.
                using (FileStream fstream = new FileStream(kurs + ".xml", FileMode.Create))
                {
                    byte[] data = Encoding.Default.GetBytes(naiti);
                    fstream.Write(data, 0, data.Length);
                    Console.WriteLine("Курск записан в файл "+kurs+".xml"); 
                    
                }

              
            }



        }

        static void Main(string[] args)
        {

            // This makes code-page encodings available to the Encoding calls made later.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // Each call computes its own date window and writes its own file.
            kursrate("R01235");
            kursrate("R01239");

        }

    }
}
