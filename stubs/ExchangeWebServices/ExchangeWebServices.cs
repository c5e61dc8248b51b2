// Stand-in for the Exchange Web Services mail client that LicenseProduct (011) uses to mail a
// registration: only the members it calls. No mail server can be had here, so sending fails as it
// does when the server can't be reached.
using System;
using System.Collections.Generic;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class ExchangeCredentials
    {
    }

    public sealed class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password)
        {
        }
    }

    public sealed class ExchangeService
    {
        public ExchangeCredentials Credentials { get; set; }
        public Uri Url { get; set; }
        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; } = 100000;
    }

    public sealed class MessageBody
    {
        public MessageBody(string text)
        {
        }
    }

    public sealed class EmailMessage
    {
        readonly ExchangeService _service;

        public EmailMessage(ExchangeService service)
        {
            _service = service;
        }

        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public List<string> ToRecipients { get; } = new List<string>();

        /// <summary>
        /// Fails as a send to an unreachable server does.
        /// </summary>
        public void SendAndSaveCopy()
        {
            throw new WebException("Unable to connect to the remote server " + _service.Url, WebExceptionStatus.ConnectFailure);
        }
    }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    // LicenseProduct imports this namespace but calls nothing in it.
    internal static class NamespaceMarker
    {
    }
}
