/*
 * Fills login forms in a WebKit page and sends small HTTP requests. FillLoginForm drives the form
 * path. It calls FillControl for the user name, password, domain and custom items, and FillControl
 * searches the main frame's DOM for an element whose decoded attributes match the given name and
 * input type. IsInForm limits every match to a form identified by formId. FillLoginForm can then
 * click a submit control through TryFillFieldInPage. GetAttributeOrDefault supplies the attribute
 * values for all of these comparisons. The HTTP methods stand apart: each builds a request,
 * applies ProxyHelper settings, and returns a header value, a string, a stream or a conditional
 * download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using WebKit;

namespace App
{
    public static class WebFormAutoFill
    {
        private static readonly List<string> HtmlTags;

        static WebFormAutoFill()
        {
            HtmlTags = new List<string>();
            HtmlTags.Add(StringTable.DecodeString(18743));
            HtmlTags.Add(StringTable.DecodeString(28610));
            HtmlTags.Add(StringTable.DecodeString(28619));
            HtmlTags.Add(StringTable.DecodeString(1187));
            HtmlTags.Add(StringTable.DecodeString(28630));
            HtmlTags.Add(StringTable.DecodeString(28639));
            HtmlTags.Add(StringTable.DecodeString(28650));
            HtmlTags.Add(StringTable.DecodeString(28659));
            HtmlTags.Add(StringTable.DecodeString(28668));
        }

        /// <summary>
        /// Clicks the first element in the main frame whose first decoded attribute, or failing
        /// that whose second decoded attribute, equals name case-insensitively and that lies in the
        /// form given by formId. Returns false when there is no main frame or nothing matches. name
        /// must not be null, because ToUpper is called on it.
        /// </summary>
        public static bool TryFillFieldInPage(WebView webView, string name, string formId)
        {
            WebFrame frame = webView.MainFrame;
            if (frame == null)
            {
                return false;
            }

            // For the special decoded keyword, SubmitFormInFrame is tried first. If it finds
            // nothing, control falls through to the ordinary name matching below.
            if (name.ToUpper() == StringTable.DecodeString(28226))
            {
                if (SubmitFormInFrame(frame, formId))
                {
                    return true;
                }
            }

            // GetAttributeOrDefault returns a fixed decoded default for input-tag elements that
            // lack the attribute, so such inputs can match when name equals that default.
            var htmlElements = (from element in FrameworkExtensions.GetAllDomElements<DomHtmlElement>(frame) where String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(28476)), name, StringComparison.InvariantCultureIgnoreCase) == 0 select element).ToList();

            foreach (DomHtmlElement element in htmlElements)
            {
                if (IsInForm(element, formId))
                {
                    FrameworkExtensions.ClickElement(element, webView);
                    return true;
                }
            }

            // This second pass runs only when no first-pass element was inside the form. An
            // element that matches both passes is therefore always found by the first pass.
            var dom = (from element in FrameworkExtensions.GetAllDomElements<DomHtmlElement>(frame) where String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(14573)), name, StringComparison.InvariantCultureIgnoreCase) == 0 select element).ToList();
            foreach (DomHtmlElement element in dom)
            {
                if (IsInForm(element, formId))
                {
                    FrameworkExtensions.ClickElement(element, webView);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null or empty input comes back unchanged. When the input starts with either decoded
        /// prefix, only its first character is dropped.
        /// </summary>
        public static string NormalizeHostPattern(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            if (url.StartsWith(StringTable.DecodeString(28243)) || url.StartsWith(StringTable.DecodeString(28246)))
            {
                url = url.Substring(1);
            }

            // When the decoded marker is present, the text up to the first ';' is returned. For
            // example, "host1;host2" gives "host1", and text with no ';' comes back whole.
            if (!url.Contains(StringTable.DecodeString(9755)))
            {
                return url;
            }

            return (url.Split(';').FirstOrDefault());
        }

        /// <summary>
        /// Returns true when the user name or the password was written. submitted becomes true only
        /// when a submit click actually happened. Domain and custom-item results do not affect the
        /// return value.
        /// </summary>
        public static bool FillLoginForm(WebView webView, WebConnection connection, bool skipSubmit, out bool submitted)
        {
            WebFrame frame = webView.MainFrame;
            WebConnection webConnection = connection;
            // Assigned before the first return so that the out parameter is set on every path.
            submitted = false;
            if (frame == null || webConnection == null)
            {
                return false;
            }

            bool userNameSet = false;
            bool passwordSet = false;

            if (!string.IsNullOrEmpty(webConnection.UserNameControlId))
            {
                // FillControl returns false for an empty value. An empty UserName therefore leaves
                // userNameSet false, which blocks submission unless SubmitWithoutUserName is set.
                userNameSet = FillControl(frame, webConnection.UserNameControlId, webConnection.UserName, webConnection.FormId, StringTable.DecodeString(22784));

                if (!userNameSet)
                {
                    // Up to three decoded input types are tried in order, and the attempts stop at
                    // the first one that succeeds.
                    userNameSet = FillControl(frame, webConnection.UserNameControlId, webConnection.UserName, webConnection.FormId, StringTable.DecodeString(28249));
                }
                if (!userNameSet)
                {
                    userNameSet = FillControl(frame, webConnection.UserNameControlId, webConnection.UserName, webConnection.FormId, StringTable.DecodeString(28260));
                }
            }

            if (!string.IsNullOrEmpty(webConnection.PasswordControlId))
            {
                passwordSet = FillControl(frame, webConnection.PasswordControlId, webConnection.Password, webConnection.FormId, StringTable.DecodeString(28279));
            }

            if (!string.IsNullOrEmpty(webConnection.DomainControlId))
            {
                // The domain is tried first with the same type as the first user-name attempt,
                // then with the password type.
                if (!FillControl(frame, webConnection.DomainControlId, webConnection.Domain, webConnection.FormId, StringTable.DecodeString(22784)))
                {
                    bool domainSet = FillControl(frame, webConnection.DomainControlId, webConnection.Domain, webConnection.FormId, StringTable.DecodeString(28279));
                }
            }

            if (webConnection.CustomAutoFillHtmlItems != null)
            {
                foreach (WebCustomAutoFillHtmlItem customItem in webConnection.CustomAutoFillHtmlItems)
                {
                    if (!string.IsNullOrEmpty(customItem.HtmlControlID))
                    {
                        // Each custom item carries its own form id and input type. Its value comes
                        // from GetResolvedValue, which means values entered through
                        // PromptForAutoFillValues are used here.
                        bool customSet = FillControl(frame, customItem.HtmlControlID, customItem.GetResolvedValue(), customItem.FormID, customItem.InputType);
                    }
                }
            }

            // Example: the user name is found but a configured password control is not. valid is
            // true, but the password check below keeps the form from being submitted.
            bool valid = userNameSet || passwordSet;

            if (!string.IsNullOrEmpty(webConnection.SubmitControlId))
            {
                if (userNameSet || webConnection.SubmitWithoutUserName)
                {
                    // Submission needs the password to have been written, unless no password
                    // control is configured at all.
                    if (passwordSet || string.IsNullOrEmpty(webConnection.PasswordControlId))
                    {
                        if (!skipSubmit)
                        {
                            if (webConnection.AutoSubmit)
                            {
                                // The special decoded keyword means no click is made: the method
                                // returns valid and submitted stays false.
                                if (webConnection.SubmitControlId.ToUpper() == StringTable.DecodeString(28296))
                                {
                                    return valid;
                                }

                                // If SubmitControlId equals TryFillFieldInPage's own keyword, that
                                // call submits through SubmitFormInFrame.
                                if (TryFillFieldInPage(webView, webConnection.SubmitControlId, webConnection.FormId))
                                {
                                    submitted = true;
                                }
                            }
                        }
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns true when any input element in the frame matches name case-insensitively, either
        /// through GetAttributeOrDefault on the decoded attribute, so its default applies, or
        /// through the element's Name. Each query walks the whole DOM.
        /// </summary>
        public static bool HasMatchingInput(string name, WebFrame frame)
        {
            if (frame == null)
            {
                return false;
            }

            if (((from element in FrameworkExtensions.GetAllDomElements<DomHtmlInputElement>(frame) where String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(28476)), name, StringComparison.InvariantCultureIgnoreCase) == 0 select element).ToList().Count > 0))
            {
                return true;
            }

            if (((from element in FrameworkExtensions.GetAllDomElements<DomHtmlInputElement>(frame) where String.Compare(element.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0 select element).ToList().Count > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the user for values of the custom items flagged Prompt, then copies the answers
        /// back into the connection. connection.Web and its CustomAutoFillHtmlItems are
        /// dereferenced without checks, so both must be non-null.
        /// </summary>
        public static void PromptForAutoFillValues(Connection connection)
        {
            if ((connection == null))
            {
                return;
            }

            List<WebCustomAutoFillHtmlItem> all = new List<WebCustomAutoFillHtmlItem>();
            List<WebCustomAutoFillHtmlItem> toPrompt = new List<WebCustomAutoFillHtmlItem>();
            foreach (WebCustomAutoFillHtmlItem htmlItem in connection.Web.CustomAutoFillHtmlItems)
            {
                all.Add(htmlItem);

                if (htmlItem.Prompt)
                {
                    toPrompt.Add(htmlItem);
                }
            }

            // No dialog is shown when no item is flagged. When the dialog returns null, every item
            // is left unchanged.
            if (toPrompt.Count > 0)
            {
                var items = Diagnostics2.Dialogs.PromptCustomAutoFillItems(toPrompt.ToArray());
                if (items == null)
                {
                    return;
                }

                foreach (WebCustomAutoFillHtmlItem item in all)
                {
                    // Answers are matched to items by Name. If the answers contain duplicate
                    // names, the first one with that name supplies the values.
                    WebCustomAutoFillHtmlItem entry = items.FirstOrDefault(candidate => candidate.Name == item.Name);
                    if (entry != null)
                    {
                        item.Value = entry.Value;
                        item.SecureValue = entry.SecureValue;
                    }
                }

                // A new array built from the same, now updated, items is assigned back to the
                // connection.
                connection.Web.CustomAutoFillHtmlItems = all.ToArray();
            }
        }

        /// <summary>
        /// Writes value into the first matching element in the form. Returns false for a missing
        /// frame, an empty value, no match or any exception, and logs the exception.
        /// </summary>
        public static bool FillControl(WebFrame frame, string name, string value, string formId, string inputType)
        {
            try
            {
                if (frame == null || string.IsNullOrEmpty(value))
                {
                    return false;
                }

                // Variables such as %USERNAME% are replaced with their values. Unknown variables
                // stay as written.
                value = Environment.ExpandEnvironmentVariables(value);

                // Two special decoded names switch to positional filling. If that fails, control
                // falls through to the ordinary matching. A null name throws here, and the catch
                // block turns that into false.
                if (name.ToUpper() == StringTable.DecodeString(28311))
                {
                    if (FillInputByType(frame, value, formId))
                    {
                        return true;
                    }
                }

                if (name.ToUpper() == StringTable.DecodeString(28332))
                {
                    if (FillInputBeforeType(frame, value, formId))
                    {
                        return true;
                    }
                }

                // A match needs three things: the first decoded attribute equal to name, the
                // decoded input tag, and a type attribute equal to inputType.
                // GetAttributeOrDefault's default for input tags is the same decoded value
                // FillLoginForm passes as the first user-name type. An input with no type
                // attribute therefore matches that first attempt.
                foreach (DomElement element in (from domElement in FrameworkExtensions.GetAllDomElements<DomElement>(frame) where String.Compare(GetAttributeOrDefault(domElement, StringTable.DecodeString(28476)), name, StringComparison.InvariantCultureIgnoreCase) == 0 && String.Compare(domElement.LocalName, StringTable.DecodeString(28452), StringComparison.InvariantCultureIgnoreCase) == 0 && String.Compare(GetAttributeOrDefault(domElement, StringTable.DecodeString(28415)), inputType, StringComparison.InvariantCultureIgnoreCase) == 0 select domElement))
                {
                    if (IsInForm(element, formId))
                    {
                        // Typed input elements get their Value set. Any other element gets an
                        // attribute set instead, plus a decoded suffix appended to a second
                        // attribute.
                        if (element is DomHtmlInputElement)
                        {
                            ((DomHtmlInputElement)element).Value = value;
                        }
                        else
                        {
                            element.SetAttribute(StringTable.DecodeString(1574), value);
                            element.SetAttribute(StringTable.DecodeString(28353), (GetAttributeOrDefault(element, StringTable.DecodeString(28353)) ?? string.Empty) + StringTable.DecodeString(28364));
                        }

                        return true;
                    }
                }

                // This second pass matches on the second decoded attribute and is reached only
                // when the first pass placed nothing.
                foreach (DomElement element in (from domElement in FrameworkExtensions.GetAllDomElements<DomElement>(frame) where String.Compare(GetAttributeOrDefault(domElement, StringTable.DecodeString(14573)), name, StringComparison.InvariantCultureIgnoreCase) == 0 && String.Compare(domElement.LocalName, StringTable.DecodeString(28452), StringComparison.InvariantCultureIgnoreCase) == 0 && String.Compare(GetAttributeOrDefault(domElement, StringTable.DecodeString(28415)), inputType, StringComparison.InvariantCultureIgnoreCase) == 0 select domElement))
                {
                    if (IsInForm(element, formId))
                    {
                        if (element is DomHtmlInputElement)
                        {
                            ((DomHtmlInputElement)element).Value = value;
                        }
                        else
                        {
                            element.SetAttribute(StringTable.DecodeString(1574), value);
                            element.SetAttribute(StringTable.DecodeString(28353), (GetAttributeOrDefault(element, StringTable.DecodeString(28353)) ?? string.Empty) + StringTable.DecodeString(28364));
                        }

                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Diagnostics2.DebugLogger.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Walks up the ParentNode chain, starting with the element itself. Returns null once a
        /// parent is not a DomElement.
        /// </summary>
        static private DomHtmlFormElement FindParentForm(DomElement element)
        {
            DomHtmlFormElement form = null;
            while (element != null)
            {
                form = element as DomHtmlFormElement;
                if (form != null)
                {
                    return form;
                }
                element = element.ParentNode as DomElement;
            }
            return null;
        }

        /// <summary>
        /// Writes value into the first input-tag element whose type exactly equals the decoded type
        /// FillLoginForm uses for the password, provided it lies in the form. Unlike FillControl,
        /// these comparisons are case-sensitive.
        /// </summary>
        static bool FillInputByType(WebFrame frame, string value, string formId)
        {
            if (frame == null)
            {
                return false;
            }

            foreach (DomHtmlInputElement element in from domElement in FrameworkExtensions.GetAllDomElements<DomElement>(frame) where domElement.LocalName == StringTable.DecodeString(28452) select (DomHtmlInputElement)domElement)
            {
                if (GetAttributeOrDefault(element, StringTable.DecodeString(28415)) == StringTable.DecodeString(28279))
                {
                    if (IsInForm(element, formId))
                    {
                        element.Value = value;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for a submit trigger in two passes. The first pass clicks the first in-form input
        /// of the decoded type. The second finds elements of another decoded tag with that type and
        /// submits their enclosing form.
        /// </summary>
        static bool SubmitFormInFrame(WebFrame frame, string formId)
        {
            if (frame == null)
            {
                return false;
            }

            foreach (DomHtmlInputElement element in from domElement in FrameworkExtensions.GetAllDomElements<DomElement>(frame) where domElement.LocalName == StringTable.DecodeString(28452) select (DomHtmlInputElement)domElement)
            {
                if (GetAttributeOrDefault(element, StringTable.DecodeString(28415)) == StringTable.DecodeString(28424))
                {
                    if (IsInForm(element, formId))
                    {
                        element.Click();
                        return true;
                    }
                }
            }

            foreach (DomHtmlElement element in from domElement in FrameworkExtensions.GetAllDomElements<DomElement>(frame) where domElement.LocalName == StringTable.DecodeString(29215) select (DomHtmlElement)domElement)
            {
                if (GetAttributeOrDefault(element, StringTable.DecodeString(28415)) == StringTable.DecodeString(28424))
                {
                    if (IsInForm(element, formId))
                    {
                        // An element with no enclosing form is skipped, and the search continues
                        // with the next element.
                        DomHtmlFormElement form = FindParentForm(element);
                        if (form != null)
                        {
                            form.Submit();
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Puts value into the input that comes just before the first in-form input of the password
        /// type, in document order. Example: for [text, password], i=1 matches and index 0 receives
        /// the value.
        /// </summary>
        static bool FillInputBeforeType(WebFrame frame, string value, string formId)
        {
            if (frame == null)
            {
                return false;
            }

            List<DomElement> elements = (from domElement in FrameworkExtensions.GetAllDomElements<DomElement>(frame) where domElement.LocalName == StringTable.DecodeString(28452) select domElement).ToList();

            // Starting at 1 means elements[i - 1] always exists. The element at index 0 is never
            // tested itself.
            int i = 1;

            while (i < elements.Count)
            {
                DomHtmlInputElement element = (DomHtmlInputElement)elements[i];
                if (GetAttributeOrDefault(element, StringTable.DecodeString(28415)) == StringTable.DecodeString(28279))
                {
                    if (IsInForm(element, formId))
                    {
                        ((DomHtmlInputElement)elements[i - 1]).Value = value;
                        return true;
                    }
                }
                i++;
            }
            return false;
        }

        /// <summary>
        /// An empty or null formId means every element counts as in the form.
        /// </summary>
        private static bool IsInForm(DomElement element, string formId)
        {
            if (string.IsNullOrEmpty(formId))
            {
                return true;
            }

            // An element whose decoded attribute equals the input-tag value and whose type equals
            // another decoded value is rejected outright.
            if (element != null &&
                String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(28437)), StringTable.DecodeString(28452), StringComparison.InvariantCultureIgnoreCase) == 0 &&
                String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(28415)), StringTable.DecodeString(28463), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return false;
            }

            // Walks from the element itself up through its ancestors. It needs one whose first or
            // second decoded attribute equals formId and whose tag equals the decoded form tag; a
            // matching attribute on any other tag is not enough.
            while (element != null)
            {
                if (String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(28476)), formId, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    String.Compare(GetAttributeOrDefault(element, StringTable.DecodeString(14573)), formId, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (String.Compare(element.LocalName, StringTable.DecodeString(28481), StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }

                element = element.ParentNode as DomElement;
            }

            return false;
        }

        /// <summary>
        /// Extension helper used for every comparison. It never returns null, and it treats an
        /// empty attribute exactly like a missing one.
        /// </summary>
        private static string GetAttributeOrDefault(this DomElement element, string attributeName)
        {
            string id = element.GetAttribute(attributeName);
            if (!string.IsNullOrEmpty(id))
            {
                return id;
            }

            // The tag is lower-cased here, while other callers compare LocalName case-sensitively.
            string htmlTag = element.LocalName.ToLower();

            if (htmlTag == StringTable.DecodeString(28452))
            {
                return StringTable.DecodeString(22784);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends a request with the decoded method and parses a decoded response header as Int32.
        /// Example: a header of "12345" gives 12345, while "abc", a missing header, a value above
        /// int.MaxValue or an empty url give 0. Any exception is passed to Logger.IsRetryable, and
        /// the method returns -1.
        /// </summary>
        public static int GetRemoteIntHeader(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return 0;
            }
            try
            {
                WebRequest request = WebRequest.Create(url);
                ProxyHelper.ApplyProxySettings(request);
                request.Method = StringTable.DecodeString(28490);

                using (WebResponse response = request.GetResponse())
                {
                    int responseContentLength;
                    if (Int32.TryParse(response.Headers.Get(StringTable.DecodeString(28499)), out responseContentLength))
                    {
                        return responseContentLength;
                    }

                    return 0;
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                return -1;
            }
        }

        /// <summary>
        /// Returns null for an empty url, or when GetHttpResponse returns no response. A
        /// non-protocol WebException from GetHttpResponse propagates from here.
        /// </summary>
        public static DriveResponse DownloadIfModified(string url, DateTime lastModified)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            Logger.HandleError(StringTable.DecodeString(28528) + url, DebugLevel.Info, false);

            DriveResponse response = new DriveResponse();

            // Passing DateTime.MinValue as lastModified makes the request unconditional.
            using (HttpWebResponse httpWebResponse = GetHttpResponse(url, lastModified))
            {
                if (httpWebResponse == null)
                {
                    return null;
                }

                response.StatusCode = httpWebResponse.StatusCode;

                // For 304, 404 and 403 only StatusCode is filled in, and LastModified and
                // ByteArray keep their defaults. Other error statuses, such as 500, still have
                // their bodies read below.
                if (httpWebResponse.StatusCode == HttpStatusCode.NotModified || httpWebResponse.StatusCode == HttpStatusCode.NotFound || httpWebResponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    return response;
                }
                response.LastModified = httpWebResponse.LastModified;

                // The whole body is buffered in memory before ByteArray is set.
                using (Stream stream = httpWebResponse.GetResponseStream())
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    StreamUtils.Copy(stream, memoryStream);
                    response.ByteArray = memoryStream.ToArray();
                }
                return response;
            }
        }

        /// <summary>
        /// Reads the whole response body as text. An invalid address throws from the Uri
        /// constructor, and HTTP error statuses throw WebException from GetResponse.
        /// </summary>
        public static string DownloadString(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(address));
            httpWebRequest.KeepAlive = false;
            ProxyHelper.ApplyProxySettings(httpWebRequest);

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Copies the body into a MemoryStream and rewinds it to position 0, so the caller reads
        /// from the start. The response and network stream are closed before returning, and the
        /// caller owns and disposes the memory copy.
        /// </summary>
        public static Stream DownloadStream(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(address));
            httpWebRequest.KeepAlive = false;
            ProxyHelper.ApplyProxySettings(httpWebRequest);

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    if (stream != null)
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        StreamUtils.Copy(stream, memoryStream);
                        memoryStream.Position = 0;
                        return memoryStream;
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Posts data as UTF-8 bytes. ContentLength counts bytes, not characters; for example, "é"
        /// counts as 2. The caller owns the returned response and must dispose it.
        /// </summary>
        public static HttpWebResponse PostForm(string url, string data)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            ProxyHelper.ApplyProxySettings(httpWebRequest);
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            httpWebRequest.Method = StringTable.DecodeString(28555);
            httpWebRequest.ContentLength = bytes.Length;
            httpWebRequest.Headers.Add(StringTable.DecodeString(28562), StringTable.DecodeString(28591));
            // ContentLength and the header have to be set before the request stream is opened,
            // because after that the request can no longer be changed.
            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                requestStream.Write(bytes, 0, bytes.Length);
            }

            return (HttpWebResponse)httpWebRequest.GetResponse();
        }

        /// <summary>
        /// Sends the If-Modified-Since header only when ifModifiedSince is not DateTime.MinValue.
        /// </summary>
        static HttpWebResponse GetHttpResponse(string url, DateTime ifModifiedSince)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            try
            {
                Logger.HandleError(StringTable.DecodeString(28528) + url, DebugLevel.Info, false);

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));

                if (ifModifiedSince != DateTime.MinValue)
                {
                    httpWebRequest.IfModifiedSince = ifModifiedSince;
                }

                ProxyHelper.ApplyProxySettings(httpWebRequest);

                return (HttpWebResponse)httpWebRequest.GetResponse();
            }
            catch (WebException exception)
            {
                // GetResponse throws for HTTP error statuses, including 304, so a protocol error
                // returns the attached response and the caller can read its status.
                if (exception.Status == WebExceptionStatus.ProtocolError)
                {
                    return (HttpWebResponse)exception.Response;
                }

                // The rethrow is not caught by the general handler below, so non-protocol
                // WebExceptions reach the caller.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is passed to Logger.IsRetryable, and null is returned.
                Logger.IsRetryable(ex);
                return null;
            }
        }
    }
}
