/*
 * Finds the user name field, password field, submit control and enclosing form on a loaded web
 * page so that a connection's web logon can be filled in. FindLoginForm scans the elements of a
 * frame's document by element name and type string. It then prefers the fields picked by
 * FindInputElements, GetPasswordField and GetUserNameField, and records their ids in a
 * FormDescriptor. From the chosen field it walks up to find the form. If neither field is found,
 * it searches child frames recursively, writing status and message into the BatchActionResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebKit;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class WebFormLocator
    {
        public WebFormLocator()
        {
        }

        /// <summary>
        /// Returns a descriptor with Discovered false on every failure path; Discovered becomes
        /// true only when a user name or password element is found in this frame or in a child
        /// frame.
        /// </summary>
        public static FormDescriptor FindLoginForm(WebFrame frame, Connection connection, BatchActionResult batchResult = null, bool includeEmail = true)
        {
            DomDocument document = frame.DomDocument;
            FormDescriptor result = new FormDescriptor();
            result.Discovered = false;

            // A local result lets status be set unconditionally; in that case the caller sees only
            // the returned descriptor.
            if (batchResult == null)
                batchResult = new BatchActionResult();

            if (string.IsNullOrEmpty(connection.WebBrowserUrl))
            {
                batchResult.Status = BatchActionResultStatus.Error;
                batchResult.Message = Messages.EmptyWebBrowserURL;
                return result;
            }

            // A document whose Domain is empty or cannot be read is treated as not loaded, since
            // GetDomain turns exceptions into an empty string.
            if (document == null || string.IsNullOrEmpty(GetDomain(document)))
            {
                batchResult.Status = BatchActionResultStatus.Error;
                batchResult.Message = Messages.CouldNotLoadTheHTMLDocument;
                return result;
            }

            // Kept so that the connection's existing submit control survives when the page yields
            // no candidate.
            string oldSubmitControlid = connection.Web.SubmitControlId;
            List<string> controlIds = new List<string>();

            DomHtmlElement userNameElement = null;
            DomHtmlElement passwordElement = null;

            // The catch below swallows exceptions for a single element, so an unreadable element
            // only skips that element.
            foreach (DomHtmlElement htmlElement in FrameworkExtensions.EnumerateDomNodes<DomHtmlElement>(document))
            {
                try
                {
                    if (string.Compare(htmlElement.LocalName, StringTable.DecodeString(28452), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Elements whose type matches entry 28463 are skipped entirely.
                        if (string.Compare(FrameworkExtensions.GetInputType(htmlElement), StringTable.DecodeString(28463), StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }

                        string attribute = FrameworkExtensions.GetInputType(htmlElement);
                        // The first element with type entry 22784 becomes the user name and later
                        // ones are ignored; when includeEmail is true, any element with type entry
                        // 28249 replaces it, so the last such element wins.
                        if (attribute == StringTable.DecodeString(22784) && userNameElement == null)
                        {
                            userNameElement = htmlElement;
                        }
                        else if (attribute == StringTable.DecodeString(28249) & includeEmail)
                        {
                            userNameElement = htmlElement;
                        }
                        else if (attribute == StringTable.DecodeString(28279))
                        {
                            // The last element in document order with type entry 28279 wins here,
                            // though the second pass below may replace it.
                            passwordElement = htmlElement;
                        }
                        else if (attribute == StringTable.DecodeString(28424))
                        {
                            // Elements for which GetElementId returns null or empty are not
                            // collected.
                            string submitId = GetElementId(htmlElement);
                            if (!string.IsNullOrEmpty(submitId))
                            {
                                controlIds.Add(submitId);
                            }
                        }
                    }
                    else if (string.Compare(htmlElement.LocalName, StringTable.DecodeString(29215), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (FrameworkExtensions.GetInputType(htmlElement) == StringTable.DecodeString(28424))
                        {
                            string submitId = GetElementId(htmlElement);
                            if (!string.IsNullOrEmpty(submitId))
                            {
                                controlIds.Add(submitId);
                            }
                        }
                    }
                    else if (string.Compare(htmlElement.LocalName, StringTable.DecodeString(29228), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Matching is case-insensitive: both the attribute value and entry 29240
                        // are upper-cased before the containment check.
                        if (htmlElement.GetAttribute(StringTable.DecodeString(29231)).ToUpper().Contains(StringTable.DecodeString(29240).ToUpper()))
                        {
                            string submitId = GetElementId(htmlElement);
                            if (!string.IsNullOrEmpty(submitId))
                            {
                                controlIds.Add(submitId);
                            }
                        }
                    }
                }
                catch { }
            }

            result.SubmitControlIds = controlIds.ToArray();

            // With no candidates the old submit id is kept; otherwise the first in document order
            // wins, so collected ids [a, b] give SubmitControlId a, while SubmitControlIds holds
            // both.
            if (controlIds.Count == 0)
            {
                result.SubmitControlId = oldSubmitControlid;
            }

            if (controlIds.Count > 0)
            {
                result.SubmitControlId = controlIds[0];
            }

            // This second pass looks only under the body and overrides the scan above whenever it
            // finds a field.
            DomHtmlElement[] elements = WebFormLocator.FindInputElements(frame.DomDocument, includeEmail);
            DomHtmlElement userNameCandidate = WebFormLocator.GetUserNameField(elements);
            DomHtmlElement next = WebFormLocator.GetPasswordField(elements);

            if (userNameCandidate != null)
                userNameElement = userNameCandidate;

            if (next != null)
                passwordElement = next;

            if (userNameElement != null)
                result.UserNameControlId = GetElementId(userNameElement);

            if (passwordElement != null)
                result.PasswordControlId = GetElementId(passwordElement);

            // Starts from the user name element, or from the password element if there is none,
            // and walks up the parents until one matches entry 28481; if no ancestor matches,
            // FormId stays unset.
            DomHtmlElement formElement = userNameElement ?? passwordElement;
            while (formElement != null)
            {
                if (string.Compare(formElement.LocalName, StringTable.DecodeString(28481), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result.FormId = GetElementId(formElement);
                    break;
                }
                formElement = formElement.ParentElement as DomHtmlElement;
            }

            if (userNameElement != null || passwordElement != null)
            {
                batchResult.Status = BatchActionResultStatus.Success;
                batchResult.Message = string.Empty;
                result.Discovered = true;
                return result;
            }
            else if (frame != null)
            {
                if (frame.ChildFrames != null)
                {
                    foreach (WebFrame webFrame in frame.ChildFrames)
                    {
                        try
                        {
                            result = FindLoginForm(webFrame, connection, batchResult, true);
                            if (result.Discovered)
                            {
                                return result;
                            }
                        }
                        catch (Exception)
                        { }
                    }
                }
            }

            // Reached when no frame succeeded; result may then be the last child's undiscovered
            // descriptor rather than this frame's.
            batchResult.Status = BatchActionResultStatus.Error;
            batchResult.Message = Messages.CouldNotFindTheControls;
            return result;
        }

        /// <summary>
        /// Returns, in document order, the elements under the body whose type matches entry 22784
        /// or 28279, plus entry 28249 when includeEmail is true; with no document or body it
        /// returns an empty array.
        /// </summary>
        public static DomHtmlElement[] FindInputElements(DomDocument document, bool includeEmail = false)
        {
            if (document == null || document.body == null) return new DomHtmlElement[] { };
            List<DomHtmlElement> list = new List<DomHtmlElement>();
            foreach (DomHtmlElement domHtmlElement in FrameworkExtensions.EnumerateDomNodes<DomHtmlElement>(document.body).ToArray())
            {
                if (string.Compare(domHtmlElement.LocalName, StringTable.DecodeString(28452), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string inputType = FrameworkExtensions.GetInputType(domHtmlElement);
                    if (inputType == StringTable.DecodeString(22784))
                    {
                        list.Add(domHtmlElement);
                    }
                    else if (inputType == StringTable.DecodeString(28279))
                    {
                        list.Add(domHtmlElement);
                    }
                    else if (inputType == StringTable.DecodeString(28249) & includeEmail)
                    {
                        list.Add(domHtmlElement);
                    }
                }
            }

            return list.ToArray();
        }

        public static DomHtmlElement GetPasswordField(DomHtmlElement[] elements)
        {
            int num = WebFormLocator.IndexOfPasswordField(elements);
            if (num < 0)
                return null;

            return elements[num];
        }

        /// <summary>
        /// Returns the index of the first element whose type matches entry 28279, or -1 if there is
        /// none.
        /// </summary>
        public static int IndexOfPasswordField(DomHtmlElement[] elements)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                if (FrameworkExtensions.GetInputType(elements[i]) == StringTable.DecodeString(28279))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Takes the element just before the first password-type element: for [a, p], where p
        /// matches, the index is 1 and a is returned; when the match is at index 0 or absent, it
        /// returns null.
        /// </summary>
        public static DomHtmlElement GetUserNameField(DomHtmlElement[] elements)
        {
            int num = WebFormLocator.IndexOfPasswordField(elements);
            if (num < 1)
                return null;

            return elements[num - 1];
        }

        /// <summary>
        /// Any exception thrown while reading Domain becomes an empty string.
        /// </summary>
        private static string GetDomain(DomDocument document)
        {
            if (document == null) return string.Empty;
            try
            {
                return document.Domain;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefers the attribute named by entry 28476 and falls back to entry 14573 when that is
        /// null or empty; a null element gives an empty string.
        /// </summary>
        private static string GetElementId(DomHtmlElement element)
        {
            if (element == null) return string.Empty;
            if (string.IsNullOrEmpty(element.GetAttribute(StringTable.DecodeString(28476))))
            {
                return element.GetAttribute(StringTable.DecodeString(14573));
            }
            return element.GetAttribute(StringTable.DecodeString(28476));
        }
    }

}
