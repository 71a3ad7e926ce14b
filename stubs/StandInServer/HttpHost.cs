// Part of the stand-in server (see Program.cs): a small HTTP/1.1 server on a loopback port that the
// hosts build on. It also answers requests sent to it as a proxy (absolute URL in the request
// line), so that code whose server address is a constant can be pointed at it by a proxy setting.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace StandInServer
{
	/// <summary>One request as the host received it.</summary>
	public class HttpRequest
	{
		public string Method;
		/// <summary>The target as sent: a path, or an absolute URL when sent to a proxy.</summary>
		public string Target;
		/// <summary>The decoded path, starting with '/'.</summary>
		public string Path;
		public NameValueCollection Query;
		public NameValueCollection Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];

		/// <summary>
		/// The file of a form upload (multipart/form-data), or the whole body when it is not a form.
		/// </summary>
		public byte[] GetUploadedFile()
		{
			string type = Headers["Content-Type"] ?? "";
			int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (!type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || b < 0)
			{
				return Body;
			}
			byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
			int start = IndexOf(Body, boundary, 0);
			while (start >= 0)
			{
				int headEnd = IndexOf(Body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				int next = headEnd < 0 ? -1 : IndexOf(Body, boundary, headEnd);
				if (next < 0)
				{
					break;
				}
				string head = Encoding.UTF8.GetString(Body, start, headEnd - start);
				if (head.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					int from = headEnd + 4, to = next - 2; // the part ends with CRLF before the boundary
					byte[] file = new byte[Math.Max(0, to - from)];
					Array.Copy(Body, from, file, 0, file.Length);
					return file;
				}
				start = next;
			}
			return new byte[0];
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}

	/// <summary>The answer to a request.</summary>
	public class HttpResponse
	{
		public int Status = 200;
		public NameValueCollection Headers = new NameValueCollection();
		public byte[] Body = new byte[0];

		public HttpResponse()
		{
		}

		public HttpResponse(int status, string text)
		{
			Status = status;
			Body = Encoding.UTF8.GetBytes(text);
			Headers["Content-Type"] = "text/plain; charset=utf-8";
		}
	}

	/// <summary>
	/// Base of the HTTP hosts: listens on 127.0.0.1 and hands each request to Handle. One request
	/// per connection.
	/// </summary>
	public abstract class HttpHost
	{
		private TcpListener listener;

		public int Port { get; private set; }

		/// <summary>Where to send requests, e.g. "http://127.0.0.1:5000/".</summary>
		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		/// <summary>Starts listening; port 0 takes a free port. Returns the port.</summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Thread accept = new Thread(acceptLoop);
			accept.IsBackground = true;
			accept.Name = GetType().Name;
			accept.Start();
			return Port;
		}

		public void Stop()
		{
			listener.Stop();
		}

		protected abstract HttpResponse Handle(HttpRequest request);

		private void acceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(delegate { serve(client); });
			}
		}

		private void serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					HttpRequest request = read(stream);
					if (request == null)
					{
						return;
					}
					HttpResponse response;
					try
					{
						response = Handle(request);
					}
					catch (Exception ex)
					{
						response = new HttpResponse(500, ex.ToString());
					}
					write(stream, request, response);
				}
				catch (IOException)
				{
					// the client went away
				}
			}
		}

		private static string readLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int c;
			while ((c = stream.ReadByte()) >= 0 && c != '\n')
			{
				if (c != '\r')
				{
					line.Append((char)c);
				}
			}
			return c < 0 && line.Length == 0 ? null : line.ToString();
		}

		private static HttpRequest read(Stream stream)
		{
			string first = readLine(stream);
			if (string.IsNullOrEmpty(first))
			{
				return null;
			}
			string[] parts = first.Split(' ');
			HttpRequest request = new HttpRequest();
			request.Method = parts[0];
			request.Target = parts.Length > 1 ? parts[1] : "/";
			string line;
			while (!string.IsNullOrEmpty(line = readLine(stream)))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					request.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
				}
			}

			string pathAndQuery = request.Target;
			Uri absolute;
			if (Uri.TryCreate(request.Target, UriKind.Absolute, out absolute) && absolute.Scheme.StartsWith("http"))
			{
				pathAndQuery = absolute.PathAndQuery;
			}
			int q = pathAndQuery.IndexOf('?');
			request.Path = HttpUtility.UrlDecode(q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q));
			request.Query = HttpUtility.ParseQueryString(q < 0 ? "" : pathAndQuery.Substring(q + 1));

			if (string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
			{
				byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
				stream.Write(go, 0, go.Length);
			}

			MemoryStream body = new MemoryStream();
			if (string.Equals(request.Headers["Transfer-Encoding"], "chunked", StringComparison.OrdinalIgnoreCase))
			{
				int size;
				while ((size = Convert.ToInt32(readLine(stream).Split(';')[0].Trim(), 16)) > 0)
				{
					copy(stream, body, size);
					readLine(stream);
				}
				while (!string.IsNullOrEmpty(readLine(stream)))
				{
				}
			}
			else if (request.Headers["Content-Length"] != null)
			{
				copy(stream, body, long.Parse(request.Headers["Content-Length"]));
			}
			request.Body = body.ToArray();
			return request;
		}

		private static void copy(Stream from, Stream to, long count)
		{
			byte[] buffer = new byte[8192];
			while (count > 0)
			{
				int n = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
				if (n <= 0)
				{
					throw new IOException("the request body ended early");
				}
				to.Write(buffer, 0, n);
				count -= n;
			}
		}

		private static void write(Stream stream, HttpRequest request, HttpResponse response)
		{
			StringBuilder head = new StringBuilder();
			head.Append("HTTP/1.1 ").Append(response.Status).Append(' ')
				.Append(HttpWorkerRequest.GetStatusDescription(response.Status)).Append("\r\n");
			foreach (string name in response.Headers.AllKeys)
			{
				head.Append(name).Append(": ").Append(response.Headers[name]).Append("\r\n");
			}
			head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
			head.Append("Connection: close\r\n\r\n");
			byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
			stream.Write(bytes, 0, bytes.Length);
			if (request.Method != "HEAD")
			{
				stream.Write(response.Body, 0, response.Body.Length);
			}
			stream.Flush();
		}
	}
}
