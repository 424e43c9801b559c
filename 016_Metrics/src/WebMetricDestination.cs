/*
 * Uploads one metric stream per call over HTTP and reads the service's XML reply to decide
 * success. Network and XML errors are not caught here and reach the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Metrics
{
    /// <summary>
    /// Posts each metric file to the metrics upload URL as a multipart form with one file part
    /// "metric"; the service takes it when it answers with an XML map whose "status" is 1.
    /// </summary>
    public class WebMetricDestination : IMetricDestination
    {
        private readonly string url;
        private readonly string userAgent;

        public WebMetricDestination(string url, string userAgent)
        {
            this.url = url;
            this.userAgent = userAgent;
        }

        public bool Send(string fileName, Stream metric)
        {
            // A fresh GUID in "N" form, 32 hex digits, serves as the multipart boundary, so it is
            // unlikely to occur inside the metric's content.
            string boundary = Guid.NewGuid().ToString("N");
            var request = (HttpWebRequest)WebRequest.Create(this.url);
            request.Method = "POST";
            request.UserAgent = this.userAgent;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"metric\"; filename=\"" + fileName
                + "\"\r\nContent-Type: text/xml\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            using (Stream body = request.GetRequestStream())
            {
                body.Write(head, 0, head.Length);
                // The stream is copied from its current position, so a caller must rewind it
                // first.
                metric.CopyTo(body);
                body.Write(tail, 0, tail.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (Stream reply = response.GetResponseStream())
            {
                // Only the first entry keyed status decides; a reply without one gives false.
                foreach (XElement entry in XElement.Load(reply).Elements("entry"))
                {
                    if ((string)entry.Attribute("key") == "status")
                    {
                        return entry.Value == "1";
                    }
                }
            }
            return false;
        }
    }
}
