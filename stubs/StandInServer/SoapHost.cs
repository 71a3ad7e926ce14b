// Part of the stand-in server (see Program.cs): the SOAP 1.1 side of the web-service hosts (document
// style, literal, wrapped, as the client's proxies call them). It reads the call from the request
// envelope and wraps the host's answer in "<Operation>Response" in the service's namespace; a call
// the host cannot answer becomes a SOAP fault.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace StandInServer
{
	public abstract class SoapHost : HttpHost
	{
		private const string Envelope = "http://schemas.xmlsoap.org/soap/envelope/";

		/// <summary>The XML namespace of the service's calls and answers.</summary>
		protected abstract string Namespace { get; }

		/// <summary>
		/// Answers one call: writes the parts of the response (the result, then the out values) to
		/// reply, which is inside the response element.
		/// </summary>
		protected abstract void Answer(string operation, XmlElement call, XmlWriter reply);

		protected override HttpResponse Handle(HttpRequest request)
		{
			if (request.Method != "POST")
			{
				return new HttpResponse(405, "SOAP calls are POSTed");
			}
			MemoryStream body = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			int status = 200;
			using (XmlWriter reply = XmlWriter.Create(body, settings))
			{
				reply.WriteStartElement("soap", "Envelope", Envelope);
				reply.WriteStartElement("Body", Envelope);
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(new MemoryStream(request.Body));
					XmlElement call = null;
					foreach (XmlNode node in doc.DocumentElement["Body", Envelope].ChildNodes)
					{
						if (node is XmlElement)
						{
							call = (XmlElement)node;
							break;
						}
					}
					if (call == null || call.NamespaceURI != Namespace)
					{
						throw new ArgumentException("no call in the namespace " + Namespace);
					}
					// The answer is written aside first, so that a failure leaves no half answer.
					StringBuilder parts = new StringBuilder();
					XmlWriterSettings fragment = new XmlWriterSettings();
					fragment.ConformanceLevel = ConformanceLevel.Fragment;
					using (XmlWriter partWriter = XmlWriter.Create(parts, fragment))
					{
						partWriter.WriteStartElement(call.LocalName + "Response", Namespace);
						Answer(call.LocalName, call, partWriter);
						partWriter.WriteEndElement();
					}
					reply.WriteRaw(parts.ToString());
				}
				catch (Exception ex)
				{
					status = 500;
					reply.WriteStartElement("Fault", Envelope);
					reply.WriteElementString("faultcode", "soap:Server");
					reply.WriteElementString("faultstring", ex.Message);
					reply.WriteEndElement();
				}
				reply.WriteEndElement();
				reply.WriteEndElement();
			}
			HttpResponse response = new HttpResponse();
			response.Status = status;
			response.Headers["Content-Type"] = "text/xml; charset=utf-8";
			response.Body = body.ToArray();
			return response;
		}

		/// <summary>The text of the call's argument, or null when it is not there.</summary>
		protected string Text(XmlElement call, string name)
		{
			XmlElement arg = call[name, Namespace];
			return arg == null ? null : arg.InnerText;
		}

		protected int Int(XmlElement call, string name)
		{
			return int.Parse(Text(call, name), CultureInfo.InvariantCulture);
		}

		/// <summary>The items of an array argument.</summary>
		protected XmlElement[] Items(XmlElement call, string name)
		{
			XmlElement arg = call[name, Namespace];
			return arg == null ? new XmlElement[0] : arg.ChildNodes.OfType<XmlElement>().ToArray();
		}
	}
}
