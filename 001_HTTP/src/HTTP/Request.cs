using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP
{
	/// <summary>
	/// One HTTP request, sent over .NET's HttpClient on a background task so the frame loop never
	/// waits for the network. Poll isDone each frame, or pass a callback to Send: callbacks are
	/// queued and run on the main thread when the host calls Pump, once a frame.
	/// </summary>
	public class Request
	{
		/// <summary>Logs the method and address of each request and the status of its answer.</summary>
		public static bool LogAllRequests = false;
		/// <summary>Also logs the headers and bodies sent and received.</summary>
		public static bool VerboseLogging = false;

		// One client for every request, as HttpClient is meant to be used. The timeout keeps a
		// silent server from holding a request (and a coroutine polling it) for the default 100 s.
		private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

		// Callbacks of finished requests, waiting for the main thread.
		private static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

		public string method;
		public string uri;
		public byte[] bytes;
		public Response response;
		public Exception exception;

		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		// Written by the background task after response or exception; volatile so the main thread
		// sees those fields once it sees isDone.
		private volatile bool done;
		private int started;

		public Request(string method, string uri, byte[] body)
		{
			this.method = method;
			this.uri = uri;
			this.bytes = body;
		}

		/// <summary>True once the answer has arrived or the request has failed.</summary>
		public bool isDone
		{
			get { return this.done; }
		}

		/// <summary>
		/// Adds a header. Content headers (Content-Type and the like) go with the body.
		/// </summary>
		public void AddHeader(string name, string value)
		{
			this.headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Starts the request and returns at once; isDone tells when it has finished.</summary>
		public void Send()
		{
			this.Send(null);
		}

		/// <summary>
		/// Starts the request and returns at once. When it has finished (answered or failed), the
		/// callback is queued and runs on the thread that calls Pump. A request is sent once: a
		/// second Send does nothing.
		/// </summary>
		public void Send(Action<Request> callback)
		{
			if (Interlocked.Exchange(ref this.started, 1) == 1)
				return;

			this.done = false;
			this.response = null;
			this.exception = null;

			HttpRequestMessage message;
			try
			{
				message = this.BuildMessage();
			}
			catch (Exception e)
			{
				// A malformed address or header fails the request the same way as a network error.
				this.Finish(null, e, callback);
				return;
			}

			Task.Run(async () =>
			{
				Response answer = null;
				Exception error = null;
				try
				{
					using (message)
					using (HttpResponseMessage reply = await client.SendAsync(message).ConfigureAwait(false))
					{
						byte[] body = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						answer = new Response((int)reply.StatusCode, reply.ReasonPhrase, body);
					}
				}
				catch (Exception e)
				{
					// Refused or dropped connections, name errors and timeouts all land here. An
					// answer with an error status is still an answer: response holds it.
					error = e is TaskCanceledException ? new TimeoutException("HTTP request timed out: " + this.uri, e) : e;
				}
				this.Finish(answer, error, callback);
			});
		}

		/// <summary>
		/// Runs the callbacks of the requests that have finished since the last call, in the order
		/// they finished. The host's frame loop calls it once a frame on the main thread. A
		/// callback that throws is logged and the others still run.
		/// </summary>
		public static void Pump()
		{
			Action action;
			while (finished.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("HTTP callback failed: " + e);
				}
			}
		}

		private HttpRequestMessage BuildMessage()
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(this.method.ToUpperInvariant()), this.uri);
			if (this.bytes != null)
				message.Content = new ByteArrayContent(this.bytes);

			foreach (KeyValuePair<string, string> header in this.headers)
			{
				if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					if (message.Content == null)
						message.Content = new ByteArrayContent(new byte[0]);
					message.Content.Headers.Remove(header.Key);
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				else
				{
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}

			if (LogAllRequests)
				Console.WriteLine("HTTP " + message.Method + " " + this.uri);
			if (VerboseLogging)
			{
				foreach (KeyValuePair<string, string> header in this.headers)
					Console.WriteLine("HTTP > " + header.Key + ": " + header.Value);
				if (this.bytes != null)
					Console.WriteLine("HTTP > " + System.Text.Encoding.UTF8.GetString(this.bytes));
			}
			return message;
		}

		private void Finish(Response answer, Exception error, Action<Request> callback)
		{
			this.response = answer;
			this.exception = error;

			if (error != null)
			{
				if (LogAllRequests)
					Console.WriteLine("HTTP " + this.uri + " failed: " + error.Message);
			}
			else
			{
				if (LogAllRequests)
					Console.WriteLine("HTTP " + this.uri + " answered " + answer.status);
				if (VerboseLogging)
					Console.WriteLine("HTTP < " + answer.Text);
			}

			this.done = true;

			if (callback != null)
				finished.Enqueue(() => callback(this));
		}
	}
}
