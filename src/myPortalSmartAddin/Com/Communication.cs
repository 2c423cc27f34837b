/*
 * Builds gadget API request URLs from a parameter dictionary and starts asynchronous HTTPS
 * requests whose completion goes to a caller-supplied callback. Get chooses the base address and
 * path from the cmd value, turns the pairs into a query string with ParametersToString, and then
 * picks the state object handed to the callback. PhBookImport requests carry a five-item tuple,
 * and every other command carries the bare HttpWebRequest. Each request accepts the server
 * certificate only when ValidateServerCertificate finds no SSL policy errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Com
{
    /// <summary>
    /// Holds no instance state, so one instance can serve any number of Get calls. The constructor
    /// only writes trace entries.
    /// </summary>
    class Communication
    {
        /// <summary>
        /// Initializes object instance.
        /// </summary>
        public Communication()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Communication");
            try
            {
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Communication");
            }
        }

        /// <summary>
        /// Mutates the caller's dictionary: it removes cmd for GetEvents and adds or replaces
        /// firstname and surname for PhBookImport. The method returns once the request has started,
        /// and callback runs later, when the response arrives.
        /// </summary>
        public void Get(Dictionary<string, string> parameters, AsyncCallback callback)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Communication Get");
            // Logs the process-wide protocol setting before it is overwritten on the next line.
            // The new value applies to every later ServicePointManager connection in the process,
            // not only to this request.
            SiAuto.Main.LogString(Level.Debug, "ServicePointManager.SecurityProtocol", ServicePointManager.SecurityProtocol.ToString());
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; 

            // Any exception in this block is logged and swallowed, so no request is sent and
            // callback is never invoked. This includes KeyNotFoundException when parameters has no
            // cmd key, or no objid on the PhBookImport paths.
            try
            {
                // Set the URL
                string uri = Globals.ThisAddIn.Data.Url;

                // If command is EventStop or Logout, use previousServerIp, otherwise use current data url
                if (parameters["cmd"] == "EventStop" || parameters["cmd"] == "Logout")
                {
                    if (!String.IsNullOrEmpty(Globals.ThisAddIn.Data.PreviousServerIp))
                        uri = Globals.ThisAddIn.Data.PreviousServerIp;
                }

                if (parameters["cmd"] == "GetEvents")
                {
                    uri = uri + "/cgi-bin/gadgetapi/GetEvents?";
                    parameters.Remove("cmd");
                }
                else
                {
                    uri = uri + "/cgi-bin/gadgetapi?";
                }
                uri = uri + ParametersToString(parameters);

                #region PhbookImport
                // GetEvents removed cmd above, so it fails this test and reaches the final else
                // branch.
                if (parameters.ContainsKey("cmd") && !String.IsNullOrEmpty(parameters["cmd"]))
                {
                    if (parameters["cmd"] == "PhBookImport")
                    {
                        // ParametersToString leaves SytaLixPicturl out of the query, so the
                        // picture URL reaches the callback only through the tuple state.
                        if (parameters.ContainsKey("SytaLixPicturl") && !String.IsNullOrEmpty(parameters["SytaLixPicturl"]))
                        {
                            // These additions happen after the URI was built, so they add nothing
                            // to the query. They only ensure that the reads of firstname and
                            // surname for the tuple below cannot throw.
                            if (!parameters.ContainsKey("firstname"))
                            {
                                SiAuto.Main.LogMessage("Contact firstname is empty!.Will add a empty string");
                                parameters.Add("firstname", String.Empty);
                            }

                            if (!parameters.ContainsKey("surname"))
                            {
                                SiAuto.Main.LogMessage("Contact surname is empty!.Will add a empty string");
                                parameters.Add("surname", String.Empty);
                            }

                            if (parameters.ContainsKey("surname") && String.IsNullOrEmpty(parameters["surname"]) && parameters.ContainsKey("firstname") && String.IsNullOrEmpty(parameters["firstname"]))
                            {
                                if (parameters.ContainsKey("company") && !String.IsNullOrEmpty(parameters["company"]))
                                {
                                    // Remove comes before Add because Dictionary.Add throws when
                                    // the key already exists. The company value is then appended
                                    // to the URI as a further firstname pair, after the pairs
                                    // already written.
                                    parameters.Remove("firstname");
                                    parameters.Add("firstname", parameters["company"]);
                                    uri = uri + "&firstname=" + WebUtility.UrlEncode(parameters["firstname"]);
                                }
                                else
                                {
                                    SiAuto.Main.LogMessage("Contact with object id:{0} will be skipped since it hasn't got neither firstname,lastname, or companyname ", parameters["objid"]);
                                }
                            }

                            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                            httpRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                            // The callback receives, in order, the request, picture URL, objid,
                            // firstname and surname. A callback shared with other commands must
                            // test which state type it was given.
                            httpRequest.BeginGetResponse(callback, new Tuple<HttpWebRequest, string, string, string, string>(httpRequest, parameters["SytaLixPicturl"], parameters["objid"],parameters["firstname"],parameters["surname"]));
                        }
                        else
                        {
                            // This is the PhBookImport path without a picture URL. It repeats the
                            // firstname and surname handling above, but logs a missing name and
                            // company as an error.
                            if (!parameters.ContainsKey("firstname"))
                            {
                                SiAuto.Main.LogMessage("Contact firstname is empty!.Will add a empty string");
                                parameters.Add("firstname", String.Empty);
                            }

                            if (!parameters.ContainsKey("surname"))
                            {
                                SiAuto.Main.LogMessage("Contact surname is empty!.Will add a empty string");
                                parameters.Add("surname", String.Empty);
                            }

                            if (parameters.ContainsKey("surname") && String.IsNullOrEmpty(parameters["surname"]) && parameters.ContainsKey("firstname") && String.IsNullOrEmpty(parameters["firstname"]))
                            {
                                if (parameters.ContainsKey("company") && !String.IsNullOrEmpty(parameters["company"]))
                                {
                                    parameters.Remove("firstname");
                                    parameters.Add("firstname", parameters["company"]);
                                    uri = uri + "&firstname=" + WebUtility.UrlEncode(parameters["firstname"]);
                                }
                                else
                                {
                                    SiAuto.Main.LogError("Contact with object id : {0} will be skipped since it hasn't got neither firstname,lastname, or companyname ", parameters["objid"]);
                                }

                            }

                            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                            httpRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                            // The tuple shape matches the picture branch but holds empty strings,
                            // so a callback can handle both PhBookImport cases the same way.
                            httpRequest.BeginGetResponse(callback, new Tuple<HttpWebRequest, string, string, string, string>(httpRequest, String.Empty, String.Empty, String.Empty,String.Empty));
                        }
                    }
                    else if ((parameters["cmd"] == "Login" || parameters["cmd"] == "ChangePw"))
                    {
                        // Create URI for Website
                        HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                        httpRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                        httpRequest.BeginGetResponse(callback, httpRequest);
                    }

                    #endregion
                    else
                    {
                        HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                        httpRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                        httpRequest.BeginGetResponse(callback, httpRequest);
                    }
                }
                else
                {
                    // Create URI for Website
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                    httpRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                    httpRequest.BeginGetResponse(callback, httpRequest);
                }
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Communication Get");
            }
        }


        #region Helper Functions

        /// <summary>
        /// Joins the pairs in dictionary enumeration order as key=value with '&amp;' between them,
        /// leaving out SytaLixPicturl. Values are URL-encoded. For example,
        /// {cmd=Login, user=a b} gives "cmd=Login&amp;user=a+b".
        /// </summary>
        public string ParametersToString(Dictionary<string, string> parameters)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ParametersToString");
            try
            {
                // Create Parameters String
                string param = String.Empty;
                foreach (KeyValuePair<string, string> element in parameters)
                    if (element.Key != "SytaLixPicturl")
                        param = param + element.Key + "=" + WebUtility.UrlEncode(element.Value) + "&";
                // This drops the trailing '&'. If no pair was written (an empty dictionary, or
                // only SytaLixPicturl), param is empty and Remove(-1) throws
                // ArgumentOutOfRangeException.
                param = param.Remove(param.Length - 1);
                return param;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ParametersToString");
            }
        }

        /// <summary>
        /// Set per request instead of on ServicePointManager, so only these requests use it.
        /// </summary>
        private static bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors
        )
        {
            // Rejects the certificate on any reported problem: remote certificate unavailable,
            // name mismatch or chain errors. The request then fails, and the callback sees that
            // failure when it ends the response.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        #endregion
    }
}
