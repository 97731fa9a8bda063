/*
 * Drives one ClientWebSocket from a background task. Open starts Run, which connects and raises
 * OnOpenEvent. Run then starts a send loop fed by an unbounded channel, next to a receive loop
 * that joins frames into UTF-8 text messages. Send only queues text, so text queued before the
 * socket opens waits in the channel until the send loop starts. Close completes the queue, cancels
 * and aborts the socket. Because cancellation is then requested, Run raises OnCloseEvent only when
 * the connection ends some other way, passing the exception message, or null for a normal close.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Pelsara.Primus.WebSocket
{
	/// <summary>
	/// One WebSocket connection carrying text frames. Its events are raised on a background thread.
	/// </summary>
	public class SocketConnection
	{
		private readonly ClientWebSocket socket = new ClientWebSocket();
		private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
		private readonly Channel<string> outgoing = Channel.CreateUnbounded<string>();

		public event Action OnOpenEvent;
		public event Action<string> OnMessageEvent;
		public event Action<string> OnCloseEvent;

		public bool IsOpen => socket.State == WebSocketState.Open;

		public bool IsConnecting => socket.State == WebSocketState.None || socket.State == WebSocketState.Connecting;

		public void Open(Uri uri)
		{
			Task.Run(() => Run(uri));
		}

		public void Send(string text)
		{
			outgoing.Writer.TryWrite(text);
		}

		public void Close()
		{
			outgoing.Writer.TryComplete();
			cancellation.Cancel();
			socket.Abort();
		}

		private async Task Run(Uri uri)
		{
			string error = null;
			try
			{
				await socket.ConnectAsync(uri, cancellation.Token);
				OnOpenEvent?.Invoke();

				// Not awaited, so the receive loop alone decides when Run finishes; the send loop
				// stops once the channel is completed or cancellation fires.
				_ = SendLoop();
				await ReceiveLoop();
			}
			catch (Exception e)
			{
				error = e.Message;
			}

			outgoing.Writer.TryComplete();
			if (!cancellation.IsCancellationRequested)
			{
				OnCloseEvent?.Invoke(error);
			}
		}

		private async Task ReceiveLoop()
		{
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();

			while (socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellation.Token);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					return;
				}

				// Frames gather until EndOfMessage, so a message longer than the 8192-byte buffer
				// still arrives whole.
				message.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					OnMessageEvent?.Invoke(Encoding.UTF8.GetString(message.ToArray()));
					message.SetLength(0);
				}
			}
		}

		private async Task SendLoop()
		{
			try
			{
				await foreach (string text in outgoing.Reader.ReadAllAsync(cancellation.Token))
				{
					await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, cancellation.Token);
				}
			}
			catch (Exception)
			{
				socket.Abort();
			}
		}
	}
}
