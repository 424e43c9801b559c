using System;
using System.Collections.Generic;
using System.Xml;
using SyveLor;
using System.Web;


namespace GalriRix.Utils
{
    /// <summary>
    /// Utility class to help to create the Uri of the html request sent when designjet server send an xml request
    /// it will analise the xml request and return the Uri to request and the field name and value for the post request
    /// </summary>
    public static class XmlUri
    {
        public enum TypeRequest
        {
            Get,
            Post,
            Invalid
        }
        /// <summary>
        /// Allow to get the correct url to invoke for a type of request and a dictionary with the post params of the request
        /// </summary>
        /// <param name="xmlRequest"> xml received from a Server action/html</param>
        /// <param name="postFields">Post fields for a "POST" xmlRequest"type</param>
        /// <param name="type">"GET" or "POST" depending of the xmlRequest</param>
        /// <returns>The string for the uri to invoke according with at xmlRequest
        /// example: /{user-uuid}/prints</returns>
        public static string GetUriAndFields(ICoordinator currentCoordinator,string xmlRequest, out Dictionary<string, string> postFields, out TypeRequest type)
        {
            postFields = new Dictionary<string, string>();
            var url = string.Empty;
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlRequest);
                var rootNode = doc.DocumentElement;
                if (rootNode != null)
                {
                    var requestType = rootNode.GetAttribute("type");
                    if (String.CompareOrdinal(requestType, "GET") == 0)
                    {
                        type = TypeRequest.Get;
                    }
                    else if (String.CompareOrdinal(requestType, "POST") == 0)
                    {
                        type = TypeRequest.Post;
                    }
                    else
                        throw new XmlException();
                    // FirstChild also matches whitespace or comment nodes, so the <uri> element
                    // must come first with nothing before it.
                    var uriNode = rootNode.FirstChild;
                    if (uriNode != null && (string.CompareOrdinal(uriNode.Name, "uri") == 0))
                    {
                        url = GetUri(currentCoordinator,uriNode);
                    }
                    else
                        throw new XmlException();

                    var fieldsNode = uriNode.NextSibling;
                    if (fieldsNode != null && (string.CompareOrdinal(fieldsNode.Name, "fields") == 0))
                    {
                        if (type == TypeRequest.Post)
                            GetFieldPairs(currentCoordinator,fieldsNode, out postFields);
                        else
                            url += "?" + GetFieldsInUrl(currentCoordinator,fieldsNode);
                    }
                    else
                        throw new XmlException();
                }
                else
                    throw new XmlException();
            }
            catch (Exception)
            {
                type=TypeRequest.Invalid;
                url = string.Empty;
                postFields.Clear();
            }
            return url;
        }
        /// <summary>
        /// Allows to obtain the dictionary with the field name and field value in hashmap pair for a POST request
        /// </summary>
        /// <param name="fieldsElement">root node for the fields of this request example:
        /// <fields><custom key="printerUuid" value="{printer-uuid}"/>
        /// <sessionToken/></fields></param>
        /// <param name="fields">The result hasmap with key-value pairs with the field name and its corresponding value</param>
        private static void GetFieldPairs(ICoordinator currentCoordinator,XmlNode fieldsElement, out Dictionary<string,string> fields)
        {
            fields = new Dictionary<string, string>();
            // The foreach cast throws on non-element children such as comments or whitespace text,
            // which makes the whole request Invalid.
            foreach (XmlElement field in fieldsElement.ChildNodes)
            {
                if (string.CompareOrdinal(field.Name, "custom") == 0)
                {
                    // A duplicate key overwrites the earlier value.
                    fields[field.GetAttribute("key")] = field.GetAttribute("value");
                }
                else if (string.CompareOrdinal(field.Name, "xmlParam") == 0) // fields with additional xml
                {
                    fields[field.GetAttribute("key")] = field.InnerText;
                }
                else if (string.CompareOrdinal(field.Name, "sessionToken") == 0)
                {
                    string user;
                    string token;
                    currentCoordinator.GetUserSessionInfo(out user, out token);
                    // An empty token is sent as "*" rather than omitted.
                    fields["sessionToken"] = token.Length > 0 ? token : "*";
                }
                else
                {
                    throw new XmlException();
                }
            }
        }
        /// <summary>
        /// Returns the url with the parameters of a "GET" request
        /// </summary>
        /// <param name="paramsComponents">root node with the parameters for the request in the xml response</param>
        /// <returns>The url parameters ready to be used</returns>
        private static string GetFieldsInUrl(ICoordinator currentCoordinator,XmlNode paramsComponents)
        {
            var result = "";
            foreach (XmlElement parameter in paramsComponents.ChildNodes)
            {
                if (string.CompareOrdinal(parameter.Name, "custom") == 0)
                {
                    var key = parameter.GetAttribute("key");
                    var value = parameter.GetAttribute("value");
                    if (result.Length > 0) result += "&";
                    // Only custom values are URL-encoded; keys, xmlParam content and the token are
                    // inserted as they are.
                    result += key + "=" + HttpUtility.UrlEncode(value);
                }
                else if (string.CompareOrdinal(parameter.Name, "xmlParam") == 0) // fields with additional xml
                {
                    var key = parameter.GetAttribute("key");
                    var xmlValue = parameter.InnerXml;
                    if (result.Length > 0) result += "&";
                    result += key + "=" + xmlValue;
                }
                else if (string.CompareOrdinal(parameter.Name, "sessionToken") == 0)
                {
                    string user;
                    string token;
                    currentCoordinator.GetUserSessionInfo(out user, out token);
                    if (result.Length > 0) result += "&";
                    result += "sessionToken=" + (token.Length > 0 ? token : "*");
                }
                else
                {
                    throw new XmlException();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the Uri with the parameter for a POST/GET action
        /// </summary>
        /// <param name="uriComponents">root node with the uri for the action to invoke in the xml response
        /// example: <uri><userUUID/><command>user</command><commandId/></uri></param>
        /// <returns>The base url path: for example: /user</returns>
        private static string GetUri(ICoordinator currentCoordinator, XmlNode uriComponents)
        {
            var result = "";
            foreach (XmlElement uriElement in uriComponents.ChildNodes)
            {
                if (string.CompareOrdinal(uriElement.Name, "userUUID") == 0)
                {
                    string user;
                    string token;
                    currentCoordinator.GetUserSessionInfo(out user, out token);
                    result += "/" + user;
                }
                else if (string.CompareOrdinal(uriElement.Name, "command") == 0)
                {
                    result += "/" + uriElement.InnerText;
                }
                else if (string.CompareOrdinal(uriElement.Name, "shareId") == 0 ||
                         string.CompareOrdinal(uriElement.Name, "printerId") == 0
                         || string.CompareOrdinal(uriElement.Name, "eventId") == 0 ||
                         string.CompareOrdinal(uriElement.Name, "fileId") == 0)
                {
                    result += "/" + uriElement.InnerText;
                }
                else
                {
                    throw new XmlException();
                }
            }
            return result;
        }
    }
}
