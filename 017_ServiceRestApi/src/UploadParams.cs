/*
 * Turns the XML answer of an upload announcement into an acceptance flag, two tokens and an error
 * code, reading entries of a map keyed by attribute. Acceptance needs status "1" and both the
 * authorization and completion tokens; a missing token clears it and sets the wrong-XML code.
 * FileUuid alone stays settable: the constructor leaves it empty and a later successful upload
 * fills it.
 */
namespace ServiceRestApi
{
	public class UploadParams
	{
		private readonly bool m_accepted;
		private readonly string m_errorCode;
		private readonly string m_authorizationToken;
		private readonly string m_completionToken;

        public UploadParams(System.Xml.XmlDocument uploadParams)
		{
            m_accepted = false;
            m_authorizationToken = string.Empty;
            m_completionToken = string.Empty;
            m_errorCode = string.Empty;
            FileUuid = string.Empty;

            // A null answer, as with the empty instance built at start-up, leaves Accepted false
            // and ErrorCode empty.
            if (uploadParams != null)
            {
                // Upload accepted
                System.Xml.XmlNode statusNode = uploadParams.SelectSingleNode(@"/map/entry[@key='status']");
                if(statusNode != null && string.CompareOrdinal(statusNode.InnerText, @"1") == 0)
                {
                    m_accepted = true;
                }

                if (m_accepted)
                {
                    // Get the authorization token
                    System.Xml.XmlNode tokenNode = uploadParams.SelectSingleNode(@"/map/entry[@key='authorizationToken']");
                    if (tokenNode != null)
                    {
                        m_authorizationToken = tokenNode.InnerText;
                    }
                    else
                    {
                        m_errorCode = RestApi.ErrorCodeWrongXML;
                        m_accepted = false;
                    }

                    // Accepted mirrors m_accepted, so a missing authorization token skips this
                    // lookup and keeps its wrong-XML code.
                    if (Accepted)
                    {
                        System.Xml.XmlNode finishTokenNode = uploadParams.SelectSingleNode(@"/map/entry[@key='completionToken']");
                        if (finishTokenNode != null)
                        {
                            m_completionToken = finishTokenNode.InnerText;
                        }
                        else
                        {
                            m_errorCode = RestApi.ErrorCodeWrongXML;
                            m_accepted = false;
                        }
                    }
                }
                else
                {
                    // Get the error code
                    System.Xml.XmlNode statusCodeNode = uploadParams.SelectSingleNode(@"/map/entry[@key='code']");
                    // Only rejected answers take the server's code; with no code entry ErrorCode
                    // stays empty, so a caller can get a failure with an empty code.
                    if(statusCodeNode != null)
                    {
                        m_errorCode = statusCodeNode.InnerText;
                    }
                }
            }
        }

		public bool Accepted
		{
			get
			{
				return m_accepted;
			}
		}

		public string ErrorCode
		{
			get
			{
				return m_errorCode;
			}
		}

        public string AuthorizationToken
        {
            get
            {
                return m_authorizationToken;
            }
        }

        public string CompletionToken
        {
            get
            {
                return m_completionToken;
            }
        }

        public string FileUuid { get; set; }
    }
}
