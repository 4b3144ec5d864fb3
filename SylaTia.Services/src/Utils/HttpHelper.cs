/*
 * Sends one HTTP request with HttpWebRequest's Begin/End calls, which both .NET and the phone have,
 * and calls back once with the reply's body or an Error. Parameters go into the query string for
 * Get and Delete, a form body for Post and multipart/form-data fields for PostMultiPart, where the
 * stream goes as the JPEG file part "image". The callback is posted to the SynchronizationContext
 * of the thread that called BeginRequest (the phone's UI thread), where there is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Media.Imaging;
using SylaTia.Models;

namespace SylaTia.Utils
{
    /// <summary>
    /// An instance holds one HttpWebRequest built by a CreateHttpRequest overload, with what
    /// WriteBody needs to send; BeginRequest then sends it and reports the outcome through a single
    /// callback.
    /// </summary>
    public class HttpHelper
    {
        #region fields
        private HttpWebRequest m_Request;
        private HttpMethod m_Method;
        /// <summary>
        /// Never null once a factory has run, because a null argument is replaced by an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, object> m_Parameters;
        private Stream m_FileStream;
        /// <summary>
        /// Set only by CreateHttpImageRequest; it makes CreateEventArgs build an image instead of
        /// text.
        /// </summary>
        private bool m_IsImage;
        /// <summary>
        /// Set only for PostMultiPart; WriteBody uses it to open and close every part.
        /// </summary>
        private string m_Boundary;
        #endregion

        #region create
        /// <summary>
        /// The shorter overloads pass null for the arguments they lack, so every request is built
        /// by the last overload.
        /// </summary>
        public static HttpHelper CreateHttpRequest(string url, HttpMethod method)
        {
            return CreateHttpRequest(url, method, null, null, null);
        }

        public static HttpHelper CreateHttpRequest(string url, HttpMethod method, Dictionary<string, string> headers)
        {
            return CreateHttpRequest(url, method, headers, null, null);
        }

        public static HttpHelper CreateHttpRequest(string url, HttpMethod method, Dictionary<string, string> headers,
            Dictionary<string, object> parameters)
        {
            return CreateHttpRequest(url, method, headers, parameters, null);
        }

        public static HttpHelper CreateHttpRequest(string url, HttpMethod method, Dictionary<string, string> headers,
            Dictionary<string, object> parameters, Stream fileStream)
        {
            var helper = new HttpHelper();
            helper.m_Method = method;
            helper.m_Parameters = parameters ?? new Dictionary<string, object>();
            helper.m_FileStream = fileStream;
            // Get and Delete carry parameters in the address: a url ending in "?b=1" with
            // parameter c=2 becomes "...?b=1&c=2", and one with no "?" gets "?c=2".
            if ((method == HttpMethod.Get || method == HttpMethod.Delete) && helper.m_Parameters.Count > 0)
            {
                url += (url.Contains("?") ? "&" : "?") + FormEncode(helper.m_Parameters);
            }
            helper.m_Request = (HttpWebRequest)WebRequest.Create(url);
            // PostMultiPart is also sent as POST; only its content type and body differ.
            helper.m_Request.Method = method == HttpMethod.Get ? "GET" : method == HttpMethod.Delete ? "DELETE" : "POST";
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    helper.m_Request.Headers[header.Key] = header.Value;
                }
            }
            // Get and Delete get no content type because they send no body.
            if (method == HttpMethod.Post)
            {
                helper.m_Request.ContentType = "application/x-www-form-urlencoded";
            }
            else if (method == HttpMethod.PostMultiPart)
            {
                // The boundary is kept in the field because WriteBody must write the same string
                // that the content type announces here.
                helper.m_Boundary = "----SylaTia" + DateTime.Now.Ticks.ToString("x");
                helper.m_Request.ContentType = "multipart/form-data; boundary=" + helper.m_Boundary;
            }
            return helper;
        }

        /// <summary>
        /// A GET whose reply bytes become a BitmapImage, made where the callback runs.
        /// </summary>
        public static HttpHelper CreateHttpImageRequest(string src)
        {
            // An image request is a plain Get with no headers or parameters; only the flag changes
            // how the reply is handed back.
            var helper = CreateHttpRequest(src, HttpMethod.Get);
            helper.m_IsImage = true;
            return helper;
        }
        #endregion

        #region request
        public void BeginRequest(EventHandler<ResponseReceivedEventArgs> callback)
        {
            // Read here, on the caller's thread, because the async callbacks below run on other
            // threads, where Current is not this context.
            var context = SynchronizationContext.Current;
            Action<byte[], Error> done = (body, error) =>
            {
                // The event args, including any BitmapImage, are built inside this call, so they
                // are made on the captured context's thread rather than on the network thread.
                SendOrPostCallback call = state => callback(this, CreateEventArgs(body, error));
                if (context != null)
                {
                    context.Post(call, null);
                }
                else
                {
                    // With no context the callback runs on whichever thread completed the request.
                    call(null);
                }
            };
            try
            {
                // Get and Delete have no body, so the request stream is skipped.
                if (m_Method == HttpMethod.Get || m_Method == HttpMethod.Delete)
                {
                    BeginGetResponse(done);
                    return;
                }
                m_Request.BeginGetRequestStream(asyncResult =>
                {
                    try
                    {
                        // The request stream is disposed before the response is requested, so the
                        // body is complete when the reply is read.
                        using (var requestStream = m_Request.EndGetRequestStream(asyncResult))
                        {
                            WriteBody(requestStream);
                        }
                        BeginGetResponse(done);
                    }
                    catch (Exception ex)
                    {
                        // A failure while writing the body is reported through done like any
                        // other, so the caller always gets exactly one callback.
                        done(null, new Error { Message = ex.Message });
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // Begin calls can throw at once; that error also goes through done instead of out
                // of BeginRequest.
                done(null, new Error { Message = ex.Message });
            }
        }

        private void BeginGetResponse(Action<byte[], Error> done)
        {
            m_Request.BeginGetResponse(asyncResult =>
            {
                try
                {
                    using (var response = m_Request.EndGetResponse(asyncResult))
                    {
                        // The whole reply is read into memory before the callback, so the response
                        // can be closed here.
                        done(ReadAll(response), null);
                    }
                }
                catch (WebException ex)
                {
                    // Replies with an error status arrive as WebException; ReadError tries to turn
                    // their body into the API's Error.
                    done(null, ReadError(ex));
                }
                catch (Exception ex)
                {
                    done(null, new Error { Message = ex.Message });
                }
            }, null);
        }

        /// <summary>
        /// Text requests get the body decoded as UTF-8, or null with an Error; image requests get
        /// ResponseReceivedImageEventArgs, whose BitmapImage stays null when there is no body.
        /// </summary>
        private ResponseReceivedEventArgs CreateEventArgs(byte[] body, Error error)
        {
            if (!m_IsImage)
            {
                return new ResponseReceivedEventArgs
                {
                    Result = body == null ? null : Encoding.UTF8.GetString(body, 0, body.Length),
                    Error = error
                };
            }
            var args = new ResponseReceivedImageEventArgs { Error = error };
            if (body != null)
            {
                args.BitmapImage = new BitmapImage();
                args.BitmapImage.SetSource(new MemoryStream(body));
            }
            return args;
        }

        /// <summary>
        /// The reply's error body where it is one, else an Error that says what failed.
        /// </summary>
        private static Error ReadError(WebException ex)
        {
            Error error = null;
            if (ex.Response != null)
            {
                try
                {
                    var body = ReadAll(ex.Response);
                    // Any failure to read or parse the body is swallowed so the fallback below
                    // still produces an Error.
                    error = Encoding.UTF8.GetString(body, 0, body.Length).Deserialize<Error>();
                }
                catch
                {
                }
                // The error response is closed whether or not its body could be parsed.
                ex.Response.Close();
            }
            // A missing, unparsable or message-less body falls back to the exception's message;
            // e.g. a non-JSON 404 page gives an Error with Code 0 and only Message set.
            if (error == null || string.IsNullOrEmpty(error.Message))
            {
                error = new Error { Message = ex.Message };
            }
            return error;
        }

        private static byte[] ReadAll(WebResponse response)
        {
            using (var responseStream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                responseStream.CopyTo(memory);
                return memory.ToArray();
            }
        }
        #endregion

        #region body
        /// <summary>
        /// Only reached for Post and PostMultiPart, since BeginRequest returns early for Get and
        /// Delete.
        /// </summary>
        private void WriteBody(Stream requestStream)
        {
            if (m_Method == HttpMethod.Post)
            {
                // Post sends the same encoding that Get and Delete put in the query string.
                var form = Encoding.UTF8.GetBytes(FormEncode(m_Parameters));
                requestStream.Write(form, 0, form.Length);
                return;
            }
            // Every parameter part and the file part's headers are gathered as text and written as
            // one UTF-8 block ahead of the file bytes.
            var text = new StringBuilder();
            foreach (var parameter in m_Parameters)
            {
                text.Append("--" + m_Boundary + "\r\n");
                text.Append("Content-Disposition: form-data; name=\"" + parameter.Key + "\"\r\n\r\n");
                text.Append(FormatValue(parameter.Value) + "\r\n");
            }
            if (m_FileStream != null)
            {
                text.Append("--" + m_Boundary + "\r\n");
                text.Append("Content-Disposition: form-data; name=\"image\"; filename=\"image.jpg\"\r\n");
                text.Append("Content-Type: image/jpeg\r\n\r\n");
            }
            var head = Encoding.UTF8.GetBytes(text.ToString());
            requestStream.Write(head, 0, head.Length);
            if (m_FileStream != null)
            {
                // A seekable stream is rewound so it is sent whole even if it was read before; a
                // stream that cannot seek is sent from its current position.
                if (m_FileStream.CanSeek) m_FileStream.Seek(0, SeekOrigin.Begin);
                m_FileStream.CopyTo(requestStream);
                // The CRLF ends the file's bytes before the closing delimiter.
                requestStream.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
            }
            // The trailing "--" after the boundary marks the end of the multipart body.
            var tail = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
            requestStream.Write(tail, 0, tail.Length);
        }

        /// <summary>
        /// Keys and values are escaped with EscapeDataString, so {"a b": [1, 2], "x": true} gives
        /// "a%20b=1%2C2&amp;x=true".
        /// </summary>
        private static string FormEncode(Dictionary<string, object> parameters)
        {
            return string.Join("&", parameters.Select(p =>
                System.Uri.EscapeDataString(p.Key) + "=" + System.Uri.EscapeDataString(FormatValue(p.Value))).ToArray());
        }

        /// <summary>
        /// An array goes comma-joined, a bool as true or false.
        /// </summary>
        private static string FormatValue(object value)
        {
            // Null becomes an empty value rather than being left out of the request.
            if (value == null)
            {
                return "";
            }
            if (value is bool)
            {
                // Written by hand because Convert.ToString would give "True" and "False".
                return (bool)value ? "true" : "false";
            }
            // Strings are excluded because a string is itself a sequence of chars and would be
            // split into "a,b,c".
            if (value is IEnumerable && !(value is string))
            {
                return string.Join(",", ((IEnumerable)value).Cast<object>().Select(FormatValue).ToArray());
            }
            // The invariant culture keeps numbers the same on every phone, so 1.5 is sent as "1.5"
            // and never "1,5".
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
